using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicLanguageSkinKit;
using TELTATRO.MimicProjectEditorKit;
using TELTATRO.MimicProjectExplorerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicSkinEditorKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The collection's windows: the movies pane's changes, the collection editor, the skin and
	// language-skin editors (run under xvfb-run: they are forms).
	public class CollectionTests
	{
		static MimicProject Collection(MimicFolder dir, params string[] movies)
		{
			dir.Write("Course.miprj", "<MimicProject OutputType=\"html5\"/>");
			foreach (string m in movies)
				dir.Movie(m, m + "1");
			MimicProject project = new MimicProject();
			project.Load(dir.Url("Course.miprj"));
			return project;
		}

		static string[] Tiles(MovieListView view)
		{
			return view.Nodes.Cast<MovieNode>().Select(n => n.Source.Name).ToArray();
		}

		// An operation of the pane's kind, run and undone through an operation manager.
		static void Run(OperationManager manager, MovieListView view, Change change)
		{
			Operation op = manager.StartOperation("Test");
			op.Originator = view;
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void MoviesPaneMovesInsertsAndRemovesTilesAndUndoes()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MovieListView view = new MovieListView())
			{
				view.Open(Collection(dir, "A", "B", "C"));
				Assert.Equal(new[] { "A", "B", "C" }, Tiles(view));
				MovieNode a = view.Nodes[0], b = view.Nodes[1], c = view.Nodes[2];
				OperationManager manager = new OperationManager();

				Run(manager, view, new MoveMimicProjectExplorerChange(a, c, InsertWhere.After));
				Assert.Equal(new[] { "B", "C", "A" }, Tiles(view));
				Assert.Same(a, view.SelectedNode);
				manager.Undo();
				Assert.Equal(new[] { "A", "B", "C" }, Tiles(view));
				manager.Redo();
				Assert.Equal(new[] { "B", "C", "A" }, Tiles(view));
				manager.Undo();

				// A tile moved next to itself stays where it was.
				Run(manager, view, new MoveMimicProjectExplorerChange(b, b, InsertWhere.Before));
				Assert.Equal(new[] { "A", "B", "C" }, Tiles(view));
				manager.Undo();

				// What a copy of B carries makes a new tile of B's movie; two go in, in order.
				var copies = view.Parse((string)b.Tag + (string)c.Tag);
				Assert.Equal(new[] { b.Source, c.Source }, copies.Select(n => n.Source));
				Run(manager, view, new InsertMimicProjectExplorerChange(copies, a, InsertWhere.After));
				Assert.Equal(new[] { "A", "B", "C", "B", "C" }, Tiles(view));
				Assert.Same(copies[1], view.SelectedNode);
				manager.Undo();
				Assert.Equal(new[] { "A", "B", "C" }, Tiles(view));

				Run(manager, view, new RemoveMimicProjectExplorerChange(b));
				Assert.Equal(new[] { "A", "C" }, Tiles(view));
				Assert.Same(c, view.SelectedNode);
				manager.Undo();
				Assert.Equal(new[] { "A", "B", "C" }, Tiles(view));
				Assert.Same(b, view.SelectedNode);
			}
		}

		[Fact]
		public void MoviesPaneCopyKeepsWhatWasSelectedAndCutIsRouted()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MovieListView view = new MovieListView())
			{
				view.Open(Collection(dir, "A", "B"));
				MovieNode a = view.Nodes[0], b = view.Nodes[1];
				view.SelectedNode = a;
				Assert.True(CommandRouter.TryInvoke(view, view, new EditCopyCommand()));
				string format = a.ClipboardFormat;
				Assert.True(Pasteboard.Shared.Contains(format));

				// Selecting another tile before the paste still pastes the copied one.
				view.SelectedNode = b;
				var pasted = view.Parse((string)Pasteboard.Shared.GetData(format));
				Assert.Same(a.Source, pasted.Single().Source);

				// Cut has no line of its own in the pane's command chain: it is found by its name.
				Assert.True(CommandRouter.TryInvoke(view, view, new EditCutCommand()));
				Assert.Same(b, view.CutSelection.PrimaryNode);
			}
		}

		// A failing command (here a paste of a copy that can't be read) is reported once, and fails.
		[Fact]
		public void MoviesPaneReportsAFailedPasteOnce()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MovieListView view = new MovieListView())
			{
				view.Open(Collection(dir, "A"));
				view.SelectedNode = view.Nodes[0];
				view.Nodes[0].Tag = "<Section";
				Assert.True(CommandRouter.TryInvoke(view, view, new EditCopyCommand()));
				bool pasted;
				Assert.Equal(1, DialogTests.CloseMessageBoxes(() => CommandRouter.TryInvoke(view, view, new EditPasteCommand()), out pasted));
				Assert.False(pasted);
			}
		}

		// The Movies pane saves nothing of its own: File > Save goes on to the window.
		[Fact]
		public void MoviesPaneLeavesSaveToTheWindow()
		{
			using (MimicProjectExplorer pane = new MimicProjectExplorer(null))
			{
				pane.PreInitAsComponent();
				Assert.False(CommandRouter.Route(pane, new CommandContext(new FileSaveCommand(), null, null, true)));
			}
		}

		// Closing the collection closes its editor with the documents, without the editor's own
		// "close the collection?" prompt.
		[Fact]
		public void ClosingTheCollectionClosesItsEditorWithoutItsPrompt()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MdiEditor mdi = new MdiEditor())
			{
				Collection(dir, "A");
				mdi.Init();
				mdi.Run();
				// A window, as the program's (not shown: that would open the runner's arguments).
				Assert.NotEqual(System.IntPtr.Zero, mdi.Handle);
				MimicProjectEditor editor = new MimicProjectEditor(null);
				// Its tool strip's commands are WPF's (LargeImage), which Mono can't load.
				editor.CanUseToolStrips = false;
				Url url = dir.Url("Course.miprj");
				url.Tag = editor;
				Assert.True(mdi.Open(url));
				bool closed;
				Assert.Equal(0, DialogTests.CloseMessageBoxes(mdi.CloseCurrentProject, out closed));
				Assert.True(closed);
				Assert.True(editor.IsDisposed);
			}
		}

		// A movie deleted on disk leaves the collection editor's Sections page.
		[Fact]
		public void SectionsPageFollowsAMovieDeletedOnDisk()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				Collection(dir, "A", "B");
				using (MimicProjectEditor editor = new MimicProjectEditor(null))
				{
					Assert.True(editor.Open(dir.Url("Course.miprj")));
					DataGridView table = (DataGridView)editor.PropertiesDialog.FindPageOfType(typeof(SectionsDialogPage)).Controls.Find("mTable", true).Single();
					int rows = table.Rows.Count;
					System.IO.Directory.Delete(dir.File("B.mimovf"), true);
					// The main window reads the folder again, then tells its documents.
					editor.Project.ReadFileSystem();
					editor.OnFileSystemChangedOutside(new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Deleted, dir.Path, "B.mimovf/B.mimov"));
					Assert.Equal(rows - 1, table.Rows.Count);
				}
			}
		}

		[Fact]
		public void CollectionEditorWritesThePagesValuesIntoTheCollectionFile()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				Collection(dir, "A", "B");
				using (MimicProjectEditor editor = new MimicProjectEditor(null))
				{
					Assert.True(editor.Open(dir.Url("Course.miprj")));
					PropertyBag shown = editor.PropertiesDialog.PropertyBag;
					Assert.Equal("html5", shown.GetString(new DialogPropertyPath("attribute_OutputType")));
					string sections = shown.GetString(new DialogPropertyPath("sections"));
					Assert.Contains("A.mimovf", sections);

					PropertyBag bag = new PropertyBag(DialogPropertyPath.Delimiter);
					bag["attribute_OutputType"] = "pdf";
					bag["attribute_AdobeAir_Title"] = "Course";
					bag["prop_VariableSet"] = "<Variables><Variable Name=\"Author\">Ann</Variable></Variables>";
					// The Sections page's order: B before A, with a title.
					XmlDocument order = new XmlDocument();
					order.LoadXml("<Sections>" + sections + "</Sections>");
					XmlNode first = order.DocumentElement.FirstChild;
					order.DocumentElement.AppendChild(first);
					((XmlElement)order.DocumentElement.FirstChild).SetAttribute("Title", "Basics");
					bag["sections"] = order.DocumentElement.InnerXml;
					editor.RunApplyPropertyBagOperation(bag, "Edit");
					// What the main window's Save does with the collection.
					editor.Project.Save();
				}
				MimicProject saved = new MimicProject();
				saved.Load(dir.Url("Course.miprj"));
				Assert.Equal("pdf", saved.OutputType);
				Assert.Equal("Course", saved.Root["AdobeAir"].GetAttribute("Title"));
				Assert.Equal("Ann", saved.VariablesFile.Lookup("Author"));
				Assert.Equal(new[] { "B", "A" }, saved.CollectSectionNames().ToArray());
				Assert.Equal("Basics", saved.CollectSectionUrls()[0].Title);
			}
		}

		[Fact]
		public void SkinEditorChangesImportsAndSavesASkin()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string file = dir.Write("Blue.miskn", "<MimicSkin ToolbarAtTop=\"false\"><ToolbarBottom Buttons=\"Pause\"/></MimicSkin>");
				using (MimicSkinEditor editor = new MimicSkinEditor())
				{
					Assert.True(editor.Open(new Url(file)));
					Assert.Equal("Pause", editor.PropertiesDialog.PropertyBag.GetString(new DialogPropertyPath("attribute_ToolbarBottom_Buttons")));
					PropertyBag bag = new PropertyBag(DialogPropertyPath.Delimiter);
					bag["attribute_ToolbarAtBottom"] = true;
					bag["attribute_ToolbarBottom_Buttons"] = "Pause|First|Back";
					bag["innerText_AboutBox"] = "Qk0=";
					editor.RunApplyPropertyBagOperation(bag, "Edit");
					Assert.True(editor.SkinFile.LookupAttributeBool("ToolbarAtBottom"));

					// Import puts another skin in its place, which undo takes back.
					bag = new PropertyBag(DialogPropertyPath.Delimiter);
					bag["skin"] = "<MimicSkin CenterScreenProgressBar=\"false\"/>";
					editor.RunApplyPropertyBagOperation(bag, "Import");
					Assert.False(editor.SkinFile.LookupAttributeBool("CenterScreenProgressBar"));
					Assert.False(editor.SkinFile.LookupAttributeBool("ToolbarAtBottom"));
					editor.OperationManager.Undo();
					Assert.True(editor.SkinFile.LookupAttributeBool("ToolbarAtBottom"));
					Assert.True(editor.Save());
				}
				MimicSkinFile saved = new MimicSkinFile(MimicProject.SharedTemporaryProject);
				saved.Load(new Url(file));
				Assert.False(saved.LookupAttributeBool("ToolbarAtTop"));
				Assert.True(saved.LookupAttributeBool("ToolbarAtBottom"));
				Assert.Equal("Pause|First|Back", saved.Root["ToolbarBottom"].GetAttribute("Buttons"));
				Assert.Equal("Qk0=", saved.Root["AboutBox"].InnerText);
			}
		}

		[Fact]
		public void LanguageSkinEditorChangesAStyleAndSavesIt()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string file = dir.Write("de.milng", "<Stylesheet><Style Name=\"ToolbarItem\" ToolTip=\"Pause\"><Class Name=\"First\" ToolTip=\"Erste\"/></Style></Stylesheet>");
				Assert.Null(MimicLanguageSkinEditor.CreateEditor(new Url(dir.File("de.miskn"))));
				using (Editor editor = MimicLanguageSkinEditor.CreateEditor(new Url(file)))
				{
					Assert.True(editor.Open(new Url(file)));
					DataGridView table = editor.EditorBody.Controls.OfType<DataGridView>().Single();
					DataGridViewRow row = table.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "First" && (string)r.Cells[2].Value == "ToolTip");
					Assert.Equal("Erste", row.Cells[3].Value);
					row.Cells[3].Value = "Anfang";
					Assert.True(editor.Save());
				}
				XmlDocument saved = new XmlDocument();
				saved.Load(file);
				Assert.Equal("Anfang", ((XmlElement)saved.SelectSingleNode("//Class[@Name='First']")).GetAttribute("ToolTip"));
			}
		}

		// The skin editor run from a page (modal): its pages take input (Mono disables the forms
		// in it) and its tabs show below its tool strip.
		[Fact]
		public void ModalSkinEditorPagesAreUsable()
		{
			MimicSkinFile skin = new MimicSkinFile(MimicProject.SharedTemporaryProject);
			skin.LoadXml("<MimicSkin ToolbarAtBottom=\"false\"/>");
			bool enabled = false, clear = false;
			using (MimicSkinEditor editor = new MimicSkinEditor())
			using (Timer timer = new Timer())
			{
				editor.SkinFile = skin;
				timer.Interval = 50;
				timer.Tick += delegate
				{
					if (!editor.Visible)
						return;
					timer.Stop();
					enabled = editor.PropertiesDialog.FindPageOfType(typeof(AppearanceDialogPage)).Enabled;
					clear = editor.PropertiesDialog.Top >= editor.EditorBody.Controls.OfType<ToolStripPanel>().Single(p => p.Dock == DockStyle.Top).Bottom;
					editor.DialogResult = DialogResult.OK;
				};
				timer.Start();
				Assert.Equal(DialogResult.OK, TELTATRO.AppKit.Application.Shared.RunModalEditor(editor, null));
			}
			Assert.True(enabled);
			Assert.True(clear);
		}

		// A toolbar button moved on the skin editor's Toolbar page is one step: undo gives the
		// list back whole (the page's refilled list makes no changes of its own).
		[Fact]
		public void SkinEditorUndoesAToolbarButtonMove()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string file = dir.Write("Blue.miskn", "<MimicSkin><ToolbarTop Buttons=\"First|Back|Last\" EnableCustomLayout=\"true\"/></MimicSkin>");
				using (MimicSkinEditor editor = new MimicSkinEditor())
				{
					editor.Init();
					editor.StartUpUrl = new Url(file);
					editor.Run();
					editor.Show();
					editor.PropertiesDialog.SelectPage("ToolbarTop");
					Dialog page = editor.PropertiesDialog.FindPageOfType(typeof(ToolbarDialogPage));
					DataGridView buttons = (DataGridView)page.Controls.Find("mButtons", true).Single();
					buttons.ClearSelection();
					buttons.Rows[0].Selected = true;
					typeof(ToolbarDialogPage).GetMethod("MoveDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, null);
					Assert.Equal("Back|First|Last", editor.SkinFile.Root["ToolbarTop"].GetAttribute("Buttons"));
					editor.OperationManager.Undo();
					Assert.Equal("First|Back|Last", editor.SkinFile.Root["ToolbarTop"].GetAttribute("Buttons"));
				}
			}
		}

		// A skin saved through the save-skin dialog (its preview compiled on opening) and picked
		// back through the pick-skin dialog, as the skin editor's Export and Import run them.
		[Fact]
		public void SaveSkinDialogWritesTheSkinThatPickSkinDialogReadsBack()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicSkinFile skin = new MimicSkinFile(MimicProject.SharedTemporaryProject);
				skin.LoadXml("<MimicSkin ToolbarAtBottom=\"true\"><ToolbarBottom Buttons=\"Pause|Home\"/></MimicSkin>");
				using (TELTATRO.MimicControlsKit.SaveSkinDialog save = new TELTATRO.MimicControlsKit.SaveSkinDialog())
				{
					save.SkinFileToExport = skin;
					save.Show();
					save.Controls.Find("mTarget", true).Single().Text = dir.File("Mine.miskn");
					Assert.True(save.TryAcceptInput());
					save.Close();
				}
				using (TELTATRO.MimicControlsKit.PickSkinDialog pick = new TELTATRO.MimicControlsKit.PickSkinDialog())
				{
					pick.Show();
					pick.Controls.Find("mSource", true).Single().Text = dir.File("Mine.miskn");
					Assert.True(pick.TryAcceptInput());
					MimicSkinFile picked = pick.AquireSkinFile();
					Assert.True(picked.LookupAttributeBool("ToolbarAtBottom"));
					Assert.Equal("Pause|Home", picked.Root["ToolbarBottom"].GetAttribute("Buttons"));
					pick.Close();
				}
			}
		}

		// Import a movie: its folder is copied into the collection under the new name, and the
		// collection lists it.
		[Fact]
		public void ImportedMovieIsCopiedUnderItsNewNameAndListed()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MimicFolder other = new MimicFolder())
			{
				MimicProject project = Collection(dir, "A");
				string source = other.Movie("Tour", "t1");
				other.Write("Tour.mimovf/t1.png", "png");
				using (TELTATRO.MimicGettingStartedKit.ImportMovieDialog dialog = new TELTATRO.MimicGettingStartedKit.ImportMovieDialog())
				{
					dialog.Project = project;
					TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
					boxes[0].Text = source;
					boxes[1].Text = "Intro";
					Assert.True(dialog.TryAcceptInput());
				}
				Assert.True(System.IO.File.Exists(dir.File("Intro.mimovf/Intro.mimov")));
				Assert.True(System.IO.File.Exists(dir.File("Intro.mimovf/t1.png")));
				Assert.Contains("Intro", project.CollectSectionNames().Cast<string>());
			}
		}

		// The HTML5 options: the formats shown come from the target's values, the ones the user
		// picks go back to it, and the encoder that H.264 needs is the one the compiler runs.
		[Fact]
		public void Html5OptionsReturnTheFormatsAndGiveTheCompilerItsEncoder()
		{
			string before = Registry.Shared.GetString("UI/FFmpegEncoder", "");
			try
			{
				using (TELTATRO.MimicControlsKit.Html5OptionsDialog dialog = new TELTATRO.MimicControlsKit.Html5OptionsDialog())
				{
					PropertyBag target = new PropertyBag(DialogPropertyPath.Delimiter);
					target["attribute_webM"] = "false";
					target["attribute_h264"] = "false";
					dialog.PropertyBag = target;
					dialog.Show();
					System.Windows.Forms.Application.DoEvents();
					CheckBox webM = (CheckBox)dialog.Controls.Find("sync_attribute_webM", true).Single();
					CheckBox h264 = (CheckBox)dialog.Controls.Find("sync_attribute_h264", true).Single();
					// Neither format on: WebM is turned on as the dialog opens.
					Assert.True(webM.Checked);
					Assert.False(h264.Checked);
					h264.Checked = true;
					dialog.Controls.Find("mFFmpegEncoderPath", true).Single().Text = "/usr/bin/ffmpeg";
					Assert.True(dialog.TryAcceptInput());
					PropertyBag chosen = new PropertyBag(DialogPropertyPath.Delimiter);
					dialog.SaveToPropertyBag(chosen);
					Assert.Equal("true", chosen.GetString(new DialogPropertyPath("attribute_webM")));
					Assert.Equal("true", chosen.GetString(new DialogPropertyPath("attribute_h264")));
					dialog.Close();
				}
				Assert.Equal("/usr/bin/ffmpeg", TELTATRO.MimicCompilerKit.FFMPEGProcess.GetFFmpegPath());
			}
			finally
			{
				Registry.Shared.Set("UI/FFmpegEncoder", before);
			}
		}

		// A user language skin made from the English template offers the toolbar items' texts to
		// translate; saved, it is listed once (the copy kept of it before the save is no language
		// skin of the user's: once removed, it must not come back).
		[Fact]
		public void UserLanguageSkinTranslatesATooltipAndIsListedOnce()
		{
			string code = "x" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
			IUrl url = MimicProject.GetCustomLanguageSkinUrl(code);
			System.IO.Directory.CreateDirectory(url.ToFolder().ToFileSystemPath());
			System.IO.File.WriteAllText(url.ToFileSystemPath(), "<Stylesheet/>");
			try
			{
				for (int save = 0; save < 2; save++)
					using (Editor editor = MimicLanguageSkinEditor.CreateEditor(url))
					{
						Assert.True(editor.Open(url));
						DataGridView table = editor.EditorBody.Controls.OfType<DataGridView>().Single();
						table.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Home" && (string)r.Cells[2].Value == "Tooltip").Cells[3].Value = "Anfang" + save;
						Assert.True(editor.Save());
					}
				XmlDocument saved = new XmlDocument();
				saved.Load(url.ToFileSystemPath());
				Assert.Equal("Anfang1", ((XmlElement)saved.SelectSingleNode("//Class[@Name='Home']")).GetAttribute("Tooltip"));
				Assert.Single(MimicProject.GetLangaugeSkins().Cast<IUrl>().Where(u => u.Name == code + ".milng"));
			}
			finally
			{
				foreach (string f in System.IO.Directory.GetFiles(Url.UserApplicationDataPath.ToFileSystemPath(), code + ".milng", System.IO.SearchOption.AllDirectories))
					System.IO.File.Delete(f);
			}
		}
	}
}
