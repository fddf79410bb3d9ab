/*
 * Runs the movie editor's undoable operations on small movies written as XML into a temporary
 * folder that belongs to one test. Movie and NewVersion write the files, and Load reads them into
 * a MimicMovieFile on the shared temporary project. Editor opens each movie in a MimicMovieEditor,
 * which Dispose releases before it deletes the folder. Changes go through Run or the editor's own
 * operation methods, and are checked both in the frame lists (Names) and in the XML (XmlNames),
 * before and after Undo and Redo. Modal dialogs are reached with a polling Windows Forms timer
 * that reads and closes them while the call that opened them waits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicGettingStartedKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The movie editor's changes and frame operations on test-made movies. The editor runs
	// without its pane view (whose commands Mono can't load), as the operations need none.
	public class MovieEditorTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder; the GUID
		/// keeps concurrent runs apart.
		/// </summary>
		readonly string mDir = Path.Combine(Path.GetTempPath(), "me-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every editor made through Editor, kept so that Dispose can release each one before the
		/// folder is deleted.
		/// </summary>
		readonly List<MimicMovieEditor> mEditors = new List<MimicMovieEditor>();

		public MovieEditorTests()
		{
			Directory.CreateDirectory(mDir);
		}

		public void Dispose()
		{
			foreach (MimicMovieEditor e in mEditors)
				e.Dispose();
			// An IOException from the delete is swallowed, so a file still held open fails no test
			// after its assertions have passed.
			try { Directory.Delete(mDir, true); } catch (IOException) { }
		}

		/// <summary>
		/// Creates any missing parent folders, overwrites the file and returns its full path.
		/// </summary>
		string Write(string relative, string xml)
		{
			string file = Path.Combine(mDir, relative);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, xml);
			return file;
		}

		// A movie name.mimovf/name.mimov with frames of the given names (and attributes, after a space).
		MimicMovieFile Movie(string name, params string[] frames)
		{
			// The first word of each entry is the frame's name and the rest is pasted in as
			// attributes; for example "B TimeSpan=\"3000\"" becomes <Frame Name="B"
			// TimeSpan="3000"/>. Attribute values therefore cannot contain spaces.
			string xml = "<MimicMovie Width=\"40\" Height=\"30\"><Frames>" + string.Concat(frames.Select(f => "<Frame Name=\"" + f.Split(' ')[0] + "\" " + string.Join(" ", f.Split(' ').Skip(1)) + "/>")) + "</Frames></MimicMovie>";
			return Load(Write(name + ".mimovf/" + name + ".mimov", xml));
		}

		static MimicMovieFile Load(string file)
		{
			MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			movie.Load(new Url(file));
			return movie;
		}

		MimicMovieEditor Editor(MimicMovieFile movie)
		{
			// The editor is recorded before Open, so Dispose also releases it if Open throws.
			MimicMovieEditor editor = new MimicMovieEditor(movie.Project);
			mEditors.Add(editor);
			editor.Open(movie);
			return editor;
		}

		static string[] Names(IEnumerable<MimicFrameFile> frames)
		{
			// A frame with no Name attribute (a blank, duplicated or same-bitmap frame) yields
			// null, which the expected arrays write as null.
			return frames.Select(f => f.Root.GetAttributeString("Name")).ToArray();
		}

		// The list and the XML keep the same order.
		static string[] XmlNames(MimicMovieFile movie, string list)
		{
			// Reads the names straight from the movie's XML list element, so each check can
			// compare it with the in-memory list.
			return movie.Root.AquireChild(list).ChildNodes.Cast<XmlNode>().Select(n => n.GetAttributeString("Name")).ToArray();
		}

		static void Run(MimicMovieEditor editor, Change change)
		{
			// Wraps a single change in its own operation, so it lands on the undo history like the
			// editor's commands and can be taken back with Undo.
			Operation op = editor.StartOperation("Test");
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void NewFramesGoAfterTheCurrentOneAndUndoTakesThemOut()
		{
			MimicMovieFile movie = Movie("M", "A", "B TimeSpan=\"3000\"", "C");
			MimicMovieEditor editor = Editor(movie);

			// The current frame starts at 0 (A), so the blank frame goes in at index 1 and becomes
			// the current frame.
			editor.RunInsertBlankFrameOperation("Insert Blank");
			Assert.Equal(new[] { "A", null, "B", "C" }, Names(movie.NormalFrames));
			Assert.Equal(1, movie.CurrentFrame);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Names(movie.NormalFrames));
			// After the undo, the XML order must match the list order as well.
			Assert.Equal(new[] { "A", "B", "C" }, XmlNames(movie, "Frames"));

			// A duplicate keeps the frame's settings but not its name (a link target).
			editor.GotoFrame(1);
			// B is current at index 1, so its copy goes in at index 2; its TimeSpan="3000" shows
			// up as TimeLength 3000.
			editor.RunDuplicateFrameOperation("Duplicate");
			MimicFrameFile copy = movie.NormalFrames[2];
			Assert.Null(copy.Root.GetAttributeString("Name"));
			Assert.Equal(3000, copy.TimeLength);
			Assert.Same(copy, movie.CurrentFrameElement);

			// The copy at index 2 is now current, so the same-bitmap frame lands at index 3, ahead
			// of C.
			editor.RunInsertSameBitmapFrameOperation("Same Bitmap");
			Assert.True(movie.NormalFrames[3].UsePreviousBitmap);
			Assert.Equal(new[] { "A", "B", null, null, "C" }, XmlNames(movie, "Frames"));
			// The two undos take back the same-bitmap frame and then the duplicate; the redo
			// brings back only the duplicate, giving A, B, null, C.
			editor.OperationManager.Undo();
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Names(movie.NormalFrames));
			editor.OperationManager.Redo();
			Assert.Equal(new[] { "A", "B", null, "C" }, Names(movie.NormalFrames));
		}

		// File > New > Blank Movie makes a movie with a blank frame for the editor to show (the
		// editor edits the frame's and the movie's properties through the frame it shows).
		[Fact]
		public void ANewBlankMovieOpensOnAFrame()
		{
			using (NewMovieDialog dialog = new NewMovieDialog())
			{
				// The dialog's only text box takes the test folder's name, and validation and
				// acceptance are called by reflection, as the OK button would call them.
				dialog.Controls.OfType<TextBox>().Single().Text = Path.GetFileName(mDir);
				typeof(NewMovieDialog).GetMethod("OnValidateInput", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { new System.ComponentModel.CancelEventArgs() });
				typeof(NewMovieDialog).GetMethod("OnAcceptInput", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { EventArgs.Empty });
				// The private field holds the file the dialog made; its folder is deleted once the
				// movie has been loaded, and the frame check runs on the loaded copy.
				IUrl file = (IUrl)typeof(NewMovieDialog).GetField("mNewFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
				MimicMovieFile movie = Load(file.ToFileSystemPath());
				Directory.Delete(Path.GetDirectoryName(file.ToFileSystemPath()), true);
				Assert.NotNull(movie.CurrentFrameElement);
			}
		}

		[Fact]
		public void AMovieClosedUnsavedIsReadAgainAndASavedOneKeepsItsFrames()
		{
			MimicMovieFile movie = Movie("M", "A", "B");
			MimicMovieEditor editor = Editor(movie);
			editor.RunInsertBlankFrameOperation("Insert Blank");
			// Closing without a prompt drops the unsaved insert: the editor lets go of the movie,
			// and the movie's frames are back to A and B.
			editor.PerformCloseWithoutPrompt();
			Assert.Null(movie.Editor);
			Assert.Equal(new[] { "A", "B" }, Names(movie.NormalFrames));

			editor = Editor(movie);
			editor.GotoFrame(1);
			editor.RunDuplicateFrameOperation("Duplicate");
			// The duplicate of B lands at index 2; reading the saved file again shows it as a
			// third, unnamed frame.
			Assert.True(editor.SaveTo(movie.SourceUrl));
			Assert.Equal(new[] { "A", "B", null }, Names(Load(movie.SourceUrl.ToFileSystemPath()).NormalFrames));
		}

		[Fact]
		public void RemovedAndMovedFramesComeBackInPlace()
		{
			MimicMovieFile movie = Movie("M", "A", "B", "C", "D");
			MimicMovieEditor editor = Editor(movie);

			// Removing B and C leaves A and D; the undo puts both back between them, in the list
			// and in the XML.
			editor.RunRemoveFramesOperation(new[] { movie.NormalFrames[1], movie.NormalFrames[2] });
			Assert.Equal(new[] { "A", "D" }, Names(movie.NormalFrames));
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C", "D" }, Names(movie.NormalFrames));
			Assert.Equal(new[] { "A", "B", "C", "D" }, XmlNames(movie, "Frames"));

			// The last frames of a list come back at its end.
			editor.RunRemoveFramesOperation(new[] { movie.NormalFrames[3] });
			// With D removed from the end, the frame before it (C) becomes current.
			Assert.Equal("C", movie.CurrentFrameElement.Name);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C", "D" }, Names(movie.NormalFrames));

			// The index is where the frame ends up in its list.
			editor.RunMoveFrameOperation(movie.NormalFrames[0], 3, false);
			Assert.Equal(new[] { "B", "C", "D", "A" }, Names(movie.NormalFrames));
			Assert.Equal(new[] { "B", "C", "D", "A" }, XmlNames(movie, "Frames"));
			Assert.Equal("A", movie.CurrentFrameElement.Name);
			// D, now at index 2, moves to index 0, giving D, B, C, A; two undos take back both
			// moves in turn.
			editor.RunMoveFrameOperation(movie.NormalFrames[2], 0, false);
			Assert.Equal(new[] { "D", "B", "C", "A" }, Names(movie.NormalFrames));
			editor.OperationManager.Undo();
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C", "D" }, Names(movie.NormalFrames));
			Assert.Equal(new[] { "A", "B", "C", "D" }, XmlNames(movie, "Frames"));
		}

		[Fact]
		public void CopiedFramesPasteWithTheirPicturesFromAnywhere()
		{
			MimicMovieFile movie = Movie("M", "A Bitmap=\"a.png\"", "B");
			MimicMovieFile other = Movie("O", "X");
			using (Bitmap bm = new Bitmap(40, 30))
				bm.Save(Path.Combine(mDir, "M.mimovf", "a.png"));
			MimicMovieEditor editor = Editor(movie);
			MimicMovieEditor otherEditor = Editor(other);

			// The copied XML must carry the picture's full path, so a movie in another folder can
			// paste it and still find the picture.
			editor.CopyFrames(movie.NormalFrames, Pasteboard.Shared);
			string xml = (string)Pasteboard.Shared.GetData("MimicFrame");
			Assert.Contains(Path.Combine(mDir, "M.mimovf", "a.png"), xml);

			// The pasted frames follow the other movie's current frame (X, at index 0), and A's
			// picture still points into M's folder.
			otherEditor.RunPasteFramesOperation("Paste");
			Assert.Equal(new[] { "X", "A", "B" }, Names(other.NormalFrames));
			Assert.Equal(Path.Combine(mDir, "M.mimovf", "a.png"), other.NormalFrames[1].BitmapUrl.ToFileSystemPath());
			otherEditor.OperationManager.Undo();
			Assert.Equal(new[] { "X" }, Names(other.NormalFrames));

			// A frame's background (picture, border, colour) is copied on its own.
			movie.NormalFrames[0].Root.SetAttribute("BackgroundColor", "#ff0000");
			editor.GotoFrame(0);
			editor.CopyFrameBackground();
			XmlNode background = editor.ParseFrames((string)Pasteboard.Shared.GetData("MimicFrameBackground"))[0];
			Assert.Equal("#ff0000", background.GetAttributeString("BackgroundColor"));
			Assert.Equal(Path.Combine(mDir, "M.mimovf", "a.png"), new Url(background.GetAttributeString("Bitmap")).ToFileSystemPath());
			Assert.Null(background.GetAttributeString("Name"));
		}

		[Fact]
		public void AFrameAddedAsMasterJoinsTheMasterFrames()
		{
			MimicMovieFile movie = Movie("M", "A", "B");
			MimicMovieEditor editor = Editor(movie);
			// Counted at the start, since the checks below are relative to the movie's starting
			// number of master frames.
			int masters = movie.MasterFrames.Count;

			// A master frame is appended to the master list, which becomes the current list with
			// the new frame current; the normal frames stay as they were.
			editor.RunAddFrameOperation("<Frame Name=\"Logo\"/>", MimicFrameFileType.Master);
			Assert.Equal(masters + 1, movie.MasterFrames.Count);
			Assert.Equal("Logo", movie.MasterFrames.Last().Name);
			Assert.Equal(MimicFrameFileType.Master, movie.CurrentFrameListType);
			Assert.Equal("Logo", movie.CurrentFrameElement.Name);
			Assert.Equal(new[] { "A", "B" }, Names(movie.NormalFrames));

			// The last master frame, removed and put back, is a master frame again.
			editor.RunRemoveFramesOperation(new[] { movie.MasterFrames.Last() });
			Assert.Equal(masters, movie.MasterFrames.Count);
			// The undos walk back past the remove and the add, leaving the master count as it
			// started.
			editor.OperationManager.Undo();
			Assert.Equal("Logo", movie.MasterFrames.Last().Name);
			Assert.Equal(new[] { "A", "B" }, Names(movie.NormalFrames));
			editor.OperationManager.Undo();
			editor.OperationManager.Undo();
			Assert.Equal(masters, movie.MasterFrames.Count);

			// The XML may hold several frames: they go in order after the current normal frame A,
			// and the last of them, Y, becomes current.
			editor.RunAddFrameOperation("<Frame Name=\"X\"/><Frame Name=\"Y\"/>", MimicFrameFileType.Normal);
			Assert.Equal(MimicFrameFileType.Normal, movie.CurrentFrameListType);
			Assert.Equal(new[] { "A", "X", "Y", "B" }, Names(movie.NormalFrames));
			Assert.Equal("Y", movie.CurrentFrameElement.Name);
		}

		[Fact]
		public void FramesFromAnotherMovieBringTheirSounds()
		{
			MimicMovieFile movie = Movie("M", "A");
			MimicMovieFile other = Movie("O", "X SoundEffect=\"movie:Click.wav\"");
			// The other movie's frame uses two sounds from its own library: Click through the
			// frame's SoundEffect attribute, and Ding through a Sound child added next.
			other.SoundManager.AddSound(new byte[] { 1, 2 }, new Url("movie:Click.wav"));
			XmlNode clip = other.NormalFrames[0].AquireSounds().AddChild("Sound");
			clip.SetAttribute("SoundEffect", "movie:Ding.wav");
			other.SoundManager.AddSound(new byte[] { 3 }, new Url("movie:Ding.wav"));
			MimicMovieEditor editor = Editor(movie);

			// The inserted frame must come to belong to this movie and bring both sounds with
			// their data, while the other movie keeps its frame; the undo takes out the frame and
			// both sounds.
			Run(editor, new InsertFrameMimicMovieEditorChange(new List<MimicFrameFile>(other.NormalFrames), movie.NormalFrames[0], InsertWhere.After));
			Assert.Equal(new[] { "A", "X" }, Names(movie.NormalFrames));
			Assert.Same(movie, movie.NormalFrames[1].Movie);
			Assert.Equal(new byte[] { 1, 2 }, movie.SoundManager.FindSound("Click.wav").SoundData);
			Assert.NotNull(movie.SoundManager.FindSound("Ding.wav"));
			Assert.Single(other.NormalFrames);

			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A" }, Names(movie.NormalFrames));
			Assert.Null(movie.SoundManager.FindSound("Click.wav"));
			Assert.Null(movie.SoundManager.FindSound("Ding.wav"));
		}

		[Fact]
		public void SoundObjectsComeAndGoWithUndo()
		{
			MimicMovieFile movie = Movie("M", "A");
			MimicFrameFile frame = movie.NormalFrames[0];
			MimicMovieEditor editor = Editor(movie);
			// The element is made in the movie's own document, with a system sound so that no
			// movie library entry is involved.
			XmlNode sound = movie.Document.CreateElement("Sound");
			sound.SetAttribute("SoundEffect", "system:System Beep.snd");

			Run(editor, new InsertSoundObjectEditorChange(frame, sound));
			Assert.Single(frame.SoundCollection);
			Run(editor, new RemoveSoundObjectEditorChange(frame, sound));
			Assert.Empty(frame.SoundCollection);
			editor.OperationManager.Undo();
			Assert.Single(frame.SoundCollection);
			editor.OperationManager.Undo();
			Assert.Empty(frame.SoundCollection);
			// After both undos, the frame's Sounds element in the XML must be empty, not just its
			// sound collection.
			Assert.Equal(0, frame.AquireSounds().ChildNodes.Count);
		}

		[Fact]
		public void MovieSoundChangesFollowTheirUsers()
		{
			// The frame uses movie:Click.wav twice (as its attribute and as a Sound child); a
			// system sound with the same file name is added as a third user, which the sound
			// changes below must leave alone.
			MimicMovieFile movie = Movie("M", "A SoundEffect=\"movie:Click.wav\"");
			MimicFrameFile frame = movie.NormalFrames[0];
			XmlNode clip = frame.AquireSounds().AddChild("Sound");
			clip.SetAttribute("SoundEffect", "movie:Click.wav");
			XmlNode other = frame.AquireSounds().AddChild("Sound");
			other.SetAttribute("SoundEffect", "system:Click.wav");
			MimicMovieEditor editor = Editor(movie);

			// Importing from a plain Click.wav stores the sound in the movie's library under that
			// name.
			Run(editor, new ImportSoundFileEditorChange(new byte[] { 1 }, new Url("Click.wav")));
			Assert.Equal(new byte[] { 1 }, movie.SoundManager.FindSound("Click.wav").SoundData);

			// The edit replaces the sound's data, and the undo restores the single byte.
			Run(editor, new EditSoundEditorChange(new byte[] { 2, 2 }, new Url("movie:Click.wav")));
			Assert.Equal(new byte[] { 2, 2 }, movie.SoundManager.FindSound("Click.wav").SoundData);
			editor.OperationManager.Undo();
			Assert.Equal(new byte[] { 1 }, movie.SoundManager.FindSound("Click.wav").SoundData);

			// The rename moves the library entry and rewrites both movie: references; the undo
			// restores the old name in the library and in the clip.
			Run(editor, new RenameSoundEditorChange("Click.wav", "Tick.wav"));
			Assert.Null(movie.SoundManager.FindSound("Click.wav"));
			Assert.Equal(new byte[] { 1 }, movie.SoundManager.FindSound("Tick.wav").SoundData);
			Assert.Equal("movie:Tick.wav", frame.Root.GetAttributeString("SoundEffect"));
			Assert.Equal("movie:Tick.wav", clip.GetAttributeString("SoundEffect"));
			editor.OperationManager.Undo();
			Assert.NotNull(movie.SoundManager.FindSound("Click.wav"));
			Assert.Equal("movie:Click.wav", clip.GetAttributeString("SoundEffect"));

			UrlList gone = new UrlList();
			gone.Add(new Url("movie:Click.wav"));
			// Removing the sound clears the frame's attribute, while the system sound of the same
			// file name keeps its reference.
			Run(editor, new RemoveSoundEditorChange(gone));
			Assert.Null(movie.SoundManager.FindSound("Click.wav"));
			Assert.Null(frame.Root.GetAttributeString("SoundEffect"));
			Assert.Equal("system:Click.wav", other.GetAttributeString("SoundEffect"));
			// Read again, the frame keeps both placed sounds; the removed one is missing.
			Assert.True(editor.SaveTo(movie.SourceUrl));
			MimicSoundObject[] placed = Load(movie.SourceUrl.ToFileSystemPath()).NormalFrames[0].SoundCollection.ToArray();
			// The first placed sound is the removed movie sound, whose file no longer exists; the
			// second resolves to the program's resources.
			Assert.False(placed[0].FilePath.DoesFileExist());
			Assert.Equal(new Url("resources:Sounds/MoviePlayer/Click.wav").ToFileSystemPath(), placed[1].FilePath.ToFileSystemPath());
			// The undo brings back both the library entry with its data and the frame's attribute.
			editor.OperationManager.Undo();
			Assert.Equal(new byte[] { 1 }, movie.SoundManager.FindSound("Click.wav").SoundData);
			Assert.Equal("movie:Click.wav", frame.Root.GetAttributeString("SoundEffect"));

			// The last undo takes back the import, the only operation still on the history, since
			// the edit and the rename were undone before.
			editor.OperationManager.Undo();
			Assert.Null(movie.SoundManager.FindSound("Click.wav"));
		}

		// A built-in sound stays the item's sound when the movie's sound library is closed.
		[Fact]
		public void ABuiltInSoundOutlastsTheSoundLibrary()
		{
			MimicMovieFile movie = Movie("M", "A");
			// The library holds a Click.wav of its own, with the same file name as the built-in
			// sound picked below.
			movie.SoundManager.AddSound(new byte[] { 1 }, new Url("movie:Click.wav"));
			using (SoundEffectsDialogPage page = new SoundEffectsDialogPage { Caller = Editor(movie) })
			using (Timer timer = new Timer { Interval = 50 })
			{
				// The private field holds the page's sound control, and it is set to the built-in
				// sound before the library is opened.
				Control sounds = (Control)typeof(SoundEffectsDialogPage).GetField("sync_nattribute_SoundEffect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
				page.SetControl(sounds, "system:Click.wav");
				timer.Tick += delegate
				{
					// Once the library dialog is modal, the timer stops and closes it, which
					// returns the reflected click call below.
					ManageSoundsDialog library = System.Windows.Forms.Application.OpenForms.OfType<ManageSoundsDialog>().FirstOrDefault(f => f.Modal);
					if (library == null)
						return;
					timer.Stop();
					library.Close();
				};
				timer.Start();
				typeof(SoundEffectsDialogPage).GetMethod("OnControlClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { typeof(SoundEffectsDialogPage).GetField("mLibrary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page) });
				// After the library closes, the control must still name the built-in sound, not
				// the movie's sound of the same file name.
				Assert.Equal("system:Click.wav", page.GetControlString(sounds));
			}
		}

		// A movie New.mimov whose old version Old.mimov has frames A and B.
		MimicMovieFile NewVersion(string newRoot, string newFrames)
		{
			// The old version has a comment, a variable v, frame A with a title and one rectangle,
			// and frame B; the new movie's OldVersion attribute holds the old file's full path.
			string oldFile = Write("Old.mimovf/Old.mimov", "<MimicMovie Comment=\"old\" Width=\"40\" Height=\"30\"><Variables><Variable Name=\"v\" Value=\"old\"/></Variables>" +
				"<Frames><Frame Name=\"A\" Title=\"old A\"><Shapes><Shapes><Shape Type=\"Rectangle\" X=\"1\"/></Shapes></Shapes></Frame><Frame Name=\"B\"/></Frames></MimicMovie>");
			return Load(Write("New.mimovf/New.mimov", "<MimicMovie OldVersion=\"" + oldFile + "\" " + newRoot + ">" + newFrames + "</MimicMovie>"));
		}

		[Fact]
		public void SyncWithTheOldMovieAndBack()
		{
			// OldIndex="0" pairs new A with old A, while N, marked New, has no old frame.
			MimicMovieFile movie = NewVersion("Comment=\"new\" X=\"5\" Y=\"6\" Width=\"40\" Height=\"30\"",
				"<Variables><Variable Name=\"v\" Value=\"new\"/></Variables><Frames><Frame Name=\"A\" OldIndex=\"0\" Title=\"new A\"/><Frame Name=\"N\" DiffMark=\"New\"/></Frames>");
			MimicMovieEditor editor = Editor(movie);
			Assert.True(movie.TryInitializeFrameAlignment());
			MimicFrameFile a = movie.NormalFrames[0];

			// A is current (index 0), so syncing the frame copies old A's title and rectangle; the
			// undo restores the new title and the empty shape list.
			editor.RunSyncWithOldFrameOperation("Sync Frame");
			Assert.Equal("old A", a.Root.GetAttributeString("Title"));
			Assert.Equal(1, a.AquireInnerShapes().ChildNodes.Count);
			editor.OperationManager.Undo();
			Assert.Equal("new A", a.Root.GetAttributeString("Title"));
			Assert.Equal(0, a.AquireInnerShapes().ChildNodes.Count);

			string oldVersion = movie.Root.GetAttributeString("OldVersion");
			// Syncing the whole movie copies the old comment, the variables and the frame's title,
			// while X keeps its value of 5.
			editor.RunSyncWithOldMovieOperation("Sync Movie");
			Assert.Equal("old", movie.Root.GetAttributeString("Comment"));
			Assert.Contains("old", movie.Root.AquireChild("Variables").OuterXml);
			Assert.Equal("old A", a.Root.GetAttributeString("Title"));
			Assert.Equal("5", movie.Root.GetAttributeString("X"));
			editor.OperationManager.Undo();
			Assert.Equal("new", movie.Root.GetAttributeString("Comment"));
			Assert.Contains("\"new\"", movie.Root.AquireChild("Variables").OuterXml);
			Assert.Equal("new A", a.Root.GetAttributeString("Title"));
			// The movie's own attributes (old version, place) survive the undo.
			Assert.Equal(oldVersion, movie.Root.GetAttributeString("OldVersion"));
			Assert.Equal("5", movie.Root.GetAttributeString("X"));
			Assert.Equal("6", movie.Root.GetAttributeString("Y"));
		}

		// A frame past the old version's frames has nothing to sync with; undo leaves it as it was.
		[Fact]
		public void AFrameWithNoOldCounterpartKeepsItsAttributesOnUndo()
		{
			MimicMovieFile movie = NewVersion("Width=\"40\" Height=\"30\"", "<Frames><Frame Name=\"A\" OldIndex=\"0\"/><Frame Name=\"B\"/><Frame Name=\"C\" Title=\"new C\"/></Frames>");
			MimicMovieEditor editor = Editor(movie);
			// C, at index 2, is past the old version's two frames, and neither B nor C names an
			// old index.
			editor.GotoFrame(2);
			editor.RunSyncWithOldFrameOperation("Sync Frame");
			editor.OperationManager.Undo();
			Assert.Equal("new C", movie.NormalFrames[2].Root.GetAttributeString("Title"));
		}

		[Fact]
		public void OldFramesAreMarkedRemovedAndNewFramesNew()
		{
			MimicMovieFile movie = NewVersion("Width=\"40\" Height=\"30\"", "<Frames><Frame Name=\"A\" OldIndex=\"0\"/><Frame Name=\"B\" OldIndex=\"1\"/></Frames>");
			MimicMovieEditor editor = Editor(movie);
			// The old version's second frame; it is marked in the old movie, not in the new one.
			MimicFrameFile oldB = movie.AquireOldVersion().NormalFrames[1];

			editor.RunMarkAsRemovedOperation(oldB, "Mark as Removed");
			Assert.True(oldB.IsRemoved);
			editor.OperationManager.Undo();
			// The undo clears the mark altogether rather than setting another.
			Assert.Null(oldB.DiffMark);

			editor.GotoFrame(1);
			// B, at index 1, is marked as new; the undo takes the mark away.
			editor.RunMarkAsNewOperation("Mark as New");
			Assert.True(movie.NormalFrames[1].IsNew);
			editor.OperationManager.Undo();
			Assert.False(movie.NormalFrames[1].IsNew);

			// An old frame is copied into the new movie after its current frame.
			editor.GotoFrame(0);
			// A copy of old A is inserted after the current frame A and comes to belong to the new
			// movie; the undo takes it out again.
			editor.RunInsertFromOldMovieOperation(movie.AquireOldVersion().NormalFrames[0], "Insert from Old");
			Assert.Equal(new[] { "A", "A", "B" }, Names(movie.NormalFrames));
			Assert.Same(movie, movie.NormalFrames[1].Movie);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B" }, Names(movie.NormalFrames));
		}

		[Fact]
		public void PrintingGoesThroughThePickedFrames()
		{
			MimicMovieFile movie = Movie("M", "A", "B", "C", "D");
			MimicMovieEditor editor = Editor(movie);
			PrinterSettings settings = new PrinterSettings();
			// Pages 2 to 9 over four frames leave pages 2 to 4 (B to D).
			settings.PrintRange = PrintRange.SomePages;
			settings.FromPage = 2;
			settings.ToPage = 9;
			MimicMovieEditorPrintDocument doc = new MimicMovieEditorPrintDocument(movie.NormalFrames, 0, settings);
			using (Bitmap page = new Bitmap(200, 200))
			using (Graphics g = Graphics.FromImage(page))
			{
				// The first two calls report more pages to come; the third prints the last frame
				// and reports none, and a further call still reports none. FrameIndex ends at 4,
				// past the last frame.
				Assert.True(editor.PrintNextFrame(doc, g, new Rectangle(10, 10, 180, 180)));
				Assert.True(editor.PrintNextFrame(doc, g, new Rectangle(10, 10, 180, 180)));
				Assert.False(editor.PrintNextFrame(doc, g, new Rectangle(10, 10, 180, 180)));
				Assert.False(editor.PrintNextFrame(doc, g, new Rectangle(10, 10, 180, 180)));
			}
			Assert.Equal(4, doc.FrameIndex);
		}

		// A video frame prints with its badge, a picture of the program's resources.
		[Fact]
		public void AVideoFramePrintsWithItsBadge()
		{
			MimicMovieFile movie = Movie("M", "V Video=\"v.mp4\"");
			// The only frame is a video frame, so the single call prints it and reports no further
			// pages.
			MimicMovieEditorPrintDocument doc = new MimicMovieEditorPrintDocument(movie.NormalFrames, 0, new PrinterSettings());
			using (Bitmap page = new Bitmap(100, 100))
			using (Graphics g = Graphics.FromImage(page))
				Assert.False(Editor(movie).PrintNextFrame(doc, g, new Rectangle(0, 0, 100, 100)));
		}

		// The in and out effect dialog's preview shows the shape for two seconds of the animation
		// page's five-second frame.
		[Fact]
		public void TheEffectPreviewShowsTheShapeForTwoSeconds()
		{
			XmlDocument xml = new XmlDocument();
			// A five-second frame (TimeSpan 5000) with a single rectangle, as the animation page's
			// preview uses.
			xml.LoadXml("<Frame TimeSpan=\"5000\"><Shapes><Shapes><Shape Type=\"Rectangle\"/></Shapes></Shapes></Frame>");
			Movie preview = new Movie();
			preview.AddFrame(xml.DocumentElement);
			using (InOutAnimationEffectsDialog dialog = new InOutAnimationEffectsDialog { PropertyPath = new PropertyPath("attribute/InAnimation"), PreviewMovie = preview })
			{
				// Shows a half-second fade as an in effect (true); the rectangle's computed end
				// time is then 2000 milliseconds, not the frame's 5000.
				typeof(InOutAnimationEffectsDialog).GetMethod("ShowEffect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { "Fade(Duration=0.5)", true });
				Assert.Equal(2000, preview.Frames[0].Shapes[0].ComputedEndTime);
			}
		}

		// The movie's transition preview plays again with the same sample pictures.
		[Fact]
		public void TheTransitionPreviewPlaysAgain()
		{
			using (MovieTransitionDialogPage page = new MovieTransitionDialogPage(false))
			{
				MethodInfo play = typeof(MovieTransitionDialogPage).GetMethod("UpdatePreview", BindingFlags.NonPublic | BindingFlags.Instance);
				// Played twice so the check covers the second run: the centre of the preview must
				// still show white from the sample pictures.
				play.Invoke(page, null);
				play.Invoke(page, null);
				Control preview = (Control)typeof(MovieTransitionDialogPage).GetField("mPreview", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
				Assert.Equal(Color.White.ToArgb(), ShownAt(preview, new Point(preview.Width / 2, preview.Height / 2)).ToArgb());
			}
		}

		[Fact]
		public void FrameSelectionsTellNormalFramesFromMastersAndVideos()
		{
			// One master frame, one plain normal frame and one video frame, so each selection test
			// has its kind.
			MimicMovieFile movie = Load(Write("M.mimovf/M.mimov",
				"<MimicMovie><MasterFrames><Frame Name=\"Logo\"/></MasterFrames><Frames><Frame Name=\"A\"/><Frame Name=\"V\" Video=\"v.mp4\"/></Frames></MimicMovie>"));
			Selection frames = new Selection(new MovieFrameAlterEgoShape(movie.NormalFrames[0]));
			// Only A is selected: all normal, no video.
			Assert.True(frames.ContainsOnlyNormalFrameShapes());
			Assert.False(frames.ContainsVideoFrames());
			frames.Add(new MovieFrameAlterEgoShape(movie.NormalFrames[1]));
			// Adding the video frame V flags the selection as holding video; adding the master
			// Logo then means it is no longer all normal frames.
			Assert.True(frames.ContainsVideoFrames());
			frames.Add(new MovieFrameAlterEgoShape(movie.MasterFrames[0]));
			Assert.False(frames.ContainsOnlyNormalFrameShapes());

			// Shapes count by the frame they sit in: a shape in A counts as normal, while one in
			// the master frame does not.
			XmlNode shape = movie.NormalFrames[0].AquireInnerShapes().AddChild("Shape");
			Assert.True(new Selection(Shape.CreateShape(shape)).ContainsOnlyNormalFrameShapes());
			XmlNode masterShape = movie.MasterFrames[0].AquireInnerShapes().AddChild("Shape");
			Assert.False(new Selection(Shape.CreateShape(masterShape)).ContainsOnlyNormalFrameShapes());
		}

		// View > Old Version Frame plays the old version's current frame in the movie player: the
		// window shows its picture, which for a frame made by Insert Same Bitmap is the one before.
		// The handler is called as the command would (Mono can't load the command).
		[Fact]
		public void TheOldVersionsCurrentFramePlaysInTheMoviePlayer()
		{
			MimicMovieFile movie = NewVersion("Width=\"40\" Height=\"30\"", "<Frames><Frame Name=\"A\" OldIndex=\"0\"/></Frames>");
			// The old file is rewritten before AquireOldVersion is first called below: 200 by 150,
			// A with picture b.png, and B reusing the previous frame's picture.
			Write("Old.mimovf/Old.mimov", File.ReadAllText(Path.Combine(mDir, "Old.mimovf/Old.mimov")).Replace("Width=\"40\" Height=\"30\">", "Width=\"200\" Height=\"150\">").Replace("Title=\"old A\">", "Title=\"old A\" Bitmap=\"b.png\">").Replace("<Frame Name=\"B\"/>", "<Frame Name=\"B\" UsePreviousBitmap=\"True\"/>"));
			// A solid red 200 by 150 picture, so that any point of the shown frame reads red.
			using (Bitmap bm = new Bitmap(200, 150))
			{
				using (Graphics g = Graphics.FromImage(bm))
					g.Clear(Color.Red);
				bm.Save(Path.Combine(mDir, "Old.mimovf", "b.png"));
			}
			MimicMovieEditor editor = Editor(movie);
			// B is current in the old version and reuses A's picture, so the player must show red.
			movie.AquireOldVersion().CurrentFrame = 1;
			Color shown = Color.Empty;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					// When the player is modal, its centre is sampled before it is closed, and
					// closing it returns the reflected handler call.
					MoviePlayer player = System.Windows.Forms.Application.OpenForms.OfType<MoviePlayer>().FirstOrDefault(f => f.Modal);
					if (player == null)
						return;
					timer.Stop();
					shown = ShownAt(player, new Point(player.ClientSize.Width / 2, player.ClientSize.Height / 2));
					player.Close();
				};
				timer.Start();
				// The handler is given a context with no values.
				typeof(MimicMovieEditor).GetMethod("OnViewOldVersionFrameCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { new CommandContext(null, null, null, false) });
			}
			Assert.Equal(Color.Red.ToArgb(), shown.ToArgb());
		}

		// What the window shows at a point: the innermost control there, painted.
		static Color ShownAt(Control window, Point p)
		{
			// Walks down to the innermost child under the point, shifting the point into each
			// child's coordinates; for example, (100, 75) in the window over a child at (10, 20)
			// becomes (90, 55).
			Control c = window;
			for (Control inner; (inner = c.GetChildAtPoint(p)) != null; c = inner)
				p.Offset(-inner.Left, -inner.Top);
			// At least 1 by 1, since Bitmap rejects a zero width or height; the control's
			// protected OnPaint draws it into the bitmap, and the pixel at the shifted point is
			// returned.
			using (Bitmap shot = new Bitmap(Math.Max(c.Width, 1), Math.Max(c.Height, 1)))
			{
				using (Graphics g = Graphics.FromImage(shot))
					typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new PaintEventArgs(g, new Rectangle(Point.Empty, shot.Size)) });
				return shot.GetPixel(p.X, p.Y);
			}
		}
}
}
