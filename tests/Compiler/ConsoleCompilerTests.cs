/*
 * Writes small movies and collections into a temporary folder, runs the console compiler
 * executable on them as a separate process, and checks its exit code, its "final:" and "folder:"
 * output lines, its error text and the files it writes. Each test object makes its own root folder
 * in the constructor and deletes it in Dispose; F and Write turn slash-separated relative paths
 * into paths under that root. Movie and Collection write the inputs (PNG frames plus XML), Compile
 * and Start run a process and capture the result in a Run, and PdfPages counts page objects in a
 * PDF. The up-to-date tests compile the same inputs more than once and compare last-write times,
 * so the order of steps inside those tests matters.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicPublishingKit;
using TELTATRO.PublishingKit;
using Xunit;

namespace Tests
{
	/// <summary>MimicConsoleCompiler (018) run as the README starts it, on movies and collections the tests make.</summary>
	public class ConsoleCompilerTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets a fresh "cc-" folder named
		/// with a hyphen-free GUID.
		/// </summary>
		readonly string mRoot = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"));

		public ConsoleCompilerTests()
		{
			Directory.CreateDirectory(mRoot);
		}

		public void Dispose()
		{
			// Deletes recursively; only IOException is swallowed, so a file still in use does not
			// fail teardown, while other exceptions still surface.
			try { Directory.Delete(mRoot, true); } catch (IOException) { }
		}

		string F(string relative)
		{
			// Tests write paths with '/', which is swapped for the platform separator; for
			// example, F("A.mimovf/A.mimov") becomes root/A.mimovf/A.mimov on Linux.
			return Path.Combine(mRoot, relative.Replace('/', Path.DirectorySeparatorChar));
		}

		string Write(string relative, string text)
		{
			// File.WriteAllText does not create folders, so the parent folder is made first; the
			// absolute path is returned for the caller's asserts.
			Directory.CreateDirectory(Path.GetDirectoryName(F(relative)));
			File.WriteAllText(F(relative), text);
			return F(relative);
		}

		/// <summary>A 160x120 movie name.mimovf/name.mimov: one frame per color, the first with a captioned rectangle.</summary>
		string Movie(string name, string rootAttributes, params Color[] frames)
		{
			// The .mimovf folder holds both the frame pictures and the .mimov file, whose Bitmap
			// attributes name the pictures relative to that folder.
			Directory.CreateDirectory(F(name + ".mimovf"));
			string xml = "";
			// Frame i is saved as Frame(i+1).png and named F(i+1); with Red and Blue you get
			// Frame1.png/"F1" carrying the caption and Frame2.png/"F2" without it.
			for (int i = 0; i < frames.Length; i++)
			{
				using (Bitmap bm = new Bitmap(160, 120))
				{
					using (Graphics g = Graphics.FromImage(bm))
						g.Clear(frames[i]);
					bm.Save(F(name + ".mimovf/Frame" + (i + 1) + ".png"), ImageFormat.Png);
				}
				// Later tests edit this XML by plain string replacement ("Height=\"30\"", "Hello "
				// + name, "<Frame Name=\"F2\" "), so these exact spellings must not change.
				xml += "<Frame Name=\"F" + (i + 1) + "\" Bitmap=\"Frame" + (i + 1) + ".png\">" +
					(i == 0 ? "<Shapes><Shapes><Shape Type=\"Rectangle\" X=\"10\" Y=\"10\" Width=\"80\" Height=\"30\">Hello " + name + "</Shape></Shapes></Shapes>" : "") + "</Frame>";
			}
			// rootAttributes goes into the root element unescaped, so callers pass valid attribute
			// text or an empty string; the 160x120 size matches the bitmaps.
			return Write(name + ".mimovf/" + name + ".mimov", "<MimicMovie Width=\"160\" Height=\"120\" SingleFileOutput=\"false\" " + rootAttributes + "><Frames>" + xml + "</Frames></MimicMovie>");
		}

		/// <summary>Course.miprj with sections A ("First", one frame) and B ("Second", two frames).</summary>
		string Collection()
		{
			// The frame counts matter elsewhere: A gives a one-page PDF, B a two-page PDF, and
			// merging gives three frames in all.
			Movie("A", "", Color.Red);
			Movie("B", "", Color.Blue, Color.Green);
			// The Swf target is the one the target test expects to fail as a warning, and the Web
			// and Print targets build html5 and pdf.
			return Write("Course.miprj", "<MimicProject OutputType=\"html5\" SingleFileOutput=\"false\"><Sections>" +
				"<Section Link=\"A.mimovf/A.mimov\" Title=\"First\"/><Section Link=\"B.mimovf/B.mimov\" Title=\"Second\"/></Sections>" +
				"<TargetSet><Target Title=\"Web\" OutputType=\"html5\"/><Target Title=\"Print\" OutputType=\"pdf\"/><Target Title=\"Swf\" OutputType=\"flash\"/></TargetSet></MimicProject>");
		}

		/// <summary>
		/// Holds a finished process's exit code and its whole stdout and stderr text.
		/// </summary>
		class Run
		{
			public int ExitCode;
			public string Out, Error;
			/// <summary>
			/// Splits on '\n' only, so Trim also removes a trailing '\r'; this returns null when no
			/// line starts with prefix, and callers that use Substring(6) then throw.
			/// </summary>
			public string Line(string prefix) { return Out.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(prefix)); }
		}

		/// <summary>
		/// The compiler executable is expected in the test run's base folder, next to the test
		/// assembly.
		/// </summary>
		static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MimicConsoleCompiler.exe");

		/// <summary>
		/// Every compiler test goes through here with its arguments in the order the command line
		/// takes them, such as "-file", path, "-output-type", type.
		/// </summary>
		static Run Compile(params string[] args)
		{
			return Start(Exe, args);
		}

		static Run Start(string program, params string[] args)
		{
			// Each argument is wrapped in double quotes, so paths with spaces or an apostrophe
			// (the "Bob's" movie) reach the program as one argument.
			ProcessStartInfo info = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				// stderr is drained asynchronously while stdout is read to the end; reading the
				// two one after the other could stall if the child filled the pipe that is not
				// being read.
				var error = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				// 300000 ms is five minutes; if the process is still running, the assert fails
				// with the message instead of hanging the test run.
				Assert.True(p.WaitForExit(300000), "the console compiler did not finish");
				return new Run { ExitCode = p.ExitCode, Out = output, Error = error.Result };
			}
		}

		/// <summary>
		/// Reads the file as text, checks for the %PDF- header, and counts "/Type /Page"
		/// dictionaries; \b keeps "/Type /Pages" (the page tree) out of the count.
		/// </summary>
		static int PdfPages(string file)
		{
			string text = File.ReadAllText(file);
			Assert.StartsWith("%PDF-", text);
			return Regex.Matches(text, @"/Type\s*/Page\b").Count;
		}

		[Fact]
		public void MovieBuildsToHtml5AndPdf()
		{
			// Two frames, so the checks below expect two images, a second-frame script entry and
			// two PDF pages.
			string movie = Movie("Demo", "", Color.Red, Color.Blue);

			// A single movie builds into its own folder, Demo.mimovf/Output/html5/Demo.mcmvf.
			Run html5 = Compile("-file", movie, "-output-type", "html5");
			Assert.True(html5.ExitCode == 0, html5.Error);
			// Substring(6) drops the six-character "final:" prefix, leaving the page path.
			string page = html5.Line("final:").Substring(6);
			Assert.Equal(F("Demo.mimovf/Output/html5/Demo.mcmvf/Demo.htm"), page);
			Assert.Equal("folder:" + F("Demo.mimovf/Output/html5/Demo.mcmvf/"), html5.Line("folder:"));
			string html = File.ReadAllText(page);
			string folder = Path.GetDirectoryName(page);
			// the page loads the libraries, the movie script and the inlined runtime, in a script-safe CDATA
			Assert.Contains("src=\"scripts/jquery-1.8.3.min.js\"", html);
			Assert.Contains("src=\"scripts/Demo.js\"", html);
			Assert.Contains("/*<![CDATA[*/", html);
			Assert.Contains("var Movie = {", html);
			Assert.Contains("id=\"MimicMovieHost\"", html);
			// A size over 1000 bytes shows that each library file was really copied, not just
			// created empty.
			foreach (string library in new[] { "jquery-1.8.3.min.js", "jquery-ui-1.9.2.custom.min.js", "jquery.ui.touch-punch.min.js", "kinetic-v4.4.0.torbetra.js", "modernizr.custom.js" })
				Assert.True(new FileInfo(Path.Combine(folder, "scripts", library)).Length > 1000, library);
			string script = File.ReadAllText(Path.Combine(folder, "scripts/Demo.js"));
			// The script names the second frame frame2, while the image files below count from
			// zero (frame0.png, frame1.png).
			Assert.Contains("frame2 : {", script);
			Assert.Contains("text: \"Hello Demo\"", script);
			// the trial banner stays on every frame
			Assert.Contains("Generated by TorbeTra Mimic", script);
			Assert.True(File.Exists(Path.Combine(folder, "images/Demo/frame0.png")));
			Assert.True(File.Exists(Path.Combine(folder, "images/Demo/frame1.png")));
			// the sound and video track, made by ffmpeg
			Assert.True(new FileInfo(Path.Combine(folder, "videos/Demo/interactive/Demo.webm")).Length > 0);
			Assert.Contains("videos/Demo/interactive/Demo.webm", html);

			// The same movie compiled again as PDF goes to Output/pdf and gives one page per
			// frame.
			Run pdf = Compile("-file", movie, "-output-type", "pdf");
			Assert.True(pdf.ExitCode == 0, pdf.Error);
			Assert.Equal("final:" + F("Demo.mimovf/Output/pdf/Demo.pdf"), pdf.Line("final:"));
			Assert.Equal(2, PdfPages(F("Demo.mimovf/Output/pdf/Demo.pdf")));
			// the text's font is embedded as TrueType, as /FontFile2 says (a CFF file there breaks the PDF rules)
			using (PdfSharp.Pdf.PdfDocument read = PdfSharp.Pdf.IO.PdfReader.Open(F("Demo.mimovf/Output/pdf/Demo.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
				Assert.All(read.Internals.GetAllObjects().OfType<PdfSharp.Pdf.PdfDictionary>().Where(d => d.Elements.GetName("/Type") == "/FontDescriptor").DefaultIfEmpty(),
					d => Assert.NotEqual("OTTO", System.Text.Encoding.ASCII.GetString(d.Elements.GetDictionary("/FontFile2").Stream.UnfilteredValue, 0, 4)));
		}

		[Fact]
		public void CollectionBuildsEachSectionToHtml5AndPdf()
		{
			string project = Collection();

			// With no -output-type, the project's own OutputType (html5) is used, and the final
			// target is the first section's page.
			Run html5 = Compile("-file", project);
			Assert.True(html5.ExitCode == 0, html5.Error);
			Assert.Equal("final:" + F("Output/html5/Course.mcmvf/A.htm"), html5.Line("final:"));
			XmlDocument index = new XmlDocument();
			// Course.mcmv lists the sections in project order, each with its Title and page Link.
			index.Load(F("Output/html5/Course.mcmvf/Course.mcmv"));
			Assert.Equal(new[] { "First:A.htm", "Second:B.htm" },
				index.DocumentElement.ChildNodes.Cast<XmlElement>().Select(e => e.GetAttribute("Title") + ":" + e.GetAttribute("Link")));
			// B, the second section, links back to A.htm and carries the zero-based index 1, and
			// its page is marked as having a previous movie.
			string b = File.ReadAllText(F("Output/html5/Course.mcmvf/scripts/B.js"));
			Assert.Contains("\"A.htm\",", b);
			Assert.Contains("var MovieIndex = 1;", b);
			Assert.Contains("class=\"hasFrames hasPreviousMovie\"", File.ReadAllText(F("Output/html5/Course.mcmvf/B.htm")));

			// The PDF build writes one file per section, named after the movie, with one page per
			// frame.
			Run pdf = Compile("-file", project, "-output-type", "pdf");
			Assert.True(pdf.ExitCode == 0, pdf.Error);
			Assert.Equal(1, PdfPages(F("Output/pdf/A.pdf")));
			Assert.Equal(2, PdfPages(F("Output/pdf/B.pdf")));

			// publishing takes the built type's own folder (Output/html5) to a file destination
			MimicProject loaded = new MimicProject();
			loaded.Load(new Url(project));
			TargetPublisher target = new TargetPublisher(null, loaded, "html5");
			// TrimEnd('/') compares the folder whether or not the Url form ends in a slash.
			Assert.Equal(F("Output/html5"), target.CurrentTypeOutputFolder.ToFileSystemPath().TrimEnd('/'));
			Publisher publisher = Publisher.Create("file");
			publisher.Directory = F("Site");
			publisher.SourceFolder = target.CurrentTypeOutputFolder;
			publisher.ProjectFolder = new Url(mRoot);
			// Only files under Output/html5 are collected, so the published tree keeps paths
			// relative to that folder; Course.mcmvf/B.htm lands under Site.
			publisher.Files = FileSystem.Shared.CollectFiles(target.CurrentTypeOutputFolder, "*.*", FileTreeOperation.Files);
			publisher.Publish(new ExecContext());
			Assert.True(File.Exists(F("Site/Course.mcmvf/B.htm")));
			loaded.Dispose();
		}

		// The publishing log lists the destinations the last upload went to (its grid makes its
		// column while the dialog initializes).
		[Fact]
		public void PublishingLogListsTheDestinations()
		{
			MimicProject loaded = new MimicProject();
			loaded.Load(new Url(Collection()));
			// SetFiles records the destination "Site" with empty file lists; Save writes the log
			// so the dialog can read it back.
			MimicUploadLogFile log = loaded.GetEmptyUploadLog();
			log.SetFiles("Site", new UrlList(), new UrlList());
			log.Save();
			using (PublishingLogDialog dialog = new PublishingLogDialog())
			{
				dialog.LogFile = log;
				dialog.Publisher = new TargetPublisher(null, loaded, "html5");
				dialog.Caller = this;
				// Show runs the dialog's initialization, which makes the grid's column; reading
				// rows before this would find none.
				dialog.Show();
				// Find searches nested controls; indexing [0] throws if no control named mServers
				// exists.
				System.Windows.Forms.DataGridView servers = (System.Windows.Forms.DataGridView)dialog.Controls.Find("mServers", true)[0];
				Assert.Equal(new object[] { "Site" }, servers.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => r.Cells[0].Value));
				dialog.Close();
			}
			loaded.Dispose();
		}

		// A shape shown the whole frame with an effect only the drawing shows (an inner shadow) is
		// drawn into the frame's picture and left out of the script's vector shapes (the movie's
		// OutputType decides what is prerendered).
		[Fact]
		public void EffectsTheVectorOutputCannotShowArePrerenderedIntoTheFrame()
		{
			string movie = Movie("Fx", "OutputType=\"html5\"", Color.White);
			// Adds attributes to the captioned rectangle (X 10 to 90, Y 10 to 40): not
			// time-spanned, no outline, solid white fill, and an opaque black inner shadow offset
			// 8,8.
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("Height=\"30\"", "Height=\"30\" TimeSpanned=\"false\" LineWidth=\"0\" BackgroundType=\"Solid\" " +
				"BackgroundColor=\"#ffffff\" EnableInnerShadow=\"true\" InnerShadowColor=\"#000000\" InnerShadowTransparencyPercentage=\"0\" InnerShadowDX=\"8\" InnerShadowDY=\"8\" InnerShadowWidth=\"0\""));
			Run html5 = Compile("-file", movie, "-output-type", "html5");
			Assert.True(html5.ExitCode == 0, html5.Error);
			string folder = Path.GetDirectoryName(html5.Line("final:").Substring(6));
			// The caption is missing from the script because the shape was drawn into the frame
			// picture instead.
			Assert.DoesNotContain("Hello Fx", File.ReadAllText(Path.Combine(folder, "scripts/Fx.js")));
			using (Bitmap frame = new Bitmap(Path.Combine(folder, "images/Fx/frame0.png")))
			{
				// On a white frame, x=13 lies within the shadow's 8-pixel offset from the
				// rectangle's left edge at x=10, so it is dark, while x=50 in the middle stays
				// white.
				Assert.True(frame.GetPixel(13, 30).R < 60);
				Assert.True(frame.GetPixel(50, 30).R > 200);
			}
		}

		[Fact]
		public void SecondRunIsUpToDateUntilTheMovieOrItsConditionsChange()
		{
			string movie = Movie("Lazy", "", Color.Red);
			// The conditions file includes and excludes nothing; the same file must be passed on
			// each run for the build to count as unchanged.
			string conditions = Write("only.txt", "include[] exclude[]");
			Assert.Equal(0, Compile("-file", movie, "-output-type", "pdf", "-conditions", conditions).ExitCode);
			string pdf = F("Lazy.mimovf/Output/pdf/Lazy.pdf");
			DateTime built = File.GetLastWriteTimeUtc(pdf);

			Run again = Compile("-file", movie, "-output-type", "pdf", "-conditions", conditions);
			Assert.Equal(0, again.ExitCode);
			Assert.Contains("Movie is up-to-date", again.Out);
			// An unchanged write time shows that the second run did not rewrite the PDF.
			Assert.Equal(built, File.GetLastWriteTimeUtc(pdf));

			// Setting the movie's time 10 s after the PDF's makes the movie newer than its output,
			// which forces a rebuild.
			File.SetLastWriteTimeUtc(movie, built.AddSeconds(10));
			Run changed = Compile("-file", movie, "-output-type", "pdf", "-conditions", conditions);
			Assert.DoesNotContain("up-to-date", changed.Out);
			Assert.NotEqual(built, File.GetLastWriteTimeUtc(pdf));

			// -recompile rebuilds even though nothing changed since the previous run.
			Run forced = Compile("-file", movie, "-output-type", "pdf", "-conditions", conditions, "-recompile");
			Assert.DoesNotContain("up-to-date", forced.Out);
		}

		[Fact]
		public void EachOutputTypeIsJudgedByItsOwnLog()
		{
			// The movie's own OutputType is mcmovie, but -output-type overrides it on every run
			// below.
			string movie = Movie("Typed", "OutputType=\"mcmovie\"", Color.Red);
			string all = Write("all.txt", "include[] exclude[]");
			string some = Write("some.txt", "include[] exclude[Set.Pro]");
			// The PDF is built with Set.Pro excluded, then silverlight is built with everything
			// included, so the newest build used "all" but the PDF's log records "some".
			Assert.Equal(0, Compile("-file", movie, "-output-type", "pdf", "-conditions", some).ExitCode);
			Assert.Equal(0, Compile("-file", movie, "-output-type", "silverlight", "-conditions", all).ExitCode);
			// the pdf was built under other conditions than the silverlight output
			Run pdf = Compile("-file", movie, "-output-type", "pdf", "-conditions", all);
			Assert.DoesNotContain("up-to-date", pdf.Out);
			// Once rebuilt under "all", the PDF's own log matches and the next run skips it.
			Assert.Contains("Movie is up-to-date", Compile("-file", movie, "-output-type", "pdf", "-conditions", all).Out);
		}

		// A frame's video track plays in the Silverlight page, unstretched when its size (read from
		// the file) is the movie's.
		[Fact]
		public void VideoTrackCompilesToSilverlight()
		{
			string movie = Movie("Clip", "", Color.Red);
			// ffmpeg writes a one-second 160x120 WMV clip the same size as the movie, so no
			// stretching is needed.
			Assert.Equal(0, Start("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "testsrc=s=160x120:d=1", "-c:v", "wmv2", F("Clip.mimovf/clip.wmv")).ExitCode);
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("Bitmap=\"Frame1.png\"", "Bitmap=\"Frame1.png\" Video=\"clip.wmv\""));
			Run run = Compile("-file", movie, "-output-type", "silverlight");
			Assert.True(run.ExitCode == 0, run.Error);
			string folder = F("Clip.mimovf/Output/silverlight/Clip.mcmvf/");
			// The XAML sits inside a quoted script string, so its quotes show up as \" in the
			// file; the video file is numbered from 1 as Frame_1.
			Assert.Contains("Stretch=\\\"None\\\" Source=\\\"Data/Videos/Frame_1.wmv\\\"", File.ReadAllText(folder + "Data/Js/Frame_1.js"));
			Assert.True(File.Exists(folder + "Data/Videos/Frame_1.wmv"));
		}

		// The Silverlight page's script names the movie in a quoted literal that a quote in the name keeps whole.
		[Fact]
		public void SilverlightPageLoadsAMovieWhoseNameHasAQuote()
		{
			Run run = Compile("-file", Movie("Bob's", "", Color.Red), "-output-type", "silverlight");
			Assert.True(run.ExitCode == 0, run.Error);
			// The page's single-quoted literal must hold the apostrophe escaped as \'.
			Assert.Contains("source: 'Bob\\'s.xaml'", File.ReadAllText(F("Bob's.mimovf/Output/silverlight/Bob's.mcmvf/Bob's.htm")));
		}

		[Fact]
		public void WithoutAnMp3CodecTheSoundIsSkippedPointingToTheCodecPage()
		{
			// Mono's map sends acmFormatEnum to a call that lists no format, so no MP3 codec is found
			string config = Write("nocodec.config", File.ReadAllText("/etc/mono/config").Replace("</configuration>",
				"<dllmap dll=\"msacm32.dll\"><dllentry dll=\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libmsacm32.so") +
				"\" name=\"acmMetrics\" target=\"acmMetrics\"/><dllentry dll=\"libc.so.6\" name=\"acmFormatEnum\" target=\"getpid\"/></dllmap></configuration>"));
			// click.wav holds only the four bytes "RIFF"; the build must still exit with 0 and
			// report on stderr that the sound was skipped.
			string movie = Movie("Sound", "EnableSoundEffect=\"true\" SoundEffect=\"" + Write("click.wav", "RIFF") + "\"", Color.Red, Color.Blue);
			// The program runs under mono with the edited config, so its calls into msacm32.dll go
			// to the mapped entries instead.
			Run run = Start("mono", "--config", config, Exe, "-file", movie, "-output-type", "silverlight");
			Assert.True(run.ExitCode == 0, run.Error);
			Assert.Contains("MP3 codec is needed to transcode sound file for Silverlight output. Visit TorbeTra's redistributables page for suggested codecs: http://www.vendor.example/downloads/mimiccodec.aspx", run.Error);
		}

		// A looped sound, on a frame or the whole movie, repeats to the end of the movie: the last
		// of its four seconds still holds the half-second tone.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void LoopedSoundRepeatsToTheEndOfTheHtml5Movie(bool movieWide)
		{
			// The tone's path is fixed before the file exists; ffmpeg creates it below, before the
			// compile reads it.
			string sound = "EnableSoundEffect=\"true\" SoundEffect=\"" + F("Loop.mimovf/tone.wav") + "\" LoopSoundEffect=\"true\"";
			string movie = Movie("Loop", movieWide ? sound : "", Color.Red, Color.Blue);
			// Every frame is given 2000 ms, so the two frames make a four-second movie; the sound
			// goes on F1 or on the root, depending on movieWide.
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("<Frame ", "<Frame TimeSpan=\"2000\" ").Replace("Name=\"F1\"", "Name=\"F1\" " + (movieWide ? "" : sound)));
			// ffmpeg makes a half-second 440 Hz sine, much shorter than the movie, so sound near
			// the end can only come from looping.
			Assert.Equal(0, Start("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "sine=frequency=440:duration=0.5", F("Loop.mimovf/tone.wav")).ExitCode);
			Run run = Compile("-file", movie, "-output-type", "html5");
			Assert.True(run.ExitCode == 0, run.Error);
			// -ss 3 starts at the fourth second, -vn drops the video, and volumedetect prints its
			// statistics on stderr with no output file written.
			Run volume = Start("ffmpeg", "-ss", "3", "-i", F("Loop.mimovf/Output/html5/Loop.mcmvf/videos/Loop/interactive/Loop.webm"), "-vn", "-af", "volumedetect", "-f", "null", "-");
			Match max = Regex.Match(volume.Error, @"max_volume: (\S+) dB");
			// The peak is parsed with the invariant culture because ffmpeg writes a dot decimal;
			// "-inf" means silence, and anything above -30 dB counts as the tone.
			Assert.True(max.Success && max.Groups[1].Value != "-inf" && double.Parse(max.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > -30, max.Value);
		}

		// A transition the html5 page has no effect for, or a direction it has no move for, is
		// written as none or as no direction.
		[Fact]
		public void UnknownTransitionOrDirectionCompilesToHtml5()
		{
			string movie = Movie("Trans", "", Color.Red, Color.Blue, Color.Green);
			// F2 gets Reveal, which has no html5 effect, and F3 gets Slide with Diagonal, which
			// has no html5 direction; the trailing space in the search text matches only the
			// intended frame.
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("<Frame Name=\"F2\" ", "<Frame Name=\"F2\" Transition=\"Reveal(Duration=1)\" ")
				.Replace("<Frame Name=\"F3\" ", "<Frame Name=\"F3\" Transition=\"Slide(Direction=Diagonal;Duration=2)\" "));
			Run run = Compile("-file", movie, "-output-type", "html5");
			Assert.True(run.ExitCode == 0, run.Error);
			string script = File.ReadAllText(F("Trans.mimovf/Output/html5/Trans.mcmvf/scripts/Trans.js"));
			Assert.Contains("transitionEffect : \"none\", transitionDirection : \"\", transitionDuration : \"\"", script);
			// Slide is kept with an empty direction, and its Duration of 2 becomes "2000"
			// milliseconds.
			Assert.Contains("transitionEffect : \"slide\", transitionDirection : \"\", transitionDuration : \"2000\"", script);
		}

		[Fact]
		public void VariablesFileFillsTheTextAndMotwMarksThePage()
		{
			string movie = Movie("Var", "", Color.Red);
			// The caption becomes the variable reference [%=General.Product%], which the
			// -variables file's Product variable fills with "Mimic".
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("Hello Var", "Hello [%=General.Product%]"));
			string variables = Write("vars.flvar", "<CatapultVariableSet><Variable Name=\"Product\">Mimic</Variable></CatapultVariableSet>");

			Run html5 = Compile("-file", movie, "-output-type", "html5", "-variables", variables);
			Assert.True(html5.ExitCode == 0, html5.Error);
			Assert.Contains("text: \"Hello Mimic\"", File.ReadAllText(F("Var.mimovf/Output/html5/Var.mcmvf/scripts/Var.js")));

			// -motw true writes the saved-from-url comment at the top of the Silverlight page.
			Run silverlight = Compile("-file", movie, "-output-type", "silverlight", "-motw", "true");
			Assert.True(silverlight.ExitCode == 0, silverlight.Error);
			Assert.Contains("<!-- saved from url=(0014)about:internet -->", File.ReadAllText(F("Var.mimovf/Output/silverlight/Var.mcmvf/Var.htm")));
		}

		// The skin's progress bar label is shown as written, an ampersand included.
		[Fact]
		public void SkinProgressBarLabelIsShownAsWritten()
		{
			string movie = Movie("Skin", "", Color.Red);
			// The skin goes before <Frames>; &amp; in the XML attribute is read as a single "&".
			File.WriteAllText(movie, File.ReadAllText(movie).Replace("<Frames>", "<Skin><Stylesheet><Style Name=\"ToolbarItem\"><Class Name=\"ProgressBar\" Label=\"Loading &amp; playing\"/></Style></Stylesheet></Skin><Frames>"));
			Run run = Compile("-file", movie, "-output-type", "silverlight");
			Assert.True(run.ExitCode == 0, run.Error);
			// The page must have the ampersand escaped exactly once, not left bare and not
			// double-escaped.
			Assert.Contains(">Loading &amp; playing<", File.ReadAllText(F("Skin.mimovf/Output/silverlight/Skin.mcmvf/Skin.htm")));
		}

		[Fact]
		public void MergedCollectionBuildsOneFinalMovieUpToDateUntilAMovieChanges()
		{
			string project = Collection();
			// MergeMovies joins all sections into one movie, which becomes the final target.
			File.WriteAllText(project, File.ReadAllText(project).Replace("<MimicProject ", "<MimicProject MergeMovies=\"true\" "));
			Run first = Compile("-file", project, "-output-type", "mcmovie");
			Assert.True(first.ExitCode == 0, first.Error);
			// One movie of all the frames, which is the final target.
			string final = F("Output/mcmovie/Course.mcmoviesysf/Data/Course.mcmovief/Course.mcmovie");
			Assert.Equal("final:" + final, first.Line("final:"));
			// The .mcmovie file is a zip; its first entry holds the merged XML, and "<Frame[ >]"
			// counts frames without matching <Frames.
			using (var zip = System.IO.Compression.ZipFile.OpenRead(final))
			using (var reader = new StreamReader(zip.Entries[0].Open()))
				Assert.Equal(3, Regex.Matches(reader.ReadToEnd(), "<Frame[ >]").Count);
			DateTime built = File.GetLastWriteTimeUtc(final);

			Run again = Compile("-file", project, "-output-type", "mcmovie");
			Assert.Equal(first.Line("final:"), again.Line("final:"));
			Assert.Equal(built, File.GetLastWriteTimeUtc(final));

			// Only B is touched, but the merged movie is still rebuilt, so any section's change
			// makes it stale.
			File.SetLastWriteTimeUtc(F("B.mimovf/B.mimov"), built.AddSeconds(10));
			Assert.Equal(0, Compile("-file", project, "-output-type", "mcmovie").ExitCode);
			Assert.NotEqual(built, File.GetLastWriteTimeUtc(final));
		}

		// A section with a movie-wide sound still stops the previous section's sound at its first frame.
		[Fact]
		public void MergedSectionWithAMovieSoundStopsThePreviousSound()
		{
			string project = Collection();
			File.WriteAllText(project, File.ReadAllText(project).Replace("<MimicProject ", "<MimicProject MergeMovies=\"true\" "));
			// B gets a movie-wide sound on its root element, so the merge must stop A's sound
			// where B begins.
			File.WriteAllText(F("B.mimovf/B.mimov"), File.ReadAllText(F("B.mimovf/B.mimov")).Replace("<MimicMovie ", "<MimicMovie SoundEffect=\"click.wav\" "));
			Run run = Compile("-file", project, "-output-type", "mcmovie");
			Assert.True(run.ExitCode == 0, run.Error);
			using (var zip = System.IO.Compression.ZipFile.OpenRead(F("Output/mcmovie/Course.mcmoviesysf/Data/Course.mcmovief/Course.mcmovie")))
			using (var reader = new StreamReader(zip.Entries[0].Open()))
				Assert.Matches("<Frame Name=\"_2\"[^>]* StopPreviousSound=\"true\"", reader.ReadToEnd());
		}

		[Fact]
		public void TargetSetBuildsEachNamedTargetIntoItsFolder()
		{
			string project = Collection();

			// -target takes a comma-separated list of target Titles, and each builds into
			// Output/Targets/<Title>.
			Run run = Compile("-file", project, "-target", "Web,Print");
			Assert.True(run.ExitCode == 0, run.Error);
			Assert.True(File.Exists(F("Output/Targets/Web/Course.mcmvf/A.htm")));
			Assert.True(File.Exists(F("Output/Targets/Web/Course.mcmvf/B.htm")));
			Assert.Equal(2, PdfPages(F("Output/Targets/Print/B.pdf")));

			// a failing target is reported as a warning
			Run swf = Compile("-file", project, "-target", "Swf");
			// A target that fails to build still exits with 0; the failure shows only as a warning
			// on stderr.
			Assert.Equal(0, swf.ExitCode);
			Assert.Contains("Warnings: Mimic Compiler: Failed to generate SWF file " + F("Output/Targets/Swf/Course.mcmvf/A.movief/A.swf"), swf.Error);

			Run unknown = Compile("-file", project, "-target", "Nowhere");
			// A target name missing from the TargetSet exits with 1.
			Assert.Equal(1, unknown.ExitCode);
			Assert.Contains("Target \"Nowhere\" not found", unknown.Error);
		}

		[Fact]
		public void MissingInputAndUnsupportedTypesEndInTheirErrors()
		{
			// Each bad input ends the run with exit code 1 and its own message on stderr: a
			// missing path, an unknown extension (.txt), or an unknown -output-type.
			Run missing = Compile("-file", F("None.mimovf/None.mimov"));
			Assert.Equal(1, missing.ExitCode);
			Assert.Contains("Input file " + F("None.mimovf/None.mimov") + " does not exist", missing.Error);

			Run file = Compile("-file", Write("notes.txt", "text"));
			Assert.Equal(1, file.ExitCode);
			Assert.Contains("Unsupported file type: " + F("notes.txt"), file.Error);

			Run output = Compile("-file", Movie("M", "", Color.Red), "-output-type", "gif");
			Assert.Equal(1, output.ExitCode);
			Assert.Contains("Unknown compiler type: gif", output.Error);
		}
	}
}
