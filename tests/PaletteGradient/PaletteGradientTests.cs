using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Xunit;
using PaletteFile = TELTATRO.CapturePaletteViewerKit.PaletteFile;
using PaletteView = TELTATRO.CapturePaletteViewerKit.PaletteView;
using GradientPalette = TELTATRO.GradientEditorKit.PaletteFile;

namespace Tests
{
	// The palettes folder under the documents is shared with other tests: run alone.
	[CollectionDefinition("PaletteGradient", DisableParallelization = true)]
	public class PaletteGradientCollection
	{
	}

	// Shape palettes (.capal, 029) and gradients (.mcgrad, .mcgradpal, 025).
	[Collection("PaletteGradient")]
	public class PaletteGradientTests
	{
		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "palette-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		static string WritePalette(string folder, params string[] names)
		{
			string path = Path.Combine(folder, "Test.capal");
			string shapes = string.Concat(names.Select(n => "\n  <Shape Type=\"Rectangle\" Name=\"" + n + "\" Width=\"40\" Height=\"20\"/>"));
			File.WriteAllText(path, "<CapturePalette>\n <Shapes>" + shapes + "\n </Shapes>\n</CapturePalette>");
			return path;
		}

		static string Names(PaletteView view)
		{
			List<string> list = new List<string>();
			foreach (ShapeNode node in view.Nodes)
				list.Add(node.XmlSource.Attributes["Name"].Value);
			return string.Join(",", list);
		}

		static string XmlNames(PaletteFile file)
		{
			List<string> list = new List<string>();
			foreach (XmlNode node in file.Shapes.ChildNodes)
				if (node.NodeType == XmlNodeType.Element)
					list.Add(node.Attributes["Name"].Value);
			return string.Join(",", list);
		}

