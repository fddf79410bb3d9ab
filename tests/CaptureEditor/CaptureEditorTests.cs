/*
 * Tests of the capture editor driven through its pane view. Drawings and pictures are written into
 * fresh temp folders, opened into a CaptureEditor, changed by operations, commands or simulated
 * mouse events, and then checked in the shapes, in the XML and again after undo or redo. The
 * helpers here build the inputs: TwoShapes, NewPicture and NewShapeNode. Run wraps a single change
 * in its own operation, so each change is one undo step. The same helpers, with Mouse and Click,
 * also serve the run tests in CaptureEditorRunTests.cs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlKit;
using Xunit;
using Selection = TELTATRO.MoviePlayerKit.Selection;

namespace Tests
{
	public partial class CaptureEditorTests
	{
		/// <summary>
		/// Each call creates a new uniquely named folder under the temp path, so tests that save
		/// fixed names like drawing.mcdraw, shot.png or copy.mcdraw never meet each other's files.
		/// </summary>
		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "capedit-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// One layer with two shapes. A is a 100x50 rectangle at 10,20 holding the text Hi; B is a
		/// 40x40 oval at 200,20. Other tests lean on these numbers. For example, SameRight lines A
		/// up with B's right edge, 200+40=240, so A's X becomes 240-100=140.
		/// </summary>
		const string TwoShapes = "<fileProperties><ImageOverlay><Shapes>"
			+ "<Shape Type=\"Rectangle\" Name=\"A\" X=\"10\" Y=\"20\" Width=\"100\" Height=\"50\">Hi</Shape>"
			+ "<Shape Type=\"Oval\" Name=\"B\" X=\"200\" Y=\"20\" Width=\"40\" Height=\"40\"/>"
			+ "</Shapes></ImageOverlay></fileProperties>";

		/// <summary>
		/// Init comes before Open here. The editor is neither Run nor shown, unlike
		/// CommandRoutingTests.ShownDrawing, so tests reach the pane view by direct calls rather
		/// than through strips.
		/// </summary>
		static CaptureEditor OpenEditor(string path)
		{
			CaptureEditor editor = new CaptureEditor();
			editor.Init();
			Assert.True(editor.Open(new Url(path)));
			return editor;
		}

		/// <summary>
		/// Every drawing gets its own folder, so the fixed file name drawing.mcdraw is safe to
		/// reuse.
		/// </summary>
		static CaptureEditor OpenDrawing(string xml)
		{
			string path = Path.Combine(NewFolder(), "drawing.mcdraw");
			File.WriteAllText(path, xml);
			return OpenEditor(path);
		}

		/// <summary>
		/// The file is always named shot.png, so callers give each picture its own folder. Tests
		/// check the 60x40 size and the solid colour at points such as 15,10 or 20,15.
		/// </summary>
		static string NewPicture(string folder, Color color)
		{
			string path = Path.Combine(folder, "shot.png");
			using (Bitmap bm = new Bitmap(60, 40))
			{
				using (Graphics g = Graphics.FromImage(bm))
					g.Clear(color);
				bm.Save(path, ImageFormat.Png);
			}
			return path;
		}

		/// <summary>
		/// The element is created in the layer's own document, so it can later be inserted there,
		/// but it is not yet attached. Width and height are fixed, so NewShapeNode(view, "Bubble",
		/// 30, 80) defines RectangleF(30, 80, 20, 10).
		/// </summary>
		static XmlNode NewShapeNode(CaptureEditorPaneView view, string type, int x, int y)
		{
			XmlNode node = view.Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
			XmlNodeWrapper.SetAttribute(node, "Type", type);
			XmlNodeWrapper.SetAttribute(node, "X", x);
			XmlNodeWrapper.SetAttribute(node, "Y", y);
			XmlNodeWrapper.SetAttribute(node, "Width", 20);
			XmlNodeWrapper.SetAttribute(node, "Height", 10);
			return node;
		}

		/// <summary>
		/// A single change run as its own operation, so one OperationManager.Undo takes the whole
		/// change back.
		/// </summary>
		static void Run(CaptureEditorPaneView view, Change change)
		{
			Operation op = view.StartOperation("Test");
			op.AddChange(change);
			op.Run();
		}

		/// <summary>
		/// Reads the Name of each direct Shape child in document order. A shape without a name
		/// reads as an empty string, so order checks still count it.
		/// </summary>
		static string[] Names(XmlNode shapes)
		{
			return shapes.SelectNodes("Shape").Cast<XmlNode>().Select(n => XmlNodeWrapper.GetAttributeString(n, "Name", "")).ToArray();
		}

		// A drawing opens into the layer's shapes, a shape added by an operation goes into the
		// document, and the saved file opens again with both.
		[Fact]
		public void DrawingOpensAndSavesWithItsShapes()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Assert.Equal(2, view.Shapes.Count);
			// DefiningRectangle is built from A's X, Y, Width and Height attributes: 10, 20, 100,
			// 50.
			Assert.Equal(new RectangleF(10, 20, 100, 50), view.Shapes[0].DefiningRectangle);

			XmlNode node = NewShapeNode(view, "Bubble", 30, 80);
			XmlNodeWrapper.SetAttribute(node, "Name", "C");
			// With no target, AfterTarget puts the new shape at the end of the layer, which is why
			// the names read A, B, C.
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));

			string saved = Path.Combine(NewFolder(), "copy.mcdraw");
			// SaveTo writes to a new url in another folder; reopening that file shows the inserted
			// shape C was written out, text and size included.
			Assert.True(editor.SaveTo(new Url(saved)));
			CaptureEditorPaneView reopened = OpenEditor(saved).CaptureEditorPaneView;
			Assert.Equal(new[] { "A", "B", "C" }, Names(reopened.Shapes.XmlSource));
			Assert.Equal("Hi", reopened.Shapes[0].XmlSource.InnerText);
			Assert.Equal(new RectangleF(30, 80, 20, 10), reopened.Shapes[2].DefiningRectangle);
		}

		// A picture saved with shapes is the rendered picture, and its side file keeps the shapes
		// and the original picture: opening it again gives the unannotated picture and the shapes.
		[Fact]
		public void PictureSavesRenderedWithSideFile()
		{
			string folder = NewFolder();
			CaptureEditor editor = OpenEditor(NewPicture(folder, Color.Red));
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Assert.Equal(new Size(60, 40), view.Image.Size);
			// A solid blue 20x10 rectangle at 5,5 covers x 5 to 25 and y 5 to 15. The pixel at
			// 15,10 therefore falls inside it in the rendered file.
			XmlNode node = NewShapeNode(view, "Rectangle", 5, 5);
			XmlNodeWrapper.SetAttribute(node, "BackgroundColor", "#0000ff");
			XmlNodeWrapper.SetAttribute(node, "BackgroundType", "Solid");
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));

			string saved = Path.Combine(folder, "annotated.png");
			Assert.True(editor.SaveTo(new Url(saved)));
			// The side file's name is the picture's path with .mcprop appended.
			Assert.True(File.Exists(saved + ".mcprop"));
			using (Bitmap rendered = new Bitmap(saved))
				Assert.Equal(Color.Blue.ToArgb(), rendered.GetPixel(15, 10).ToArgb());

			CaptureEditorPaneView reopened = OpenEditor(saved).CaptureEditorPaneView;
			Assert.Equal(1, reopened.Shapes.Count);
			// The reopened image is the unannotated red picture; the blue comes back only as the
			// one shape from the side file.
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)reopened.Image).GetPixel(15, 10).ToArgb());
		}

		// A picture opened into the editor of a drawing has the picture as its background shape.
		[Fact]
		public void PictureOpenedAfterADrawingIsTheBackground()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			Assert.True(editor.Open(new Url(NewPicture(NewFolder(), Color.Red))));
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			// The picture becomes both the image shape and the background shape, one and the same
			// object.
			Assert.Same(view.ImageShape, view.BackgroundShape);
		}

		// Insert, remove and move change the shapes and the XML together, and undo and redo
		// put both back; the moved shape's node returns to its layer.
		[Fact]
		public void ShapeChangesDoAndUndo()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			XmlNode layer = view.Shapes.XmlSource;

			XmlNode node = NewShapeNode(view, "Rectangle", 0, 0);
			XmlNodeWrapper.SetAttribute(node, "Name", "C");
			// The inserted shape becomes the selection, as the check on C's name shows.
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));
			Assert.Equal(new[] { "A", "B", "C" }, Names(layer));
			Assert.Equal("C", view.SelectedShape.XmlSource.Attributes["Name"].Value);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B" }, Names(layer));
			Assert.Equal(2, view.Shapes.Count);
			editor.OperationManager.Redo();
			Assert.Equal(3, view.Shapes.Count);

			// Removing A moves the selection to the next shape, B.
			Run(view, new RemoveCaptureEditorChange(view.Shapes[0].XmlSource));
			Assert.Equal(new[] { "B", "C" }, Names(layer));
			Assert.Equal("B", view.SelectedShape.XmlSource.Attributes["Name"].Value);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Names(layer));
			Assert.Equal("A", view.Shapes[0].XmlSource.Attributes["Name"].Value);

			Shape c = view.Shapes[2];
			// Moving C before A puts it first in both the XML and the collection, keeping the same
			// Shape object.
			Run(view, new MoveCaptureEditorChange(c, view.Shapes[0], InsertWhere.Before));
			Assert.Equal(new[] { "C", "A", "B" }, Names(layer));
			Assert.Same(c, view.Shapes[0]);
			editor.OperationManager.Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Names(layer));
			// After undo, C's original node is back under the same layer element, and the same
			// Shape object sits at index 2, so nothing was recreated.
			Assert.Same(layer, c.XmlSource.ParentNode);
			Assert.Same(c, view.Shapes[2]);
		}

		// A palette's texture goes onto the selected shape, undoably; a loop (a line) takes neither
		// a texture nor a gradient.
		[Fact]
		public void TextureAppliesToTheSelectedShape()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			view.SetSelection(view.Shapes[0]);
			// A plain rectangle accepts gradients; the loop inserted below does not.
			Assert.True(view.CanApplyGradient);
			// The first url is what the shape records as its texture style, Paper.png; the second
			// is a file path in a fresh folder.
			view.ApplyTexture(new FillStyle(new Url("Paper.png"), new Url(Path.Combine(NewFolder(), "Paper.png"))));
			Assert.Equal("SystemTexture", Attr(view.Shapes[0], "BackgroundType"));
			Assert.Equal("Paper.png", Attr(view.Shapes[0], "BackgroundSystemTextureStyle"));
			// Only the selected shape is touched; B keeps no BackgroundType at all.
			Assert.Null(Attr(view.Shapes[1], "BackgroundType"));
			editor.OperationManager.Undo();
			Assert.Null(Attr(view.Shapes[0], "BackgroundSystemTextureStyle"));

			XmlNode loop = NewShapeNode(view, "Loop", 0, 0);
			// The insert selects the new loop, so the CanApply checks below answer for the loop.
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(loop) }, null, InsertWhere.AfterTarget));
			Assert.False(view.CanApplyGradient);
			Assert.False(view.CanApplyTexture);
		}

		// A shape taken from a palette (029's double-click) goes in at 20,20 and is selected.
		[Fact]
		public void ShapeFromAPaletteIsAdded()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			// The X and Y of 300,300 in the markup are not kept; the shape is placed at 20,20.
			view.AddFromPalette("<Shape Type=\"Star\" Name=\"P\" X=\"300\" Y=\"300\" Width=\"30\" Height=\"30\"/>");
			Assert.Equal(3, view.Shapes.Count);
			Assert.Equal("Star", Attr(view.SelectedShape, "Type"));
			Assert.Equal(new PointF(20, 20), view.SelectedShape.DefiningRectangle.Location);
			editor.OperationManager.Undo();
			Assert.Equal(2, view.Shapes.Count);
		}

		// Printing tiles a drawing larger than the page over several pages, or scales it onto one.
		[Fact]
		public void PrintTilesOrScalesToThePage()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			Size size = editor.CaptureEditorPaneView.DrawingSize;
			Rectangle page = editor.GetInnerPrintPage();
			// Ceiling division counts pages across times pages down. For example, a 500-wide
			// drawing on a 300-wide page needs (500+299)/300 = 2 pages across.
			int tiles = ((size.Width + page.Width - 1) / page.Width) * ((size.Height + page.Height - 1) / page.Height);
			Assert.True(tiles > 1, size + " on " + page);
			// NewPrintDocument is non-public, so it is reached by reflection; each loop pass
			// builds a fresh document after ScaleToPage is set.
			MethodInfo newDocument = typeof(Editor).GetMethod("NewPrintDocument", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (bool scale in new[] { false, true })
			{
				editor.ScaleToPage = scale;
				using (System.Drawing.Printing.PrintDocument doc = (System.Drawing.Printing.PrintDocument)newDocument.Invoke(editor, null))
				{
					// The preview controller renders pages into memory with no printer, and
					// GetPreviewPageInfo holds one entry per printed page.
					System.Drawing.Printing.PreviewPrintController preview = new System.Drawing.Printing.PreviewPrintController();
					doc.PrintController = preview;
					doc.Print();
					Assert.Equal(scale ? 1 : tiles, preview.GetPreviewPageInfo().Length);
				}
			}
		}

		// A new layer goes into the document and becomes current; removing a layer takes its
		// element away, and undo puts each back where it was.
		[Fact]
		public void LayerChangesDoAndUndo()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			XmlNode overlay = editor.Overlay;
			ShapeCollection first = view.Shapes;

			// An empty Shapes element is inserted as a new layer; it becomes current, so
			// view.Shapes is no longer the first layer.
			Run(view, new InsertLayerCaptureEditorChange(overlay.OwnerDocument.CreateElement("Shapes")));
			Assert.Equal(2, view.Collections.Count);
			Assert.Equal(2, overlay.SelectNodes("Shapes").Count);
			Assert.NotSame(first, view.Shapes);
			editor.OperationManager.Undo();
			Assert.Single(view.Collections);
			Assert.Single(overlay.SelectNodes("Shapes").Cast<XmlNode>());
			editor.OperationManager.Redo();
			Assert.Equal(2, overlay.SelectNodes("Shapes").Count);

			// Selecting the layer itself, not its shapes, before removing it.
			view.SetSelection(first);
			Run(view, new RemoveLayerCaptureEditorChange(first));
			Assert.Single(view.Collections);
			// Removing the only shape layer leaves no Shape element anywhere under the overlay.
			Assert.Empty(overlay.SelectNodes("Shapes/Shape").Cast<XmlNode>());
			editor.OperationManager.Undo();
			// Undo restores the same collection object, as current layer too, and its original
			// element as the first Shapes node.
			Assert.Same(first, view.Collections[0]);
			Assert.Same(first, view.Shapes);
			Assert.Same(first.XmlSource, overlay.SelectSingleNode("Shapes"));
			Assert.Equal(new[] { "A", "B" }, Names(first.XmlSource));
		}

		// Recapturing puts the new picture and screen rectangle in place; undo gives back the old
		// ones and the view's ownership of its picture.
		[Fact]
		public void RecaptureDoAndUndo()
		{
			string folder = NewFolder();
			CaptureEditor editor = OpenEditor(NewPicture(folder, Color.Red));
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Image old = view.Image;
			// The view owns the picture it opened itself.
			Assert.True(view.OwnsImage);
			Bitmap fresh = new Bitmap(30, 20);

			// The arguments are the old image and screen rectangle, then the new image and
			// rectangle; the 30x20 bitmap is placed at 5,6.
			Run(view, new RecaptureCaptureEditorChange(old, new Rectangle(0, 0, 60, 40), fresh, new Rectangle(5, 6, 30, 20)));
			Assert.Same(fresh, view.Image);
			Assert.Equal("5,6,30,20", XmlNodeWrapper.GetAttributeString(editor.Overlay, "ScreenRectangle", null));
			// After the recapture, the view counts one new original image and no longer owns the
			// image it shows; undo reverses both.
			Assert.Equal(1, view.NewOriginalImageCount);
			Assert.False(view.OwnsImage);

			editor.OperationManager.Undo();
			Assert.Same(old, view.Image);
			Assert.Equal("0,0,60,40", XmlNodeWrapper.GetAttributeString(editor.Overlay, "ScreenRectangle", null));
			Assert.Equal(0, view.NewOriginalImageCount);
			Assert.True(view.OwnsImage);
		}

		// Applying a profile stamps the overlay and brings in its layer (the view reloads it);
		// detaching removes the stamps; each undo restores what was there.
		[Fact]
		public void ProfileApplyAndDetachDoAndUndo()
		{
			string folder = NewFolder();
			ProfileFile profile = new ProfileFile();
			// The profile carries one layer holding a single bubble with the text Logo.
			profile.Root.AppendChild(profile.Root.OwnerDocument.CreateElement("Shapes")).InnerXml = "<Shape Type=\"Bubble\" X=\"1\" Y=\"1\">Logo</Shape>";
			profile.SourceUrl = new Url(Path.Combine(folder, "Web.capro"));
			// The profile is saved to Web.capro in a fresh folder, and the overlay's Profile
			// attribute is expected to name that url.
			profile.Save();

			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			XmlNode overlay = editor.Overlay;
			// The profile's layer is added beside the drawing's own, giving two collections. A
			// PendingReload of zero shows the view already reloaded within the operation.
			Run(view, new ApplyProfileChange(overlay, profile, ProfileShapesApplicationMode.ReplaceOnTop));
			Assert.Equal(profile.SourceUrl.ToString(), XmlNodeWrapper.GetAttributeString(overlay, "Profile", null));
			Assert.Equal(2, view.Collections.Count);
			Assert.Equal(0, view.PendingReload);

			Run(view, new DetachProfileChange(overlay));
			Assert.Null(XmlNodeWrapper.GetAttributeString(overlay, "Profile", null));
			Assert.Null(XmlNodeWrapper.GetAttributeString(overlay, "ProfileHash", null));
			// Detaching strips Profile from the overlay and from every descendant, not just from
			// the root.
			Assert.Empty(XmlNodeWrapper.LookupDescendantsWithAttribute(overlay, null, "Profile", null).Cast<XmlNode>());
			editor.OperationManager.Undo();
			Assert.Equal(profile.SourceUrl.ToString(), XmlNodeWrapper.GetAttributeString(overlay, "Profile", null));
			Assert.NotNull(XmlNodeWrapper.GetAttributeString(overlay, "ProfileHash", null));

			// The second undo takes back the apply: a single layer again, holding A and B.
			editor.OperationManager.Undo();
			Assert.Null(XmlNodeWrapper.GetAttributeString(overlay, "Profile", null));
			Assert.Single(view.Collections);
			Assert.Equal(new[] { "A", "B" }, Names(view.Shapes.XmlSource));
		}

		// A layer brought in by an earlier profile keeps its own profile when a detach is undone.
		[Fact]
		public void DetachUndoGivesEachLayerItsOwnProfile()
		{
			// The overlay and its layer carry different profiles, New.capro and Old.capro.
			CaptureEditor editor = OpenDrawing("<fileProperties><ImageOverlay Profile=\"New.capro\"><Shapes Profile=\"Old.capro\">"
				+ "<Shape Type=\"Rectangle\" Name=\"A\" X=\"10\" Y=\"20\" Width=\"100\" Height=\"50\"/></Shapes></ImageOverlay></fileProperties>");
			XmlNode layer = editor.Overlay.SelectSingleNode("Shapes");
			Run(editor.CaptureEditorPaneView, new DetachProfileChange(editor.Overlay));
			Assert.Null(XmlNodeWrapper.GetAttributeString(layer, "Profile", null));
			editor.OperationManager.Undo();
			// Undo gives the layer back its own value, Old.capro, not the overlay's.
			Assert.Equal("Old.capro", XmlNodeWrapper.GetAttributeString(layer, "Profile", null));
		}

		// Ignoring a word (one, or a new list) drops it from the shapes' spelling errors and keeps
		// the list in the overlay; adding it to the dictionary saves it there. Undo takes each
		// back and has the shapes checked again.
		[Fact]
		public void DictionaryChangesDoAndUndo()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Shape shape = view.Shapes[0];
			// Each call builds a fresh list with one error, Hii at offset 0, and marks the shape
			// as checked. Every step thus starts from a known state, and the returned list lets
			// the test see entries removed from it in place.
			Func<SpellErrorList> errors = () =>
			{
				SpellErrorList list = new SpellErrorList();
				list.Add(new SpellError("Hii", 0, "en", view.DictionaryManager));
				shape.SpellErrors = list;
				shape.SpellChecked = true;
				return list;
			};
			// The manager is set before the lambda first runs, so each SpellError refers to this
			// manager.
			view.DictionaryManager = new SpellDictionaryManager();

			SpellErrorList found = errors();
			Run(view, new IgnoreWordTextChange("Hii"));
			// The ignore change empties the shape's existing list in place rather than replacing
			// it.
			Assert.Empty(found);
			Assert.Equal("Hii", XmlNodeWrapper.GetAttributeString(view.Root, "ignoredWords", null));
			editor.OperationManager.Undo();
			Assert.Null(XmlNodeWrapper.GetAttributeString(view.Root, "ignoredWords", null));
			// Undo clears the errors and resets the ignored set, which leaves the shape to be
			// checked again.
			Assert.Null(shape.SpellErrors);
			Assert.False(view.IgnoredWords.ContainsKey("Hii"));

			errors();
			// The constructor takes a semicolon-separated word list, here the two words Foo and
			// Bar.
			Run(view, new IgnoreWordsTextChange(new IgnoredWordsDictionary("Foo;Bar")));
			Assert.True(view.IgnoredWords.ContainsKey("Bar"));
			Assert.Null(shape.SpellErrors);
			editor.OperationManager.Undo();
			Assert.False(view.IgnoredWords.ContainsKey("Bar"));

			// A random language code gives a new dictionary file of its own, which the finally
			// block deletes.
			string language = "zz-" + Guid.NewGuid().ToString("N").Substring(0, 6);
			SpellDictionary dictionary = view.DictionaryManager.Get(language);
			try
			{
				found = errors();
				Run(view, new AddToDictionaryTextChange("Hii", language));
				Assert.Empty(found);
				// Adding a word writes it to the dictionary's file at once, and undo removes it
				// from both the dictionary and the file.
				Assert.Contains("Hii", File.ReadAllText(dictionary.SourceUrl.ToFileSystemPath()));
				editor.OperationManager.Undo();
				Assert.False(dictionary.Contains("Hii"));
				Assert.DoesNotContain("Hii", File.ReadAllText(dictionary.SourceUrl.ToFileSystemPath()));
				Assert.Null(shape.SpellErrors);
			}
			finally
			{
				File.Delete(dictionary.SourceUrl.ToFileSystemPath());
			}
		}

		// A mouse event at a point of the picture (shape coordinates).
		static void Mouse(CaptureEditorPaneView view, string what, int x, int y)
		{
			// FromShapePoint turns picture coordinates into control coordinates, so tests give
			// positions in the drawing's terms.
			Point p = view.FromShapePoint(new Point(x, y));
			// OnMouseDown, OnMouseMove and OnMouseUp are protected members of Control, so they are
			// invoked by reflection and reach the view's overrides.
			MethodInfo m = typeof(Control).GetMethod("OnMouse" + what, BindingFlags.Instance | BindingFlags.NonPublic);
			// A left-button event with a click count of one and no wheel delta.
			m.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
		}

		/// <summary>
		/// Down and up at the same point with no move between them, so no drag takes place.
		/// </summary>
		static void Click(CaptureEditorPaneView view, int x, int y)
		{
			Mouse(view, "Down", x, y);
			Mouse(view, "Up", x, y);
		}

		// Each new-shape command puts the pane in its mode, and the mouse then draws that kind of
		// shape: a dragged rectangle, or clicked points for the line kinds (a second click on the
		// last point ends a polygon or polyline). The pane is back in select mode afterwards.
		[Fact]
		public void MouseDrawsEachShapeKind()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			Assert.Equal(MouseMode.Select, view.Mode);
			// The variants of the rectangle command all draw the Rectangle type and differ only in
			// effect attributes.
			var dragged = new Dictionary<Command, string> {
				{ new EditNewBubbleCommand(), "Bubble" }, { new EditNewAnnotationCommand(), "Annotation" }, { new EditNewLoopCommand(), "Loop" },
				{ new EditNewButtonCommand(), "Button" }, { new EditNewRolloverCaptionCommand(), "RolloverCaption" },
				{ new EditNewInputHintCaptionCommand(), "InputHintCaption" }, { new EditNewInputSuccessCaptionCommand(), "InputSuccessCaption" },
				{ new EditNewInputFailureCaptionCommand(), "InputFailureCaption" }, { new EditNewInputBoxCommand(), "InputBox" },
				{ new EditNewTypingBoxCommand(), "TypingBox" }, { new EditNewCursorCommand(), "Cursor" }, { new EditNewOvalCommand(), "Oval" },
				{ new EditNewQuadrilateralCommand(), "Quadrilateral" }, { new EditNewXagonCommand(), "Xagon" }, { new EditNewTriangleCommand(), "Triangle" },
				{ new EditNewArrowBoxCommand(), "ArrowBox" }, { new EditNewCloudCommand(), "Cloud" }, { new EditNewStarCommand(), "Star" },
				{ new EditNewRectangleCommand(), "Rectangle" }, { new EditNewRectangleBlurredCommand(), "Rectangle" },
				{ new EditNewRectangleBlurredInsideCommand(), "Rectangle" }, { new EditNewRectangleShadedCommand(), "Rectangle" },
				{ new EditNewRectangleGrayScaledCommand(), "Rectangle" }, { new EditNewRectangleZoomedCommand(), "Rectangle" } };
			foreach (KeyValuePair<Command, string> kind in dragged)
			{
				int count = view.Shapes.Count;
				Assert.True(view.OnCommand(new CommandContext(kind.Key, null, null, false)));
				Assert.NotEqual(MouseMode.Select, view.Mode);
				Mouse(view, "Down", 40, 50);
				Mouse(view, "Move", 80, 90);
				// Dragging from 40,50 to 80,90 gives X=40 and Y=50 with a width and height of
				// 80-40=40, checked as "40,50,40,40".
				Mouse(view, "Up", 80, 90);
				Assert.Equal(count + 1, view.Shapes.Count);
				XmlNode node = view.Shapes[count].XmlSource;
				Assert.Equal(kind.Value, XmlNodeWrapper.GetAttributeString(node, "Type", null));
				Assert.Equal("40,50,40,40", string.Join(",", new[] { "X", "Y", "Width", "Height" }.Select(a => XmlNodeWrapper.GetAttributeString(node, a, null))));
				Assert.Equal(MouseMode.Select, view.Mode);
			}
			Assert.Equal("true", XmlNodeWrapper.GetAttributeString(view.Shapes[view.Shapes.Count - 1].XmlSource, "EnableZoomEffect", null));

			var clicked = new Dictionary<Command, string> {
				{ new EditNewPolygonCommand(), "Polygon" }, { new EditNewPolylineCommand(), "Polyline" }, { new EditNewPolylineCurvedCommand(), "Polyline" },
				{ new EditNewPolylineZigZagCommand(), "Polyline" }, { new EditNewLineCommand(), "Polyline" },
				{ new EditNewArrowCommand(), "Arrow" }, { new EditNewSplitArrowCommand(), "SplitArrow" } };
			foreach (KeyValuePair<Command, string> kind in clicked)
			{
				int count = view.Shapes.Count;
				Assert.True(view.OnCommand(new CommandContext(kind.Key, null, null, false)));
				// Kinds that end after two points finish here. Others take a third point at
				// 130,370, and if the shape is still open, a second click on that same last point
				// ends it.
				Click(view, 10, 290);
				Click(view, 70, 300);
				if (view.Shapes.Count == count)
					Click(view, 130, 370);
				if (view.Shapes.Count == count)
					Click(view, 130, 370);
				Assert.Equal(count + 1, view.Shapes.Count);
				XmlNode node = view.Shapes[count].XmlSource;
				Assert.Equal(kind.Value, XmlNodeWrapper.GetAttributeString(node, "Type", null));
				// The fallback value lets kinds stored without a Coordinates attribute, such as
				// the arrows, pass this check.
				Assert.StartsWith("10,290,70,300", XmlNodeWrapper.GetAttributeString(node, "Coordinates", "10,290,70,300"));
				Assert.Equal(MouseMode.Select, view.Mode);
			}
			// Counting back from the end of the seven clicked kinds: Count-1 is the split arrow,
			// Count-3 the line, which ended after two points, and Count-5 the curved polyline. The
			// split arrow's Head takes the third click's X, 130.
			Assert.Equal("curve", XmlNodeWrapper.GetAttributeString(view.Shapes[view.Shapes.Count - 5].XmlSource, "LineType", null).ToLowerInvariant());
			Assert.Equal("10,290,70,300", XmlNodeWrapper.GetAttributeString(view.Shapes[view.Shapes.Count - 3].XmlSource, "Coordinates", null));
			Assert.Equal("130", XmlNodeWrapper.GetAttributeString(view.Shapes[view.Shapes.Count - 1].XmlSource.SelectSingleNode("Head"), "X", null));
		}

		// In select mode the shape under the mouse is hot; a drag over empty space selects the shapes inside the band; a drag on a
		// shape moves the selection, a drag on a handle resizes the shape, each as one undo step.
		[Fact]
		public void MouseSelectsMovesAndResizes()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Shape a = view.Shapes[0], b = view.Shapes[1];
			// The point 50,40 lies inside A, which spans 10 to 110 across and 20 to 70 down.
			Mouse(view, "Move", 50, 40);
			Assert.Same(a, view.HotShape);

			// The drag starts on empty space at 2,2. The band up to 140,90 encloses A but not B,
			// which starts at 200; widening it to 290,90 takes in B too.
			Mouse(view, "Down", 2, 2);
			Mouse(view, "Move", 140, 90);
			Assert.Equal(new[] { a }, view.Selection.ToArray());
			Mouse(view, "Move", 290, 90);
			Mouse(view, "Up", 290, 90);
			Assert.Equal(2, view.Selection.Count);
			// A click on empty space at 490,290 clears the selection.
			Click(view, 490, 290);
			Assert.True(view.Selection.IsEmpty);

			// Pressing on A selects it. Two moves add up to 20,20, so A lands at 30,40, and B,
			// which is not selected, stays put.
			Mouse(view, "Down", 50, 40);
			Assert.Same(a, view.SelectedShape);
			Mouse(view, "Move", 60, 50);
			Mouse(view, "Move", 70, 60);
			Mouse(view, "Up", 70, 60);
			Assert.Equal(new RectangleF(30, 40, 100, 50), view.Shapes[0].DefiningRectangle);
			Assert.Equal(new RectangleF(200, 20, 40, 40), b.DefiningRectangle);

			// The point 130,90 is A's bottom-right corner after the move (30+100, 40+50), so this
			// drag resizes. Moving by 20,10 gives a size of 120x60.
			Mouse(view, "Down", 130, 90);
			Mouse(view, "Move", 150, 100);
			Mouse(view, "Up", 150, 100);
			Assert.Equal(new RectangleF(30, 40, 120, 60), view.Shapes[0].DefiningRectangle);
			// Two undos: the first takes back the resize, the second the move.
			editor.OperationManager.Undo();
			editor.OperationManager.Undo();
			Assert.Equal(new RectangleF(10, 20, 100, 50), view.Shapes[0].DefiningRectangle);
		}

		// Cropping records the crop on the picture and shifts the shapes by what was cut off on
		// the left and top, except along a side they are anchored to; undo restores all.
		// The connector page (B4Author edition) shows a line's jumping setting and keeps the
		// user's change.
		[Fact]
		public void ConnectionsPageEditsJumping()
		{
			Shape line = Shape.CreateShape("<Shape Type=\"Polyline\" Coordinates=\"0,0,50,50\" EnableJumping=\"true\"/>");
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				ConnectionsDialogPage page = new ConnectionsDialogPage();
				// The dialog works on a selection of just this one line.
				dialog.PropertyBag = new LazyPropertyBag(new Selection(line));
				dialog.AddPage(page);
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();
				// The control named sync_ndattribute_EnableJumping pairs with the property path
				// ("ndattribute", "EnableJumping") read below.
				ComboBox jumping = (ComboBox)page.Controls.Find("sync_ndattribute_EnableJumping", true)[0];
				// The stored "true" shows as Yes; choosing No is written back as "false".
				Assert.Equal("Yes", jumping.Text);
				jumping.SelectedIndex = jumping.FindStringExact("No");
				Assert.True(dialog.TryAcceptInput());
				Assert.Equal("false", dialog.NewPropertyBag.GetString(new PropertyPath("ndattribute", "EnableJumping")));
				dialog.Close();
			}
		}

		// The properties dialog of each shape kind opens with its pages and takes their input.
		[Fact]
		public void PropertiesDialogOfEachShapeKind()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			MethodInfo load = typeof(CaptureEditorPaneView).GetMethod("LoadPropertiesDialog", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(PropertiesDialog), typeof(Selection) }, null);
			foreach (string type in new[] { "Rectangle", "Oval", "SemiOval", "Pie", "Bubble", "Annotation", "Cloud", "Loop", "Quadrilateral", "ArrowBox",
				"Xagon", "Triangle", "Star", "Polygon", "Polyline", "Arrow", "SplitArrow", "Button", "InputBox", "TypingBox", "RolloverCaption",
				"InputHintCaption", "Cursor", "Animation", "Image", "FlowChart" })
			{
				XmlNode node = NewShapeNode(view, type, 10, 10);
				// Coordinates are given to every kind, so the point-based kinds get three points:
				// 0,0, then 50,50, then 0,50.
				XmlNodeWrapper.SetAttribute(node, "Coordinates", "0,0,50,50,0,50");
				// The insert selects the new shape, so the dialog opens on that shape alone.
				Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));
				// as the properties command opens it
				view.DialogSelection = view.Selection;
				using (PropertiesDialog dialog = new PropertiesDialog())
				{
					dialog.Caller = view;
					dialog.PropertyBag = new LazyPropertyBag(view.Selection);
					// LoadPropertiesDialog is non-public; its overload is picked by the parameter
					// types PropertiesDialog and Selection.
					load.Invoke(view, new object[] { dialog, view.Selection });
					dialog.Show();
					System.Windows.Forms.Application.DoEvents();
					// The type name is passed as the failure message, so a failing run names its
					// shape kind.
					Assert.True(dialog.TryAcceptInput(), type);
					dialog.Close();
				}
			}
		}

		[Fact]
		public void CropShiftsUnanchoredShapes()
		{
			string folder = NewFolder();
			CaptureEditor editor = OpenEditor(NewPicture(folder, Color.Red));
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			// Two identical 20x10 rectangles at 30,20; only the second is anchored, to the left
			// side.
			XmlNode free = NewShapeNode(view, "Rectangle", 30, 20);
			XmlNode anchored = NewShapeNode(view, "Rectangle", 30, 20);
			XmlNodeWrapper.SetAttribute(anchored, "Anchors", "Left");
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(free), Shape.CreateShape(anchored) }, null, InsertWhere.AfterTarget));

			Assert.True(view.OnCommand(new CommandContext(new FileCropModeCommand(), null, null, false)));
			Assert.Equal(MouseMode.Crop, view.Mode);
			CropControl crop = view.Controls.OfType<CropControl>().Single();
			// Crop mode starts with the whole 60x40 picture as its rectangle.
			Assert.Equal(new Rectangle(0, 0, 60, 40), crop.Rectangle);
			// The new rectangle cuts 10 pixels off the left and 5 off the top.
			crop.Rectangle = new Rectangle(10, 5, 40, 30);
			Assert.True(view.OnCommand(new CommandContext(new FileSaveAndExitCropModeCommand(), null, null, false)));

			Assert.Equal(MouseMode.Select, view.Mode);
			Assert.Equal(new Rectangle(10, 5, 40, 30), view.ImageShape.Style.ImageScaleCropRectangle);
			Assert.True(view.ImageShape.Style.ImageScaleCropEnabled);
			// The free shape moves by both cuts, from 30,20 to 20,15. The left-anchored one keeps
			// X=30 and only its Y shifts to 15.
			Assert.Equal(new RectangleF(20, 15, 20, 10), view.Shapes[0].DefiningRectangle);
			Assert.Equal(new RectangleF(30, 15, 20, 10), view.Shapes[1].DefiningRectangle);

			editor.OperationManager.Undo();
			Assert.False(view.ImageShape.Style.ImageScaleCropEnabled);
			// One undo clears the crop and puts the free shape back at 30,20.
			Assert.Equal(new RectangleF(30, 20, 20, 10), view.Shapes[0].DefiningRectangle);
		}
	

		// The results of Save to Targets show the first picture saved.
		[Fact]
		public void SaveTargetsResultsShowTheFirstPicture()
		{
			string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (Bitmap bm = new Bitmap(10, 10))
				bm.Save(png);
			IUrl opened = null;
			using (SaveTargetsResultDialog dialog = new SaveTargetsResultDialog(new Dictionary<IUrl, IUrl> { { new Url("/Web.target"), new Url(png) } }))
			using (Timer timer = new Timer { Interval = 50 })
			{
				// Every 50 ms the tick checks the dialog; it waits until the dialog is visible and
				// its private mImageViewer field, read by reflection, holds an editor. It then
				// stops itself, records the viewer's url and closes the dialog.
				timer.Tick += delegate
				{
					Editor viewer = (Editor)typeof(SaveTargetsResultDialog).GetField("mImageViewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
					if (!dialog.Visible || viewer == null)
						return;
					timer.Stop();
					opened = viewer.CurrentUrl;
					dialog.CloseDialog(DialogResult.Cancel);
				};
				timer.Start();
				bool ran;
				// The timer does the checking and closing while dialog.Run is in progress.
				// Wrapping the call in CloseMessageBoxes also asserts that no message box
				// appeared.
				Assert.Equal(0, DialogTests.CloseMessageBoxes(() => { dialog.Run(this); return true; }, out ran));
			}
			File.Delete(png);
			// The map sends the target to the saved picture, and the viewer is expected to have
			// opened that picture's path.
			Assert.Equal(png, opened.ToFileSystemPath());
		}
	}
}
