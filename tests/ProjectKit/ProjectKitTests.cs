/*
 * Exercises the Mimic project kit end to end against real files. Each test makes a throwaway
 * MimicFolder, writes small project, movie or log XML into it, loads it through MimicProject or
 * MimicMovieFile, edits, saves and loads again to compare. Movies loaded on their own hang off
 * MimicProject.SharedTemporaryProject. The frame-library and trash tests change process-wide state
 * (the recent-files registry list and XDG_DATA_HOME) and put it back in finally blocks. The
 * page-settings test needs an installed printer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	/// <summary>A folder of test-made Mimic files, removed afterwards.</summary>
	class MimicFolder : IDisposable
	{
		/// <summary>
		/// A new GUID in "N" form per instance gives every test its own folder, so tests running
		/// side by side never share files.
		/// </summary>
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pk-" + Guid.NewGuid().ToString("N"));

		public MimicFolder()
		{
			// Created at once, so Write, File and Url can be used straight after construction.
			Directory.CreateDirectory(Path);
		}

		/// <summary>
		/// Makes any missing parent folders first, so a path such as "A.mimovf/A.mimov" can be
		/// written in one call; an existing file is overwritten. Returns the absolute path, which
		/// tests use either as a string or wrapped in a Url.
		/// </summary>
		public string Write(string relative, string xml)
		{
			string file = File(relative);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
			System.IO.File.WriteAllText(file, xml);
			return file;
		}

		public string File(string relative)
		{
			// Forward slashes in the relative path become the platform separator, so tests can
			// write paths one way on every system.
			return System.IO.Path.Combine(Path, relative.Replace('/', System.IO.Path.DirectorySeparatorChar));
		}

		public Url Url(string relative)
		{
			return new Url(File(relative));
		}

		/// <summary>A movie folder name.mimovf holding name.mimov with the frames named.</summary>
		public string Movie(string name, params string[] frames)
		{
			// Width 40 and Height 30 match the bitmaps from Filled. With no frame names the Frames
			// element is empty, giving a movie with zero frames.
			string xml = "<MimicMovie Width=\"40\" Height=\"30\"><Frames>" + string.Concat(frames.Select(f => "<Frame Name=\"" + f + "\"/>")) + "</Frames></MimicMovie>";
			// For name "M" this writes M.mimovf/M.mimov and returns its absolute path.
			return Write(name + ".mimovf/" + name + ".mimov", xml);
		}

		public void Dispose()
		{
			// Deletes recursively; only an IOException is swallowed, so a failed cleanup does not
			// hide the test's own result.
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}

	public class ProjectKitTests
	{
		static MimicProject LoadProject(IUrl url)
		{
			MimicProject project = new MimicProject();
			// Construct first, then Load; the project has no content until Load runs.
			project.Load(url);
			return project;
		}

		static MimicMovieFile LoadMovie(IUrl url)
		{
			// The movie belongs to the shared temporary project, not to any project a test has
			// loaded.
			MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			movie.Load(url);
			return movie;
		}

		static Bitmap Filled(Color color)
		{
			// 40x30 matches the movies' InnerSize, so the pixel checks at (1,1), (5,5) and (20,15)
			// fall inside the image.
			Bitmap bm = new Bitmap(40, 30);
			using (Graphics g = Graphics.FromImage(bm))
				g.Clear(color);
			return bm;
		}

		static string[] Names(IEnumerable<MimicFrameFile> frames)
		{
			// An unnamed frame yields null here, which the save test relies on.
			return frames.Select(f => f.Name).ToArray();
		}

		[Fact]
		public void CollectionLoadsSavesAndTracksTheMovieFoldersOnDisk()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// With OutputType html5 the project expects its current output folder to be
				// Output/html5/ beside the project file.
				dir.Write("Course.miprj", "<MimicProject OutputType=\"html5\"/>");
				dir.Movie("Basics", "b1");
				dir.Movie("Advanced", "a1", "a2");
				MimicProject project = LoadProject(dir.Url("Course.miprj"));
				// Movies come back sorted by name, not in the order their folders were written.
				Assert.Equal(new[] { "Advanced", "Basics" }, project.Movies.Select(m => m.Name));
				MimicMovieFile basics = project.FindMovie("Basics");
				// Lookup by name and by file Url reach the same instance, and AquireMovie returns
				// that loaded movie instead of loading a second one.
				Assert.Same(basics, project.FindMovie(dir.Url("Basics.mimovf/Basics.mimov")));
				Assert.Same(basics, project.AquireMovie(dir.Url("Basics.mimovf/Basics.mimov")));
				Assert.Equal(2, project.FindMovie("Advanced").NormalFrames.Count);
				Assert.Equal(dir.Url("Output/html5/"), project.CurrentTypeOutputFolder);

				// A movie folder made on disk joins, one removed from disk is released.
				dir.Movie("Appendix", "x1");
				// One folder added and one deleted, so ReadFileSystem reports 2 changes; a second
				// call with nothing new reports 0.
				Directory.Delete(dir.File("Basics.mimovf"), true);
				Assert.Equal(2, project.ReadFileSystem());
				Assert.Equal(new[] { "Advanced", "Appendix" }, project.Movies.Select(m => m.Name));
				// A movie whose folder vanished is disposed when it is released.
				Assert.True(basics.IsDisposed);
				Assert.Equal(0, project.ReadFileSystem());

				MimicMovieFile extra = LoadMovie(dir.Url("Appendix.mimovf/Appendix.mimov"));
				// Renaming to "Aardvark" before AddMovie puts it at index 0, showing the list
				// stays in name order.
				extra.Name = "Aardvark";
				project.AddMovie(extra);
				Assert.Equal("Aardvark", project.Movies[0].Name);
				project.ReleaseMovie(extra);
				Assert.Equal(2, project.Movies.Count);

				// Sections are built before saving so the reloaded project has a section list to
				// report, in the same order as the movies.
				project.AquireSections();
				project.Save();
				MimicProject again = LoadProject(dir.Url("Course.miprj"));
				Assert.Equal("html5", again.OutputType);
				Assert.Equal(new[] { "Advanced", "Appendix" }, again.CollectSectionNames());
			}
		}

		[Fact]
		public void SectionsKeepTheirOrderTitlesAndNeighbours()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// Sections are listed as B, Gone, A; Gone has no movie folder, and movie C has no
				// section.
				dir.Write("Course.miprj", "<MimicProject><Sections>" +
					"<Section Link=\"B.mimovf/B.mimov\" Title=\"Basics\"/><Section Link=\"Gone.mimovf/Gone.mimov\"/>" +
					"<Section Link=\"A.mimovf/A.mimov\" Title=\"Advanced\"/></Sections></MimicProject>");
				dir.Movie("A", "a1");
				dir.Movie("B", "b1");
				dir.Movie("C", "c1");
				MimicProject project = LoadProject(dir.Url("Course.miprj"));
				MimicMovieFile a = project.FindMovie("A"), b = project.FindMovie("B");

				// A section without its movie goes, a movie without a section is appended.
				Assert.Equal(3, project.AquireSections().ChildNodes.Count);
				Assert.Equal(new[] { "B", "A", "C" }, project.CollectSectionNames());
				Assert.Equal(new[] { "Basics", "Advanced", "" }, project.CollectSectionUrls().Select(u => u.Title));

				XmlNode sections = project.AquireSections();
				// A number is 1-based ("2" is the second node), "-1" is the last node and "0"
				// finds nothing. Text is matched regardless of case, as "basics" finds the section
				// titled Basics and "C" finds the section of movie C.
				Assert.Same(sections.ChildNodes[1], project.FindSection("2"));
				Assert.Same(sections.ChildNodes[2], project.FindSection("-1"));
				Assert.Null(project.FindSection("0"));
				Assert.Same(sections.ChildNodes[0], project.FindSection("basics"));
				Assert.Same(sections.ChildNodes[2], project.FindSection("C"));
				// B is first, so it has A as next and no previous; A's previous is B.
				Assert.Same(sections.ChildNodes[1], project.FindNextSection(b));
				Assert.Null(project.FindPreviousSection(b));
				Assert.Same(sections.ChildNodes[0], project.FindPreviousSection(a));

				// The section variables are 1-based as well: A is section 2 of 3, with Basics
				// before it and first.
				Assert.Equal("3", project.LookupVariable("System", "SectionCount"));
				Assert.Equal("2", a.LookupVariable("System", "SectionIndex"));
				Assert.Equal("Advanced", a.LookupVariable("System", "SectionTitle"));
				Assert.Equal("Basics", a.LookupVariable("System", "PreviousSectionTitle"));
				Assert.Equal("Basics", a.LookupVariable("System", "FirstSectionTitle"));

				// Returns how many links were changed (1), and the Link is stored relative to the
				// project file. Gone was already removed, so renaming it changes 0 links.
				Assert.Equal(1, project.RenameSection(dir.Url("A.mimovf/A.mimov"), dir.Url("A2.mimovf/A2.mimov")));
				Assert.Equal("A2.mimovf/A2.mimov", sections.ChildNodes[1].Attributes["Link"].Value);
				Assert.Equal(0, project.RenameSection(dir.Url("Gone.mimovf/Gone.mimov"), dir.Url("X.mimovf/X.mimov")));
			}
		}

		[Fact]
		public void MovieSavesIntoItsFolderWithFrameBitmapsAndSounds()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
				// Set before adding frames so the 40x30 bitmaps match the movie size.
				movie.InnerSize = new Size(40, 30);
				MimicFrameFile red = movie.AddFrame(Filled(Color.Red));
				// The first frame stays unnamed and the second is named Blue, giving names { null,
				// "Blue" } after reload.
				movie.AddFrame(Filled(Color.Blue)).Name = "Blue";
				// The sound data is registered with the movie under a movie: Url, and the first
				// frame's Sounds node refers to it with a 500 ms start.
				movie.SoundManager.AddSound(new byte[] { 1, 2, 3 }, new Url("movie:Click.wav"));
				XmlNode sound = red.AquireSounds().AddChild("Sound");
				sound.SetAttribute("SoundEffect", "movie:Click.wav");
				sound.SetAttribute("StartTimeMS", "500");
				Url file = dir.Url("Demo.mimovf/Demo.mimov");
				// SaveAs writes one bitmap per frame named by its 1-based position (Frame1.png,
				// Frame2.png) and the sound bytes under Sounds in the movie folder.
				movie.SaveAs(file);

				Assert.True(System.IO.File.Exists(dir.File("Demo.mimovf/Frame1.png")));
				Assert.True(System.IO.File.Exists(dir.File("Demo.mimovf/Frame2.png")));
				Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(dir.File("Demo.mimovf/Sounds/Click.wav")));

				MimicMovieFile loaded = LoadMovie(file);
				// The name is taken from the file name, Demo.mimov giving "Demo".
				Assert.Equal("Demo", loaded.Name);
				Assert.Equal(new Size(40, 30), loaded.InnerSize);
				Assert.Equal(new[] { null, "Blue" }, Names(loaded.NormalFrames));
				// Checking a pixel shows the bitmap content, not just the file, survived the round
				// trip.
				Assert.Equal(Color.Blue.ToArgb(), loaded.NormalFrames[1].AquireOriginalImage().GetPixel(5, 5).ToArgb());
				MimicSoundObject clip = loaded.NormalFrames[0].SoundCollection.Single();
				Assert.Equal(500, clip.StartTimeMS);
				// The sound's movie: Url resolves to the file saved in the movie's Sounds folder.
				Assert.Equal(dir.File("Demo.mimovf/Sounds/Click.wav"), clip.FilePath.ToFileSystemPath());

				// Save drops the bitmap that no frame refers to any more (to the trash).
				string trash = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir.File("trash"));
				try
				{
					loaded.RemoveFrame(loaded.NormalFrames[1]);
					loaded.Save();
				}
				finally
				{
					Environment.SetEnvironmentVariable("XDG_DATA_HOME", trash);
				}
				// Only the bitmap of the removed second frame is gone; Frame1.png stays and the
				// reloaded movie has one frame.
				Assert.False(System.IO.File.Exists(dir.File("Demo.mimovf/Frame2.png")));
				Assert.True(System.IO.File.Exists(dir.File("Demo.mimovf/Frame1.png")));
				Assert.Single(LoadMovie(file).NormalFrames);
			}
		}

		[Fact]
		public void SaveWritesTheImageOfAFrameAddedFromAFile()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// The movie has no frames; the PNG is written outside the movie folder and added
				// by Url.
				Url file = new Url(dir.Movie("M"));
				MimicMovieFile movie = LoadMovie(file);
				using (Bitmap bm = Filled(Color.Green))
					bm.Save(dir.File("capture.png"));
				movie.AddFrame(dir.Url("capture.png"));
				movie.Save();
				// Reloading shows green, so Save must have stored the image where the movie can
				// read it back.
				Assert.Equal(Color.Green.ToArgb(), LoadMovie(file).NormalFrames[0].AquireOriginalImage().GetPixel(1, 1).ToArgb());
			}
		}

		[Fact]
		public void AMovieOfTheOldFormatKeepsItsFramesOverASave()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// Frame elements sit directly under MimicMovie with no Frames wrapper; loading
				// reads them and saving keeps both frames.
				Url file = new Url(dir.Write("Old.mimovf/Old.mimov", "<MimicMovie><Frame Name=\"A\"/><Frame Name=\"B\"/></MimicMovie>"));
				MimicMovieFile movie = LoadMovie(file);
				Assert.Equal(new[] { "A", "B" }, Names(movie.NormalFrames));
				movie.Save();
				Assert.Equal(new[] { "A", "B" }, Names(LoadMovie(file).NormalFrames));
			}
		}

		[Fact]
		public void FrameListEditsKeepTheXmlAndTheListInStep()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = LoadMovie(new Url(dir.Movie("M", "A", "B", "C")));
				MimicFrameFile b = movie.NormalFrames[1];

				// The node is made in the movie's own Document before LoadNode, so it can be
				// inserted into that document.
				XmlNode node = movie.Document.CreateElement("Frame");
				node.SetAttribute("Name", "X");
				MimicFrameFile x = new MimicFrameFile(movie);
				x.LoadNode(node);
				// The index is 0-based: inserting at 1 gives A, X, B, C, and B's FrameIndex moves
				// from 1 to 2.
				movie.InsertFrameAt(1, x);
				Assert.Equal(new[] { "A", "X", "B", "C" }, Names(movie.NormalFrames));
				Assert.Equal(2, b.FrameIndex);

				// A frame of another movie is cloned in, its bitmap file stored inline.
				MimicMovieFile other = LoadMovie(new Url(dir.Movie("O", "P")));
				using (Bitmap bm = Filled(Color.Green))
					bm.Save(dir.File("O.mimovf/p.png"));
				// The source frame points at a bitmap file in its own movie folder.
				other.NormalFrames[0].Root.SetAttribute("Bitmap", "p.png");
				// Inserting another movie's frame as is throws ArgumentException;
				// InsertFrameWithClone copies it into this movie instead.
				Assert.Throws<ArgumentException>(() => movie.InsertFrame(b, InsertWhere.AfterSibling, other.NormalFrames[0]));
				MimicFrameFile p = movie.InsertFrameWithClone(b, InsertWhere.AfterSibling, other.NormalFrames[0]);
				Assert.Same(movie, p.Movie);
				Assert.Equal(new[] { "A", "X", "B", "P", "C" }, Names(movie.NormalFrames));
				// The clone carries no Bitmap attribute yet still yields the green image, so the
				// picture travels with the clone rather than through the other movie's file.
				Assert.Null(p.Root.Attributes["Bitmap"]);
				Assert.Equal(Color.Green.ToArgb(), p.AquireOriginalImage().GetPixel(1, 1).ToArgb());

				movie.RemoveFrame(x);
				Assert.Equal(new[] { "A", "B", "P", "C" }, Names(movie.NormalFrames));
				// After the removal the Frames children in the XML hold the same names in the same
				// order as NormalFrames.
				Assert.Equal(Names(movie.NormalFrames), movie.Root.AquireChild("Frames").ChildNodes.Cast<XmlNode>().Select(n => n.GetAttributeString("Name")));
				// LookupFrame takes a 1-based number ("3" is P at index 2) or a name; "9" is out
				// of range and gives null.
				Assert.Same(p, movie.LookupFrame("3"));
				Assert.Same(p, movie.LookupFrame("P"));
				Assert.Null(movie.LookupFrame("9"));
			}
		}

		[Fact]
		public void MasterFramesResolveShiftAndMergeIntoTheFrames()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// The movie-wide TopMasterFrame="2" is a 1-based index into MasterFrames, so it
				// resolves to Banner. A's BottomMasterFrame "logo" matches Logo regardless of
				// case. B's "none" turns off the top master, and with no movie-wide bottom master
				// B has none.
				MimicMovieFile movie = LoadMovie(new Url(dir.Write("M.mimovf/M.mimov",
					"<MimicMovie TopMasterFrame=\"2\"><MasterFrames><Frame Name=\"Logo\"/><Frame Name=\"Banner\"/></MasterFrames>" +
					"<Frames><Frame Name=\"A\" BottomMasterFrame=\"logo\"/><Frame Name=\"B\" TopMasterFrame=\"none\"/></Frames></MimicMovie>")));
				MimicFrameFile a = movie.NormalFrames[0], b = movie.NormalFrames[1];
				Assert.Equal("Logo", a.BottomMasterFrame.Name);
				Assert.Equal("Banner", a.TopMasterFrame.Name);
				Assert.Null(b.TopMasterFrame);
				Assert.Null(b.BottomMasterFrame);

				// Removing the first master shifts the numeric reference from "2" to "1", so
				// frames still resolve to Banner. UpdateMasterFrameName then replaces the number
				// with the name.
				movie.RemoveFrame(movie.MasterFrames[0]);
				Assert.Equal("1", movie.Root.GetAttributeString("TopMasterFrame"));
				Assert.Equal("Banner", a.TopMasterFrame.Name);
				movie.UpdateMasterFrameName("1", "Banner");
				Assert.Equal("Banner", movie.Root.GetAttributeString("TopMasterFrame"));

				// An empty master list gets the built-in navigation frame.
				MimicMovieFile plain = LoadMovie(new Url(dir.Movie("P", "A")));
				// A movie with no MasterFrames element gets one master named Navigation holding
				// two Button shapes.
				Assert.Equal("Navigation", plain.MasterFrames.Single().Name);
				Assert.Equal(2, plain.MasterFrames[0].Root.SelectNodes("Shapes/Shapes/Shape[@Type='Button']").Count);

				XmlDocument doc = new XmlDocument();
				// The movie-wide BottomMasterFrame="1" gives every frame Back unless the frame
				// says otherwise; F adds Top as its top master.
				doc.LoadXml("<MimicMovie BottomMasterFrame=\"1\"><MasterFrames>" +
					"<Frame Name=\"Back\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\"><Shapes><Shapes><Shape Name=\"logo\"/></Shapes></Shapes></Frame>" +
					"<Frame Name=\"Top\" BorderColor=\"#00ff00\"><Shapes><Shapes><Shape Name=\"caption\"/></Shapes></Shapes></Frame></MasterFrames>" +
					"<Frames><Frame Name=\"F\" TopMasterFrame=\"Top\" BackgroundColor=\"#0000ff\" BorderColor=\"#000000\"><Shapes><Shapes><Shape Name=\"own\"/></Shapes></Shapes></Frame>" +
					"<Frame Name=\"G\" BottomMasterFrame=\"none\" BackgroundType=\"Solid\" BackgroundColor=\"#0000ff\"/></Frames></MimicMovie>");
				// Works on plain XML with no loaded movie object.
				MimicMovieFile.MergeMasterFrames(doc.DocumentElement);
				XmlNode f = doc.SelectSingleNode("//Frames/Frame[@Name='F']"), g = doc.SelectSingleNode("//Frames/Frame[@Name='G']");
				// Shapes are layered bottom master, then the frame's own, then top master. F's
				// BackgroundColor gives way to Back's red, while F's own BorderColor beats Top's
				// green and F keeps its Name.
				Assert.Equal(new[] { "logo", "own", "caption" }, f.SelectNodes("Shapes/Shapes/Shape").Cast<XmlNode>().Select(n => n.GetAttributeString("Name")));
				Assert.Equal("#ff0000", f.GetAttributeString("BackgroundColor"));
				Assert.Equal("#000000", f.GetAttributeString("BorderColor"));
				Assert.Equal("F", f.GetAttributeString("Name"));
				// G turns off the bottom master and has no top one, so it gains no shapes and
				// keeps its own blue background.
				Assert.Equal(0, g.SelectNodes("Shapes/Shapes/Shape").Count);
				Assert.Equal("#0000ff", g.GetAttributeString("BackgroundColor"));
			}
		}

		[Fact]
		public void FramePreviewLaysTheMastersOverTheFrameAndOnlyShrinks()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				using (Bitmap red = Filled(Color.Red))
					red.Save(dir.File("red.png"));
				using (Bitmap blue = Filled(Color.Blue))
					blue.Save(dir.File("blue.png"));
				// Written as M.mimov beside the PNGs with no .mimovf folder; the Bitmap attributes
				// are found relative to the movie file.
				MimicMovieFile movie = LoadMovie(new Url(dir.Write("M.mimov",
					"<MimicMovie Width=\"40\" Height=\"30\"><MasterFrames><Frame Name=\"Top\" Bitmap=\"blue.png\"/></MasterFrames>" +
					"<Frames><Frame Bitmap=\"red.png\"/><Frame Bitmap=\"red.png\" TopMasterFrame=\"Top\"/></Frames></MimicMovie>")));
				using (Bitmap small = movie.NormalFrames[0].CreatePreviewBitmap(new Rectangle(0, 0, 20, 20)))
				{
					// A 40x30 frame fitted into 20x20 keeps its 4:3 shape and becomes 20x15; its
					// centre is still the frame's red.
					Assert.Equal(new Size(20, 15), small.Size);
					Assert.Equal(Color.Red.ToArgb(), small.GetPixel(10, 7).ToArgb());
				}
				using (Bitmap large = movie.NormalFrames[1].CreatePreviewBitmap(new Rectangle(0, 0, 400, 300)))
				{
					// A 400x300 area does not enlarge the 40x30 frame. The centre is blue because
					// the Top master's bitmap is drawn over the red frame.
					Assert.Equal(new Size(40, 30), large.Size);
					Assert.Equal(Color.Blue.ToArgb(), large.GetPixel(20, 15).ToArgb());
				}
			}
		}

		[Fact]
		public void NewVersionAlignsWithTheOldOneThroughPseudoFrames()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string oldFile = dir.Movie("Old", "A", "B", "C");
				// OldVersion holds the absolute path of the old movie. OldIndex maps A and C to
				// old frames 0 and 2; X is marked New, and old frame B (index 1) is not mapped.
				string newFile = dir.Write("New.mimovf/New.mimov", "<MimicMovie OldVersion=\"" + oldFile + "\"><Frames>" +
					"<Frame Name=\"A\" OldIndex=\"0\"/><Frame Name=\"X\" DiffMark=\"New\"/><Frame Name=\"C\" OldIndex=\"2\"/></Frames></MimicMovie>");
				Assert.Equal(oldFile, MimicMovieFile.AquireOldVersion(new Url(newFile)).ToFileSystemPath());

				MimicMovieFile movie = LoadMovie(new Url(newFile));
				// Alignment is set up once; a second call returns false.
				Assert.True(movie.TryInitializeFrameAlignment());
				Assert.False(movie.TryInitializeFrameAlignment());
				MimicMovieFile old = movie.AquireOldVersion();
				// Unmapped old B is marked removed. Each list gains a pseudo frame opposite the
				// other's extra frame, so both hold four aligned entries: new A, pseudo, X, C
				// against old A, B, pseudo, C.
				Assert.True(old.NormalFrames[1].IsRemoved);
				Assert.Equal(new[] { false, true, false, false }, movie.NormalFrames.Select(f => f.IsPseudo));
				Assert.Equal(new[] { false, false, true, false }, old.NormalFrames.Select(f => f.IsPseudo));
				// For new C at list index 3, both its old index and its index counted without
				// pseudo frames are 2.
				Assert.Equal(2, movie.NormalFrames[3].OldFrameIndex);
				Assert.Equal(2, movie.NormalFrames[3].NonPseudoFrameIndex);

				// Pseudo frames never reach the file, and come back after the save.
				movie.Save();
				Assert.Equal(0, LoadMovie(new Url(newFile)).Root.SelectNodes("//Frame[@DiffMark='Pseudo']").Count);
				Assert.Equal(new[] { false, true, false, false }, movie.NormalFrames.Select(f => f.IsPseudo));

				// Pointing the movie at another old version drops the old comparison marks.
				string older = dir.Movie("Older", "A");
				// Setting the same old version keeps X's New mark; a different old version
				// rewrites OldVersion and clears every DiffMark. A file that does not exist throws
				// ArgumentException.
				MimicMovieFile.SetOldVersion(new Url(newFile), oldFile);
				Assert.Equal("New", LoadMovie(new Url(newFile)).NormalFrames[1].DiffMark);
				MimicMovieFile.SetOldVersion(new Url(newFile), older);
				MimicMovieFile reread = LoadMovie(new Url(newFile));
				Assert.Equal(older, reread.Root.GetAttributeString("OldVersion"));
				Assert.All(reread.NormalFrames, f => Assert.Null(f.DiffMark));
				Assert.Throws<ArgumentException>(() => MimicMovieFile.SetOldVersion(new Url(newFile), dir.File("none.mimov")));
			}
		}

		[Fact]
		public void VariablesAndConditionTagsResolveAcrossFrameMovieAndCollection()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// The project's condition expression and the movie's frame text still use the
				// "Project." prefix, and the linked project supplies a condition tag set named
				// Audience.
				dir.Write("Course.miprj", "<MimicProject LinkedProject=\"Linked/Linked.flprj\" ConditionTagExpression=\"include[Project.Advanced] exclude[not Project.Beginner]\">" +
					"<Variables><Variable Name=\"Product\">Mimic</Variable></Variables></MimicProject>");
				dir.Write("Linked/Linked.flprj", "<Project/>");
				dir.Write("Linked/Project/ConditionTagSets/Audience.flcts", "<ConditionTagSet><ConditionTag Name=\"Expert\" BackgroundColor=\"#00ff00\"/></ConditionTagSet>");
				dir.Write("M.mimovf/M.mimov", "<MimicMovie LinkedProject=\"../Linked/Linked.flprj\"><Variables><Variable Name=\"Audience\">Beginners</Variable></Variables><Frames>" +
					"<Frame Name=\"A\"/><Frame Name=\"B\" Conditions=\"Project.Advanced,Movie.Demo\"><Shapes><Shapes><Shape>[%=Project.Title%] and [%=Movie.Audience%]</Shape></Shapes></Shapes></Frame>" +
					"<Frame Name=\"C\"/></Frames></MimicMovie>");
				MimicProject project = LoadProject(dir.Url("Course.miprj"));
				MimicMovieFile movie = project.FindMovie("M");
				MimicFrameFile b = movie.NormalFrames[1];

				// Old files name the collection "Project"; loading renames it.
				Assert.Equal("include[Collection.Advanced] exclude[not Collection.Beginner]", project.Root.GetAttributeString("ConditionTagExpression"));
				// The renamed condition is moved after Movie.Demo in the frame's list.
				Assert.Equal("Movie.Demo,Collection.Advanced", b.Root.GetAttributeString("Conditions"));
				Assert.Equal("[%=Collection.Title%] and [%=Movie.Audience%]", b.Root.SelectSingleNode("Shapes/Shapes/Shape").InnerText);

				// System.FrameIndex is 1-based (B reads 2 of 3). Collection.Product comes from the
				// project's variables and Movie.Audience from the movie's.
				Assert.Equal("2 of 3, B before C: Mimic for Beginners", movie.GetFormatter(b).Format(
					"[%=System.FrameIndex%] of [%=System.FrameCount%], [%=System.FrameName%] before [%=System.NextFrameName%]: [%=Collection.Product%] for [%=Movie.Audience%]"));

				// Tags come from the collection expression and from the linked project's tag set
				// files, named as set.tag.
				Assert.Contains("Collection.Advanced", project.GetConditionTags());
				Assert.Contains("Audience.Expert", movie.GetConditionTags());
				// Expected colours: blue for the tag in the include part, red for the tag in the
				// exclude part, the tag set's own green for Audience.Expert, and white for a tag
				// nobody defines.
				Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), project.GetConditionTagBackgroundColor("Collection.Advanced").ToArgb());
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), movie.GetConditionTagBackgroundColor("Collection.Beginner").ToArgb());
				Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), project.GetConditionTagBackgroundColor("Audience.Expert").ToArgb());
				Assert.Equal(Color.White.ToArgb(), project.GetConditionTagBackgroundColor("Other.Expert").ToArgb());
				// Only conditions the frame has and that appear in the given list are shown, so
				// Movie.Other is left out.
				Assert.Equal("Conditions: Movie.Demo", b.GetConditionsUIString(new StringList(new[] { "Movie.Demo", "Movie.Other" })));
			}
		}

		[Fact]
		public void LanguageSkinsFallBackFromRegionToLanguage()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// Two skin files are offered, one for language "de" and one for region "fr-CA".
				UrlList list = new UrlList(new[] { dir.Write("de.milng", "<MimicSkin/>"), dir.Write("fr-CA.milng", "<MimicSkin/>") });
				// A region with no file of its own ("de-CH") falls back to its language file. No
				// fallback runs the other way, so "fr" does not pick "fr-CA", and an unknown
				// culture gives null.
				Assert.Equal(dir.File("de.milng"), MimicProject.FindLanguageSkinFile(list, "de-CH").ToFileSystemPath());
				Assert.Equal(dir.File("fr-CA.milng"), MimicProject.FindLanguageSkinFile(list, "fr-CA").ToFileSystemPath());
				Assert.Null(MimicProject.FindLanguageSkinFile(list, "fr"));
				Assert.Null(MimicProject.FindLanguageSkinFile(list, "it-IT"));

				IUrl custom = MimicProject.GetCustomLanguageSkinUrl("de");
				Assert.Equal("de.milng", custom.Name);
				Assert.True(MimicProject.IsCustomLanguageSkin(custom));
				Assert.False(MimicProject.IsCustomLanguageSkin(new Url("resources:LanguageSkins/de.milng")));
				UrlList all = MimicProject.GetAllLangaugeSkins();
				Assert.NotEmpty(all);
				// Names are compared lowercased, so no skin is listed twice under different
				// casing.
				Assert.Equal(all.Count, all.Select(u => u.Name.ToLowerInvariant()).Distinct().Count());
			}
		}

		[Fact]
		public void OutputAndUploadLogsRoundTripBesideTheOutput()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				dir.Write("Course.miprj", "<MimicProject OutputType=\"pdf\"/>");
				MimicProject project = LoadProject(dir.Url("Course.miprj"));
				// Before any log is saved, both lookups return null.
				Assert.Null(project.GetCurrentOutputFile());
				Assert.Null(project.GetCurrentUploadLog());

				MimicTargetOutputFile output = project.GetEmptyOutputLog();
				output.Files = new UrlList(new[] { dir.File("Output/pdf/Course.pdf") });
				output.GeneratedTarget = dir.Url("Output/pdf/Course.pdf");
				output.InsertMOTW = true;
				output.VariableSet = project.VariablesFile.Root;
				output.Save();
				// The output log is saved under Output/Temporary, named by output type
				// (pdf.miout), with its Href stored relative to the project file.
				Assert.True(System.IO.File.Exists(dir.File("Output/Temporary/pdf.miout")));
				Assert.Contains("Href=\"Output/pdf/Course.pdf\"", System.IO.File.ReadAllText(dir.File("Output/Temporary/pdf.miout")));

				MimicTargetOutputFile read = project.GetCurrentOutputFile();
				// Reading it back turns the relative paths into absolute ones again.
				Assert.Equal(dir.File("Output/pdf/Course.pdf"), read.Files.Single().ToFileSystemPath());
				Assert.Equal(dir.File("Output/pdf/Course.pdf"), read.GeneratedTarget.ToFileSystemPath());
				Assert.True(read.InsertMOTW);
				Assert.True(read.HasSameVariables(project.VariablesFile));

				MimicUploadLogFile upload = project.GetEmptyUploadLog();
				// Records removed and uploaded files per destination name.
				upload.SetFiles("Server", new UrlList(new[] { dir.File("Output/old.pdf") }), new UrlList(new[] { dir.File("Output/pdf/Course.pdf") }));
				upload.Save();
				MimicUploadLogFile log = project.GetCurrentUploadLog();
				Assert.Equal(new[] { "Server" }, log.GetDestinations());
				Assert.Equal(dir.File("Output/pdf/Course.pdf"), log.GetUploaded("Server").Single().ToFileSystemPath());
				Assert.Equal(dir.File("Output/old.pdf"), log.GetRemoved("Server").Single().ToFileSystemPath());
				// Asking for a destination that was never recorded throws KeyNotFoundException
				// rather than returning an empty list.
				Assert.Throws<KeyNotFoundException>(() => log.GetUploaded("Elsewhere"));
			}
		}

		[Fact]
		public void TargetTakesItsSettingsFromAPropertyBag()
		{
			using (MimicTargetFile target = new MimicTargetFile())
			{
				PropertyBag bag = new PropertyBag();
				// "attribute" entries become attributes of the target's root, and "prop" entries
				// carry XML for child settings.
				bag["attribute", "Title"] = "Web";
				bag["attribute", "OutputType"] = "html5";
				bag["prop", "Skin"] = "<Skin ToolbarAtTop=\"false\"><Stylesheet/></Skin>";
				bag["prop", "VariableSet"] = "<Variables><Variable Name=\"Product\">Mimic</Variable></Variables>";
				bag["prop", "TargetSet"] = "<TargetSet><Target Title=\"Nested\"/></TargetSet>";
				bag["sections", "Section"] = "ignored";
				target.ReadBag(bag);

				Assert.Equal("Web", target.Root.GetAttributeString("Title"));
				Assert.Equal("html5", target.LookupAttributeString("OutputType", null));
				// The TargetSet property does not end up as a child of the target.
				Assert.Null(target.Root.LookupChild("TargetSet"));
				Assert.Equal("Mimic", target.Variables.Lookup("Product"));
				Assert.Equal("false", target.Root.LookupChild("Skin").GetAttributeString("ToolbarAtTop"));
				// Reading the Skin property back gives its XML string.
				Assert.StartsWith("<Skin ToolbarAtTop=\"false\"", (string)target.TryGetProperty(new PropertyPath("prop", "Skin"), null));

				// The settings come back out of a new target made from the saved XML.
				using (MimicTargetFile copy = new MimicTargetFile(target.Root.OuterXml))
					Assert.Equal("Mimic", copy.Variables.Lookup("Product"));
			}
		}

		/// <summary>
		/// Swaps the shared recent-library list for the given one and returns the previous list so
		/// the caller can put it back.
		/// </summary>
		static StringList SetRecentLibraries(StringList list)
		{
			using (Registry recent = new Registry(Registry.Shared, "LibraryViewer/RecentFiles"))
			{
				StringList old = recent.GetStringList();
				recent.SetList(list);
				return old;
			}
		}

		[Fact]
		public void FrameLibraryIsTheLastRecentOneThatExists()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string library = dir.Write("Mine.miflib", "<MimicMovie><Frames/></MimicMovie>");
				// The real recent list is saved here and restored in finally, so a failing
				// assertion does not leave test paths behind.
				StringList saved = SetRecentLibraries(new StringList(new[] { dir.File("gone.miflib"), library }));
				try
				{
					// Only the last entry counts: it exists here, so it is returned.
					Assert.Equal(library, MimicFramesLibraryInterchange.GetLastLibrary().ToFileSystemPath());
					// With a missing file last, the result falls back to the user library even
					// though an earlier entry exists.
					SetRecentLibraries(new StringList(new[] { library, dir.File("gone.miflib") }));
					Assert.Equal(MimicFramesLibraryInterchange.GetUserLibrary(), MimicFramesLibraryInterchange.GetLastLibrary());
					Assert.Equal("MyFrames.miflib", MimicFramesLibraryInterchange.GetUserLibrary().Name);
				}
				finally
				{
					// Puts the user's own recent list back.
					SetRecentLibraries(saved);
				}
			}
		}

		[Fact]
		public void PageSettingsComeFromThePrintAttributes()
		{
			// PageSettings reads its values only where a printer is installed (Mono and .NET
			// alike): build-and-test.sh sets up CUPS's PDF printer.
			using (MimicFolder dir = new MimicFolder())
			{
				// Landscape, left and top margins and a custom paper size are given.
				// PrintPaperKind names no known paper kind, and no right margin is set.
				MimicMovieFile movie = LoadMovie(new Url(dir.Write("M.mimovf/M.mimov",
					"<MimicMovie PrintLandscape=\"true\" PrintMarginLeft=\"50\" PrintMarginTop=\"20\" PrintPaperKind=\"NoSuchPaper\" PrintPaperWidth=\"900\" PrintPaperHeight=\"1200\"/>")));
				PageSettings settings = new PageSettings();
				// Kept to show that a margin missing from the movie is left at its default.
				int right = settings.Margins.Right;
				PageSettingsWrapper.LoadPageSettings(settings, movie);
				Assert.True(settings.Landscape);
				Assert.Equal(50, settings.Margins.Left);
				Assert.Equal(20, settings.Margins.Top);
				Assert.Equal(right, settings.Margins.Right);
				// An unknown paper kind name gives a Custom size built from PrintPaperWidth and
				// PrintPaperHeight.
				Assert.Equal(PaperKind.Custom, settings.PaperSize.Kind);
				Assert.Equal(900, settings.PaperSize.Width);
				Assert.Equal(1200, settings.PaperSize.Height);

				// A wrapper saves back only what changed since it loaded.
				PropertyBag bag = new PropertyBag();
				bag["attribute", "PrintMarginLeft"] = 70;
				PageSettingsWrapper wrapper = new PageSettingsWrapper();
				wrapper.LoadPageSettings(bag);
				PropertyBag saved = new PropertyBag();
				wrapper.SavePageSettings(saved);
				// The wrapper loaded PrintMarginLeft from the bag and nothing changed after that,
				// so saving adds no entries.
				Assert.Equal(0, saved.Count);
			}
		}
	}
}