		// A palette file loads its shapes into a shape collection (the cache, rebuilt on each
		// load), remembers where it came from, and saves to it; a new palette is an empty
		// CapturePalette that saves into a folder not there yet.
		[Fact]
		public void PaletteFileLoadSaveAndCache()
		{
			string folder = NewFolder();
			try
			{
				string path = WritePalette(folder, "A", "B");
				PaletteFile file = new PaletteFile();
				file.Load(new Url(path));
				Assert.Equal(path, file.SourceUrl.ToFileSystemPath());
				Assert.Equal(2, file.ShapesCollection.Count);
				Assert.Equal("B", file.ShapesCollection[1].GetSourceAttributeString("Name", null));

				XmlElement added = file.Document.CreateElement("Shape");
				added.SetAttribute("Type", "Bubble");
				added.SetAttribute("Name", "C");
				file.Shapes.AppendChild(added);
				file.Save();

				PaletteFile again = new PaletteFile();
				again.Load(new Url(path));
				Assert.Equal(3, again.ShapesCollection.Count);
				Assert.IsType<BubbleShape>(again.ShapesCollection[2]);
				Assert.Equal("A,B,C", XmlNames(again));
				using (StreamReader r = new StreamReader(again.SaveToMemory(null)))
					Assert.Contains("<CapturePalette>", r.ReadToEnd());

				PaletteFile fresh = new PaletteFile();
				fresh.SourceUrl = new Url(Path.Combine(folder, "New", "Empty.capal"));
				fresh.Save();
				fresh.Dispose();
				fresh.Dispose();
				PaletteFile empty = new PaletteFile();
				empty.Load(new Url(Path.Combine(folder, "New", "Empty.capal")));
				Assert.Equal("CapturePalette", empty.Root.Name);
				Assert.Equal(0, empty.ShapesCollection.Count);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// The palette view's changes: delete, move and insert, each undone back to the same order
		// in the view and in the file; the data of a copy survives the view's later operations.
		[Fact]
		public void PaletteChangesDoAndUndo()
		{
			string folder = NewFolder();
			try
			{
				PaletteFile file = new PaletteFile();
				file.Load(new Url(WritePalette(folder, "A", "B", "C")));
				TestPaletteView view = new TestPaletteView();
				view.Open(file);
				Assert.Equal("A,B,C", Names(view));
				OperationManager om = new OperationManager();

				view.SetSelection(new TELTATRO.CapturePaletteViewerKit.Selection(view.Nodes[1]));
				view.Copy();
				Run(om, view, new RemovePaletteViewerChange(view.Nodes[1]));
				Assert.Equal("A,C", Names(view));
				Assert.Equal("A,C", XmlNames(file));
				Assert.Equal("C", view.SelectedNode.XmlSource.Attributes["Name"].Value);
				Assert.Contains("Name=\"B\"", (string)Pasteboard.Shared.GetData("CapturePalette"));
				om.Undo();
				Assert.Equal("A,B,C", Names(view));
				Assert.Equal("A,B,C", XmlNames(file));

				Run(om, view, new MovePaletteViewerChange(view.Nodes[0], view.Nodes[2], InsertWhere.After));
				Assert.Equal("B,C,A", Names(view));
				Assert.Equal("B,C,A", XmlNames(file));
				om.Undo();
				Assert.Equal("A,B,C", XmlNames(file));
				Assert.Equal("A,B,C", Names(view));

				List<ShapeNode> pasted = view.Parse("<Shape Type=\"Oval\" Name=\"X\"/><Shape Type=\"Oval\" Name=\"Y\"/>");
				Run(om, view, new InsertPaletteViewerChange(pasted, view.Nodes[1], InsertWhere.Before));
				Assert.Equal("A,X,Y,B,C", Names(view));
				Assert.Equal("A,X,Y,B,C", XmlNames(file));
				om.Undo();
				Assert.Equal("A,B,C", XmlNames(file));
				om.Redo();
				Assert.Equal("A,X,Y,B,C", Names(view));

				Run(om, view, new InsertPaletteViewerChange(view.Parse("<Shape Type=\"Oval\" Name=\"Z\"/>"), null, InsertWhere.Before));
				Assert.Equal("A,X,Y,B,C,Z", XmlNames(file));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// A copy keeps the copied node when another node is selected before the paste.
		[Fact]
		public void PaletteCopyKeepsTheNodeWhenTheSelectionMoves()
		{
			string folder = NewFolder();
			try
			{
				PaletteFile file = new PaletteFile();
				file.Load(new Url(WritePalette(folder, "A", "B")));
				TestPaletteView view = new TestPaletteView();
				view.Open(file);
				view.SetSelection(new TELTATRO.CapturePaletteViewerKit.Selection(view.Nodes[0]));
				view.Copy();
				view.SetSelection(new TELTATRO.CapturePaletteViewerKit.Selection(view.Nodes[1]));
				Assert.Contains("Name=\"A\"", (string)Pasteboard.Shared.GetData("CapturePalette"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		static void Run(OperationManager om, PaletteView view, Change change)
		{
			Operation op = om.StartOperation("Test");
			op.Originator = view;
			op.AddChange(change);
			op.Run();
		}

		class TestPaletteView : PaletteView
		{
			public void Copy()
			{
				CopyTo(Pasteboard.Shared);
			}
		}

		// Runs a test that writes into the palettes folder under the user's documents and the
		// palette viewer's recent files on an empty folder, and puts both back as they were.
		static void WithOwnPalettesFolder(Action test)
		{
			string folder = CapturePaletteInterchange.GetPalettesFolder().ToFileSystemPath().TrimEnd('/');
			string kept = folder + "-" + Guid.NewGuid().ToString("N");
			if (Directory.Exists(folder))
				Directory.Move(folder, kept);
			StringList recent;
			using (Registry r = new Registry(Registry.Shared, "PaletteViewer/RecentFiles"))
				recent = r.GetStringList();
			try
			{
				test();
			}
			finally
			{
				using (Registry r = new Registry(Registry.Shared, "PaletteViewer/RecentFiles"))
					r.SetList(recent);
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
				if (Directory.Exists(kept))
					Directory.Move(kept, folder);
			}
		}

		// The palette viewer writes the user palette and the three factory palettes from its own
		// XML when they are missing, and leaves the user palette be when it is there.
		[Fact]
		public void UserAndFactoryPalettesWritten()
		{
			WithOwnPalettesFolder(() =>
			{
				PaletteViewer viewer = new PaletteViewer();
				viewer.Init();
				string[] names = { "MyPalette.capal", "MyArrows.capal", "MyBubbles.capal", "MyRectangles.capal" };
				int[] counts = { 1, 18, 8, 13 };
				for (int i = 0; i < names.Length; i++)
				{
					PaletteFile file = new PaletteFile();
					file.Load(CapturePaletteInterchange.GetPalettesFolder().AddFile(names[i]));
					Assert.Equal(counts[i], file.ShapesCollection.Count);
				}
				string user = CapturePaletteInterchange.GetUserPalette().ToFileSystemPath();
				File.WriteAllText(user, "<CapturePalette><Shapes/></CapturePalette>");
				viewer.TryInstallUserPalette();
				Assert.Equal("<CapturePalette><Shapes/></CapturePalette>", File.ReadAllText(user));
			});
		}

		// The style picker lists the user's palettes, opens the one last chosen for the shape
		// type and offers only shapes of that type; a style set as a value shows in the preview.
		[Fact]
		public void PickAStyleFromAPalette()
		{
			WithOwnPalettesFolder(() =>
			{
				IUrl url = CapturePaletteInterchange.GetPalettesFolder().AddFile("Pick.capal");
				Directory.CreateDirectory(url.ToFolder().ToFileSystemPath());
				File.WriteAllText(url.ToFileSystemPath(), "<CapturePalette><Shapes><Shape Type=\"Bubble\" Name=\"B\" Width=\"60\" Height=\"30\"/>"
					+ "<Shape Type=\"Rectangle\" Name=\"R\" Width=\"60\" Height=\"30\"/></Shapes></CapturePalette>");
				string old;
				using (Registry r = new Registry(Registry.Shared, "ShapeCollections/Rectangle"))
				{
					old = r.GetString("SelectedFolder", null);
					r.Set("SelectedFolder", url.ToString());
				}
				try
				{
					CollectionsBrowserControl browser = new CollectionsBrowserControl();
					browser.ShapeType = "Rectangle";
					browser.LoadCollections();
					Assert.Equal(url.ToFileSystemPath(), browser.PaletteView.PaletteFile.SourceUrl.ToFileSystemPath());
					Assert.Equal("R", browser.SelectedShape.GetSourceAttributeString("Name", null));
					Assert.False(browser.PaletteView.ReadOnly);

					ShapePickStyleControl pick = new ShapePickStyleControl();
					pick.Value = browser.SelectedShape.XmlSource.OuterXml;
					Assert.IsType<RectangleShape>(pick.Shape);
					Assert.Contains("Name=\"R\"", (string)pick.Value);
				}
				finally
				{
					using (Registry r = new Registry(Registry.Shared, "ShapeCollections/Rectangle"))
						r.Set("SelectedFolder", old);
				}
			});
		}

		// A gradient's settings and stops go in as properties and come back out of its saved
		// file; the ends of the stops are the gradient's two colours, and the stops shape the
		// brush when the blend is by colour.
		[Fact]
		public void GradientFilePropertiesRoundTrip()
		{
			string folder = NewFolder();
			try
			{
				GradientFile g = new GradientFile();
				Assert.Equal("0%:#ffffff:0;100%:#4169e1:1", g.TryGetProperty(new PropertyPath("prop", "ComputedGradientColors"), null));
				g.SetProperty(new PropertyPath("attribute", "BackgroundType"), "Linear");
				g.SetProperty(new PropertyPath("attribute", "GradientAngle"), 30);
				g.SetProperty(new PropertyPath("attribute", "GradientBlend"), "Color");
				g.SetProperty(new PropertyPath("prop", "ComputedGradientColors"), "0%:Red:0;40%:#00ff00:0.5;100%:Blue:1");
				IUrl url = new Url(Path.Combine(folder, "Test.mcgrad"));
				g.XmlDocument.Save(url);

				XmlDocument doc = new XmlDocument();
				doc.Load(url);
				GradientFile loaded = new GradientFile();
				loaded.LoadDocument(doc);
				Assert.Equal("0%:Red:0;40%:#00ff00:0.5;100%:Blue:1", loaded.TryGetProperty(new PropertyPath("prop", "ComputedGradientColors"), null));
				Assert.Equal("Red", loaded.TryGetProperty(new PropertyPath("attribute", "BackgroundColor"), null));
				Assert.Equal("30", loaded.TryGetProperty(new PropertyPath("attribute", "GradientAngle"), null));
				Assert.Equal("Clamp", loaded.GetDefaultValue(new PropertyPath("attribute", "GradientWrapMode"), null));
				Assert.False(loaded.OnSetProperty(new PropertyPath("prop", "Other"), "x"));

				loaded.SetProperty(new PropertyPath("attribute", "BackgroundColorAlt"), "Black");
				Assert.Equal("0%:Red:0;40%:#00ff00:0.5;100%:Black:1", loaded.TryGetProperty(new PropertyPath("prop", "ComputedGradientColors"), null));

				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddRectangle(new Rectangle(0, 0, 100, 10));
					using (LinearGradientBrush brush = (LinearGradientBrush)loaded.CreateBrush(null, path))
					{
						ColorBlend blend = brush.InterpolationColors;
						Assert.Equal(new[] { 0f, 0.4f, 1f }, blend.Positions);
						Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), blend.Colors[1].ToArgb());
						Assert.Equal(Color.Black.ToArgb(), blend.Colors[2].ToArgb());
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		static System.Windows.Forms.Control Find(System.Windows.Forms.Control c, string name)
		{
			if (c.Name == name)
				return c;
			foreach (System.Windows.Forms.Control child in c.Controls)
			{
				System.Windows.Forms.Control found = Find(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		// The gradient editor shows a .mcgrad file's stops in its grid; a setting and a stop's
		// colour edited in the pages go into the file at once (undoably), show in the preview,
		// and are saved.
		[Fact]
		public void GradientEditorEditsStopsAndSettings()
		{
			string folder = NewFolder();
			try
			{
				string path = Path.Combine(folder, "Test.mcgrad");
				File.WriteAllText(path, "<Gradient BackgroundType=\"Linear\" GradientBlend=\"Color\" BackgroundColor=\"Red\" BackgroundColorAlt=\"Blue\" GradientColors=\"0%:Red:0;40%:Lime:0.5;100%:Blue:1\"/>");
				TELTATRO.GradientEditorKit.GradientEditor editor = new TELTATRO.GradientEditorKit.GradientEditor();
				editor.PreInitAsComponent();
				editor.Init();
				editor.StartUpUrl = new Url(path);
				editor.Run();
				Dialog page = editor.PropertiesDialog.FindPageOfType(typeof(TELTATRO.GradientEditorKit.GradientBasicDialogPage));
				System.Windows.Forms.DataGridView stops = (System.Windows.Forms.DataGridView)Find(page, "mColors");
				Assert.Equal(3, stops.Rows.Count);
				Assert.Equal("40%", stops.Rows[1].Cells["Position"].Value);

				((System.Windows.Forms.NumericUpDown)Find(page, "sync_attribute_GradientAngle")).Value = 45;
				Assert.Equal("45", editor.GradientFile.GetSourceAttribute("GradientAngle", null));
				GradientFile shown = ((TELTATRO.GradientEditorKit.GradientPreviewDialogPage)editor.PropertiesDialog.BottomPage).Preview.GradientFile;
				Assert.Equal("45", shown.GetSourceAttribute("GradientAngle", null));

				stops.ClearSelection();
				stops.Rows[1].Selected = true;
				((System.Windows.Forms.TrackBar)Find(page, "mRed")).Value = 200;
				((System.Windows.Forms.TrackBar)Find(page, "mBlue")).Value = 100;
				Assert.Equal("0%:Red:0;40%:#C8FF64:0.5;100%:Blue:1", editor.GradientFile.GetSourceAttribute("GradientColors", null));
				Assert.True(editor.Save());
				Assert.Contains("40%:#C8FF64:0.5", File.ReadAllText(path));
				Assert.Contains("GradientAngle=\"45\"", File.ReadAllText(path));

				editor.OperationManager.Undo();
				Assert.Equal("0%:Red:0;40%:#C8FF00:0.5;100%:Blue:1", editor.GradientFile.GetSourceAttribute("GradientColors", null));
				Assert.Equal("#C8FF00", stops.Rows[1].Cells["Color"].Value);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// A gradient palette keeps its entries in step with its XML: entries added through the
		// viewer's operations are saved and loaded back with their creator, a removal keeps the
		// copied data and is undone to the same place.
		[Fact]
		public void GradientPaletteChangesSavedAndLoaded()
		{
			string folder = NewFolder();
			try
			{
				GradientPalette palette = new GradientPalette();
				palette.SourceUrl = new Url(Path.Combine(folder, "Test.mcgradpal"));
				TELTATRO.GradientEditorKit.PaletteViewer viewer = new TELTATRO.GradientEditorKit.PaletteViewer();
				viewer.InitPaletteView();
				viewer.PaletteView.Open(palette);
				TELTATRO.GradientEditorKit.PaletteFileEntry first = palette.GenerateNew();
				TELTATRO.GradientEditorKit.PaletteFileEntry second = palette.GenerateNew();
				Operation op = viewer.StartOperation("Add");
				op.AddChange(new TELTATRO.GradientEditorKit.InsertGradientPaletteChange(first));
				op.AddChange(new TELTATRO.GradientEditorKit.InsertGradientPaletteChange(second));
				op.Run();
				Assert.Equal(2, viewer.PaletteView.Table.Rows.Count);
				second.Gradient.SetProperty(new PropertyPath("attribute", "GradientMetaName"), "Second");
				palette.Save();

				GradientPalette loaded = new GradientPalette();
				loaded.Load(palette.SourceUrl);
				Assert.Equal(2, loaded.Gradients.Count);
				Assert.Equal("Second", loaded.Gradients[1].Name);
				Assert.Equal("Path", loaded.Gradients[1].Gradient.GetSourceAttribute("BackgroundType", null));
				Assert.Contains("@", loaded.Gradients[0].Gradient.GetSourceAttribute("GradientMetaCreator", null));

				first.Gradient.SetProperty(new PropertyPath("attribute", "GradientMetaName"), "First");
				viewer.PaletteView.Table.ClearSelection();
				viewer.PaletteView.Table.Rows[0].Selected = true;
				viewer.PaletteView.CopyTo(Pasteboard.Shared);
				op = viewer.StartOperation("Delete");
				op.AddChange(new TELTATRO.GradientEditorKit.RemoveGradientPaletteChange(first));
				op.Run();
				Assert.Same(second, palette.Gradients[0]);
				Assert.Contains("\"First\"", (string)Pasteboard.Shared.GetData(TELTATRO.ControlsKit.GradientPaletteInterchange.ClipboardFormat));
				Assert.Single(palette.Root.ChildNodes);
				viewer.OperationManager.Undo();
				Assert.Same(first, palette.Gradients[0]);
				Assert.Same(first.Gradient.Root, palette.Root.FirstChild);
				viewer.OperationManager.Undo();
				Assert.Empty(palette.Gradients);
				Assert.Equal(0, viewer.PaletteView.Table.Rows.Count);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// The palette viewer's list of palettes shows the palette opened, also one it did not
		// list before (a palette opened from a file or just made).
		[Fact]
		public void PaletteListShowsTheOpenedPalette()
		{
			string folder = NewFolder();
			WithOwnPalettesFolder(() =>
			{
				using (PaletteViewer viewer = new PaletteViewer())
				{
					viewer.Init();
					viewer.Run();
					System.Windows.Forms.ToolStripComboBox list = Strips(viewer).SelectMany(t => t.Items.OfType<System.Windows.Forms.ToolStripComboBox>()).Single();
					CommandRouter.UpdateUI(list.Owner);
					Assert.True(viewer.Open(new Url(WritePalette(folder, "A"))));
					CommandRouter.UpdateUI(list.Owner);
					Assert.Equal("Test", list.Text);
				}
			});
			Directory.Delete(folder, true);
		}

		// The texture browser lists the factory textures; one chosen there and applied to a
		// shape of the capture view fills it with its picture.
		[Fact]
		public void TextureFromTheBrowserFillsTheShape()
		{
			TELTATRO.GradientEditorKit.TextureView textures = new TELTATRO.GradientEditorKit.TextureView();
			textures.InitiateUpdate();
			System.Windows.Forms.DataGridViewRow[] rows = textures.Table.Rows.Cast<System.Windows.Forms.DataGridViewRow>().ToArray();
			Assert.Equal(new[] { "Checks.png", "Stripes.png" }, rows.Select(r => r.Cells["Name"].Value.ToString()).OrderBy(s => s));
			rows.Single(r => r.Cells["Name"].Value.ToString() == "Stripes.png").Selected = true;

			string path = Path.Combine(NewFolder(), "drawing.mcdraw");
			File.WriteAllText(path, "<fileProperties><ImageOverlay><Shapes><Shape Type=\"Rectangle\" X=\"0\" Y=\"0\" Width=\"40\" Height=\"40\" LineWidth=\"0\"/></Shapes></ImageOverlay></fileProperties>");
			TELTATRO.CaptureEditorKit.CaptureEditor editor = new TELTATRO.CaptureEditorKit.CaptureEditor();
			editor.Init();
			Assert.True(editor.Open(new Url(path)));
			TELTATRO.CaptureEditorKit.CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			view.SetSelection(view.Shapes[0]);
			view.ApplyTexture(textures.SelectedTexture);
			using (Bitmap bm = view.CreateBitmap())
			{
				Assert.Equal(Color.FromArgb(70, 110, 180).ToArgb(), bm.GetPixel(9, 9).ToArgb());
				Assert.Equal(Color.FromArgb(160, 190, 230).ToArgb(), bm.GetPixel(13, 9).ToArgb());
			}
		}

		// Add to Palette opens the palette opened last: the newest palette of the recent files
		// that the viewer keeps under its root editor, not the user palette.
		[Fact]
		public void AddToPaletteOpensTheLastPalette()
		{
			string first = NewFolder(), last = NewFolder();
			WithOwnPalettesFolder(() =>
			{
				using (PaletteViewer viewer = new PaletteViewer())
				{
					viewer.Init();
					viewer.Run();
					Assert.True(viewer.Open(new Url(WritePalette(first, "A"))));
					Assert.True(viewer.Open(new Url(WritePalette(last, "B"))));
					Assert.Equal(WritePalette(last, "B"), CapturePaletteInterchange.GetLastPalette(viewer).ToFileSystemPath());
				}
			});
			Directory.Delete(first, true);
			Directory.Delete(last, true);
		}

		static IEnumerable<System.Windows.Forms.ToolStrip> Strips(System.Windows.Forms.Control c)
		{
			foreach (System.Windows.Forms.Control child in c.Controls)
			{
				if (child is System.Windows.Forms.ToolStrip)
					yield return (System.Windows.Forms.ToolStrip)child;
				foreach (System.Windows.Forms.ToolStrip strip in Strips(child))
					yield return strip;
			}
		}

		// A gradient's settings it does not set show as what it is drawn with (a linear gradient
		// at 90 degrees), and the stop's position field shows its number.
		[Fact]
		public void GradientEditorShowsTheSettingsInForce()
		{
			string folder = NewFolder();
			try
			{
				string path = Path.Combine(folder, "Plain.mcgrad");
				File.WriteAllText(path, "<Gradient BackgroundType=\"Linear\" GradientBlend=\"Color\" GradientColors=\"0%:Red:0;50%:Lime:0.5;100%:Blue:1\"/>");
				TELTATRO.GradientEditorKit.GradientEditor editor = new TELTATRO.GradientEditorKit.GradientEditor();
				editor.PreInitAsComponent();
				editor.Init();
				editor.StartUpUrl = new Url(path);
				editor.Run();
				Dialog basic = editor.PropertiesDialog.FindPageOfType(typeof(TELTATRO.GradientEditorKit.GradientBasicDialogPage));
				Assert.Equal(90m, ((System.Windows.Forms.NumericUpDown)Find(basic, "sync_attribute_GradientAngle")).Value);
				Assert.True(Find(basic, "mColorPositionField").Controls.OfType<System.Windows.Forms.NumericUpDown>().Single().Width > 0);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
