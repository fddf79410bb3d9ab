using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>What the console compiler (018) writes for a movie's picture and shapes, read back from the output files.</summary>
	public class CompiledShapesTests : IDisposable
	{
		readonly string mRoot = Path.Combine(Path.GetTempPath(), "cs-" + Guid.NewGuid().ToString("N"));

		public CompiledShapesTests()
		{
			Directory.CreateDirectory(mRoot);
		}

		public void Dispose()
		{
			try { Directory.Delete(mRoot, true); } catch (IOException) { }
		}

		string F(string relative)
		{
			return Path.Combine(mRoot, relative);
		}

		/// <summary>A 400x300 movie M.mimovf/M.mimov whose frames show 2-pixel black and white stripes, with the frames' XML.</summary>
		string Movie(params string[] frames)
		{
			Directory.CreateDirectory(F("M.mimovf"));
			using (Bitmap bm = new Bitmap(400, 300))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.Clear(Color.White);
					for (int x = 0; x < 400; x += 4)
						g.FillRectangle(Brushes.Black, x, 0, 2, 300);
				}
				bm.Save(F("M.mimovf/Stripes.png"), ImageFormat.Png);
			}
			string xml = string.Concat(frames.Select(f => "<Frame Bitmap=\"Stripes.png\" TimeSpan=\"3000\" " + f + "</Frame>"));
			File.WriteAllText(F("M.mimovf/M.mimov"), "<MimicMovie Width=\"400\" Height=\"300\" SingleFileOutput=\"false\"><Frames>" + xml + "</Frames></MimicMovie>");
			return F("M.mimovf/M.mimov");
		}

		static void Compile(string movie, string type)
		{
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MimicConsoleCompiler.exe"), "-file \"" + movie + "\" -output-type " + type);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				var error = p.StandardError.ReadToEndAsync();
				p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(300000), "the console compiler did not finish");
				Assert.True(p.ExitCode == 0, error.Result);
			}
		}

		// How far row y of the picture keeps the stripes apart (127.5 for pure black and white, less when blurred).
		static double Contrast(Bitmap bm, int y)
		{
			double sum = 0;
			for (int x = 4; x < bm.Width - 4; x++)
				sum += Math.Abs(bm.GetPixel(x, y).R - 127.5);
			return sum / (bm.Width - 8);
		}

		// The html5 page: the frame's picture at full sharpness, a script whose every fill is an
		// object (shapes without fill included), and a player that reads what the script gives.
		[Fact]
		public void Html5PageShowsThePictureAndPlaysTheShapes()
		{
			string movie = Movie(
				"Name=\"One\" TimeSpanned=\"false\"><Shapes><Shapes>" +
				"<Shape Type=\"TypingBox\" X=\"20\" Y=\"100\" Width=\"200\" Height=\"24\" BackgroundType=\"None\" TypedText=\"Hello\"/>" +
				"<Shape Type=\"InputBox\" X=\"20\" Y=\"40\" Width=\"150\" Height=\"24\" InputCorrectEntries=\"mimic\"/>" +
				"<Shape Type=\"Cursor\" X=\"300\" Y=\"120\" Width=\"32\" Height=\"32\" BackgroundType=\"None\" EndAction=\"GotoNext\"/>" +
				"<Shape Type=\"Button\" Name=\"b\" X=\"150\" Y=\"230\" Width=\"100\" Height=\"30\" Action=\"GotoFrame(Two)\">Next</Shape>" +
				"<Shape Type=\"RolloverCaption\" Target=\"b\" X=\"150\" Y=\"180\" Width=\"100\" Height=\"30\">Go on</Shape>" +
				"<Shape Type=\"Arrow\" Coordinates=\"20,280,120,280\" LineColor=\"#c00000\"/></Shapes></Shapes>",
				"Name=\"Two\" Transition=\"Fade(Duration=1)\">");
			Compile(movie, "html5");
			string folder = F("M.mimovf/Output/html5/M.mcmvf");
			using (Bitmap frame = new Bitmap(Path.Combine(folder, "images/M/frame0.png")))
				Assert.True(Contrast(frame, 150) > 110, "the frame picture is blurred");
			string script = File.ReadAllText(Path.Combine(folder, "scripts/M.js"));
			Assert.DoesNotContain("fill: ,", script);
			Assert.Contains("clickAction: {action: \"GotoFrame\", actionArg: \"2\"", script);
			Assert.Contains("transitionEffect : \"fade\"", script);
			Assert.Contains("fill: {type: \"solid\", color1: \"#C00000\"}", script);	// the arrow's head is filled
			string page = File.ReadAllText(Path.Combine(folder, "M.htm"));
			foreach (string key in new[] { "typedText", "inputInfo", "hover", "rollover", "endAction" })
			{
				Assert.Contains(key + ":", script);
				Assert.Contains("s." + key, page);
			}
			Assert.Contains("f.transitionEffect", page);
		}

		// Silverlight's frame: an empty input box keeps the TextBlock its script colours, a solid
		// fill is a plain colour, and the trial banner (no fill given) leaves the frame unwashed.
		[Fact]
		public void SilverlightFrameKeepsInputBoxesAndPlainFills()
		{
			string movie = Movie("Name=\"One\"><Shapes><Shapes>" +
				"<Shape Type=\"InputBox\" X=\"20\" Y=\"40\" Width=\"150\" Height=\"24\" InputCorrectEntries=\"mimic\"/>" +
				"<Shape Type=\"Rectangle\" X=\"20\" Y=\"100\" Width=\"80\" Height=\"40\" BackgroundType=\"SolidColor\" BackgroundColor=\"#ff0000\"/></Shapes></Shapes>");
			Compile(movie, "silverlight");
			string frame = File.ReadAllText(F("M.mimovf/Output/silverlight/M.mcmvf/Data/Js/Frame_1.js")).Replace("\\\"", "\"");
			Assert.Contains("<TextBlock Text=\"\"", frame.Replace("\\u003c", "<"));
			Assert.Contains("Fill=\"#FFFF0000\"", frame);
			Assert.DoesNotContain("GradientStop Color=\"#FFFFFFFF\"", frame);
		}

		// An input box whose rich text is formatted in places compiles to Silverlight, its text
		// written as runs.
		[Fact]
		public void SilverlightCompilesAnInputBoxWithFormattedRichText()
		{
			Compile(Movie("Name=\"One\"><Shapes><Shapes>" +
				"<Shape Type=\"InputBox\" X=\"20\" Y=\"40\" Width=\"150\" Height=\"24\" InputCorrectEntries=\"mimic\"><Rtf>{\\rtf1\\ansi {\\b Type} here}</Rtf></Shape></Shapes></Shapes>"), "silverlight");
			Assert.Contains("<Run Text=\"Type\" FontWeight=\"Bold\"", File.ReadAllText(F("M.mimovf/Output/silverlight/M.mcmvf/Data/Js/Frame_1.js")).Replace("\\\"", "\"").Replace("\\u003c", "<"));
		}

		// The html5 page plays the shapes' in, out and over-time animations, draws the frame's
		// border and picture for the frame's length, and a cursor's sound goes into the movie's sound track.
		[Fact]
		public void Html5PagePlaysAnimationsBorderAndShapeSounds()
		{
			string movie = Movie("Name=\"One\" Border=\"groove\" BorderWidth=\"8\"><Shapes><Shapes>" +
				"<Shape Type=\"Rectangle\" X=\"20\" Y=\"40\" Width=\"120\" Height=\"40\" InAnimation=\"Fade(Duration=1)\" OutAnimation=\"Reveal(Direction=LeftToRight;Duration=1)\" Animation=\"Shake(DeltaX=6;Duration=0.1)\"/>" +
				"<Shape Type=\"Cursor\" X=\"150\" Y=\"200\" EnableSoundEffect=\"true\" SoundEffect=\"" + Sound() + "\"/></Shapes></Shapes>");
			Compile(movie, "html5");
			string folder = F("M.mimovf/Output/html5/M.mcmvf");
			string script = File.ReadAllText(Path.Combine(folder, "scripts/M.js")), page = File.ReadAllText(Path.Combine(folder, "M.htm"));
			Assert.Contains("inAnim: {effect: \"fade\"", script);
			Assert.Contains("outAnim: {effect: \"reveal\", direction: \"wiperight\"", script);
			Assert.Contains("animation: {effect: \"shake\"", script);
			Assert.Contains("strokeType: \"groove\"", script);
			foreach (string key in new[] { "inAnim", "outAnim", "animation", "strokeType", "xAlpha", "data3" })
				Assert.Contains("." + key, page);
			// the frame's picture shows for the frame's whole length (3 s), not a default one
			Assert.Equal("3000", System.Text.RegularExpressions.Regex.Match(script, "shape: \"background\"(?:(?!shape:)[\\s\\S])*?duration: (\\d+)").Groups[1].Value);
			// the track has sound only from the cursor
			string track = File.ReadAllText(Path.Combine(folder, "videos/M/interactive/M.webm"), System.Text.Encoding.ASCII);
			Assert.True(track.Contains("A_OPUS") || track.Contains("A_VORBIS"), "the track has no sound");
		}

		// A short tone as a wave file.
		string Sound()
		{
			string file = F("tone.wav");
			short[] samples = new short[8000];
			for (int i = 0; i < samples.Length; i++)
				samples[i] = (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 8000));
			using (BinaryWriter w = new BinaryWriter(File.Create(file)))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt ".ToCharArray());
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
				w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
				foreach (short v in samples)
					w.Write(v);
			}
			return file;
		}

		// The player's movie file keeps the picture in tiles at full size: the compression factor
		// (16, kept to tiles of 100 pixels or more) splits the picture three times across and down,
		// it does not shrink it; equal tiles (the stripes' three columns) are stored once.
		[Fact]
		public void MovieFileSplitsThePictureIntoFullSizeTiles()
		{
			Compile(Movie(">"), "mcmovie");
			string data = F("M.mimovf/Output/mcmovie/M.mcmoviesysf/Data/M.mcmovief/Data");
			Assert.Equal(3, Directory.GetFiles(data, "*.jpg").Length);
			using (Bitmap part = new Bitmap(Path.Combine(data, "0.jpg")))
			{
				Assert.Equal(new Size(134, 100), part.Size);
				Assert.True(Contrast(part, 50) > 110, "the tile is blurred");
			}
		}
	}
}
