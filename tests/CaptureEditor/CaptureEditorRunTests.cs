using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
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
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The editor driven as a user drives it: commands routed to the pane as the menus route them.
	public partial class CaptureEditorTests
	{
		static void Invoke(CaptureEditorPaneView view, Command command, object argument = null)
		{
			bool handled;
			Assert.True(CommandRouter.TryInvoke(view, null, command, argument ?? command.DefaultArgument, out handled));
		}

		static string Attr(Shape shape, string name)
		{
			return XmlNodeWrapper.GetAttributeString(shape.XmlSource, name, null);
		}

		// A toggle (bold, shadow) switches on, then off again: the handler reads which way from
		// the command's checked state.
		[Fact]
		public void ToggleCommandsSwitchBothWays()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			view.SetSelection(view.Shapes[0]);
			Invoke(view, new FormatTextBoldCommand());
			Assert.Equal("bold", Attr(view.Shapes[0], "FontWeight"));
			Invoke(view, new FormatTextBoldCommand());
			Assert.Equal("normal", Attr(view.Shapes[0], "FontWeight"));
			Invoke(view, new FormatEnableShadowCommand());
			Invoke(view, new FormatEnableShadowCommand());
			Assert.Equal("False", Attr(view.Shapes[0], "EnableShadow"));
		}

		// A shape drawn next takes the look set for its kind (Set Default Look's writes; the
		// command asks first) and the fill colour chosen last.
		[Fact]
		public void NewShapeTakesTheDefaultLook()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			view.SetSelection(view.Shapes[1]);
			using (Registry look = Shape.GetDefaultsRegistry(view.Shapes[1].XmlSource))
				look.Set("LineColor", "#00ff00");
			Invoke(view, new FormatBackColorCommand(), "#123456");
			try
			{
				Assert.True(view.OnCommand(new CommandContext(new EditNewOvalCommand(), null, null, false)));
				Mouse(view, "Down", 40, 50);
				Mouse(view, "Move", 80, 90);
				Mouse(view, "Up", 80, 90);
				Assert.Equal("#00ff00", Attr(view.Shapes[2], "LineColor"));
				Assert.Equal("#123456", Attr(view.Shapes[2], "BackgroundColor"));
			}
			finally
			{
				using (Registry look = Shape.GetDefaultsRegistry(view.Shapes[1].XmlSource))
					look.Set("LineColor", "");
				Registry.Shared.Set("Default/BackColor", "");
			}
		}

		// A copied shape pastes as that shape (not as a picture of it), even after another shape
		// was selected; ungrouping puts the shapes back in their stacking order.
		[Fact]
		public void CopyPasteAndUngroupKeepTheShapes()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			view.SetSelection(view.Shapes[0]);
			Invoke(view, new EditCopyCommand());
			view.SetSelection(view.Shapes[1]);
			Invoke(view, new EditPasteCommand());
			Assert.Equal(3, view.Shapes.Count);
			Assert.Equal("Rectangle", Attr(view.Shapes[2], "Type"));
			Assert.Equal("Hi", view.Shapes[2].PlainTextToEdit);

			view.SetSelection(view.Shapes.Cast<Shape>());
			Invoke(view, new EditShapeMakeGroupCommand());
			Assert.Single(view.Shapes.Cast<Shape>());
			Invoke(view, new EditShapeUngroupCommand());
			Assert.Equal(new[] { "Rectangle", "Oval", "Rectangle" }, view.Shapes.Cast<Shape>().Select(s => Attr(s, "Type")).ToArray());
			Assert.Equal(new[] { "A", "B", null }, view.Shapes.Cast<Shape>().Select(s => Attr(s, "Name")).ToArray());
		}

		// Arrange commands: the others line up on the primary shape, a shape centres on the
		// canvas and turns; one undo takes back each command.
		[Fact]
		public void AlignCentreAndRotate()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			view.SetSelection(view.Shapes.Cast<Shape>());
			Assert.Equal("B", Attr(view.SelectedShape, "Name"));
			Invoke(view, new EditRectangleSameRightCommand());
			Assert.Equal("140", Attr(view.Shapes[0], "X"));
			Invoke(view, new EditRectangleSameTopCommand());
			editor.OperationManager.Undo();
			Assert.Equal("140", Attr(view.Shapes[0], "X"));
			editor.OperationManager.Undo();
			Assert.Equal("10", Attr(view.Shapes[0], "X"));

			view.SetSelection(view.Shapes[1]);
			Invoke(view, new EditRectangleCenteredOnCanvasCommand());
			RectangleF r = view.Shapes[1].DefiningRectangle;
			Assert.Equal(view.DrawingSize.Width / 2f, r.X + r.Width / 2, 0);
			Invoke(view, new FormatRotate90ClockwiseCommand());
			Invoke(view, new FormatRotate90ClockwiseCommand());
			Assert.Equal("180", Attr(view.Shapes[1], "Rotate"));
			Invoke(view, new FormatRotateResetCommand());
			Assert.Null(Attr(view.Shapes[1], "Rotate"));
		}

		// The layers pane's depth commands set a layer's zIndex: the layer and its element move,
		// and undo moves them back.
		[Fact]
		public void LayerDepthMovesTheLayer()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			ShapeCollection first = view.Shapes;
			Run(view, new InsertLayerCaptureEditorChange(editor.Overlay.OwnerDocument.CreateElement("Shapes")));
			PropertyBag bag = new PropertyBag();
			bag["prop/zIndex"] = "1";
			Run(view, new PropertyChange(first, bag));
			Assert.Same(first, view.Collections[1]);
			Assert.Same(first.XmlSource, editor.Overlay.SelectNodes("Shapes")[1]);
			editor.OperationManager.Undo();
			Assert.Same(first, view.Collections[0]);
			Assert.Same(first.XmlSource, editor.Overlay.SelectNodes("Shapes")[0]);
		}

		// F2 opens the rich text editor on the shape's text; accepting writes the new text as the
		// shape's own, and undo gives the old text back.
		[Fact]
		public void InlineEditorEditsTheShapesText()
		{
			CaptureEditor editor = OpenDrawing(TwoShapes);
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			Shape a = view.Shapes[0];
			view.SetSelection(a);
			Invoke(view, new EditRenameCommand());
			InlineEditRichTextControl inline = view.Controls.OfType<InlineEditRichTextControl>().Single();
			Assert.Equal("Hi", inline.RichTextBox.Text);
			inline.RichTextBox.Text = "Hello";
			inline.Accept(true);
			Assert.Equal("Hello", a.PlainTextToEdit);
			Assert.Null(Attr(a, "innerRtf"));
			editor.OperationManager.Undo();
			Assert.Equal("Hi", a.XmlSource.InnerText);
		}

		// The embedded-shapes editor opens in the main window beside the capture, is found again
		// by its shape, and saving puts its shapes into the shape as one undoable change.
		[Fact]
		public void EmbeddedShapesEditorSavesIntoItsShape()
		{
			string path = Path.Combine(NewFolder(), "drawing.mcdraw");
			File.WriteAllText(path, TwoShapes);
			MdiEditor main = new MdiEditor();
			main.Init();
			main.Run();
			Url url = new Url(path);
			CaptureEditor outer = new CaptureEditor();
			url.Tag = outer;
			Assert.True(main.OpenContainedEditor(url));
			CaptureEditorPaneView view = outer.CaptureEditorPaneView;
			Shape a = view.Shapes[0];
			view.SetSelection(a);
			Assert.True(view.OnCommand(new CommandContext(new EditShapeEmbeddedShapesCommand(), null, null, false)));
			EmbeddedShapesCaptureEditor embedded = (EmbeddedShapesCaptureEditor)main.FindContainedEditorByTag(a);
			Assert.NotSame(outer, embedded);
			CaptureEditorPaneView inner = embedded.CaptureEditorPaneView;
			Run(inner, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(NewShapeNode(inner, "Oval", 1, 2)) }, null, InsertWhere.AfterTarget));
			Assert.True(embedded.Save());
			Assert.Equal("Oval", XmlNodeWrapper.GetAttributeString(a.XmlSource.SelectSingleNode("ImageOverlay/Shapes/Shape"), "Type", null));
			outer.OperationManager.Undo();
			Assert.Null(a.XmlSource.SelectSingleNode("ImageOverlay"));
		}

		// A blurred, shaded or gray rectangle shows the picture plain inside and the effect on the
		// picture around it; the saved picture keeps the picture's size.
		[Fact]
		public void PictureEffectsShowAroundTheirShape()
		{
			string folder = NewFolder();
			CaptureEditor editor = OpenEditor(NewPicture(folder, Color.Red));
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			XmlNode node = NewShapeNode(view, "Rectangle", 10, 10);
			XmlNodeWrapper.SetAttribute(node, "EnableGrayScaleEffect", "true");
			XmlNodeWrapper.SetAttribute(node, "LineWidth", "0");
			Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));
			string saved = Path.Combine(folder, "gray.png");
			Assert.True(editor.SaveTo(new Url(saved)));
			using (Bitmap bm = new Bitmap(saved))
			{
				Assert.Equal(new Size(60, 40), bm.Size);
				Assert.Equal(Color.Red.ToArgb(), bm.GetPixel(20, 15).ToArgb());
				Color outside = bm.GetPixel(50, 35);
				Assert.True(outside.R == outside.G && outside.G == outside.B, "gray around the shape: " + outside);
			}
		}

		// The drawing tools' line kinds are drawn: a split arrow from its Tail, Body and Head
		// points, a right-angle line through an elbow between its points.
		[Fact]
		public void SplitArrowsAndRightAngleLinesHaveTheirPoints()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes><Shape Type=\"SplitArrow\"><Tail X=\"10\" Y=\"20\"/><Body X=\"50\" Y=\"20\"/><Head X=\"50\" Y=\"60\"/></Shape>"
				+ "<Shape Type=\"Polyline\" LineType=\"Right-Angle\" Coordinates=\"0,0,40,30\"/></Shapes>");
			Shape split = Shape.CreateShape(doc.DocumentElement.FirstChild);
			Assert.Equal(new RectangleF(10, 20, 40, 40), split.DefiningRectangle);
			Shape line = Shape.CreateShape(doc.DocumentElement.LastChild);
			Assert.Contains(new PointF(40, 0), line.GraphicsPath.PathPoints);
		}

		// The handles of a selected callout (move with the tip anchored) and a cursor (edit its
		// trajectory) paint with their pictures.
		[Fact]
		public void SelectionHandlesPaint()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			foreach (string type in new[] { "Bubble", "Cursor" })
			{
				XmlNode node = NewShapeNode(view, type, 40, 40);
				XmlNodeWrapper.SetAttribute(node, "Width", 120);
				XmlNodeWrapper.SetAttribute(node, "Height", 80);
				Run(view, new InsertCaptureEditorChange(new List<Shape> { Shape.CreateShape(node) }, null, InsertWhere.AfterTarget));
			}
			MethodInfo paint = typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (Control handle in new Control[] { view.Controls.OfType<AnchorTipControl>().Single(), view.Controls.OfType<TrajectoryModeControl>().Single() })
			{
				view.SetSelection(view.Shapes[handle is AnchorTipControl ? 2 : 3]);
				using (Bitmap bm = new Bitmap(22, 22))
				{
					using (Graphics g = Graphics.FromImage(bm))
						paint.Invoke(handle, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 22, 22)) });
					// The gradient, and over it the picture (pixels unlike the gradient's row 1).
					Assert.Equal(Color.DarkGray.ToArgb(), bm.GetPixel(0, 0).ToArgb());
					Assert.Contains(Enumerable.Range(22, 22 * 18), i => bm.GetPixel(i % 22, i / 22) != bm.GetPixel(i % 22, 1));
				}
			}
		}

		// The shapes pane lists the current layer's shapes, the top one first.
		[Fact]
		public void ShapesPaneListsTheShapes()
		{
			CaptureEditorPaneView view = OpenDrawing(TwoShapes).CaptureEditorPaneView;
			ICaptureEditorView old = CapturePaletteInterchange.CurrentEditorView;
			CapturePaletteInterchange.CurrentEditorView = view;
			try
			{
				ShapeLayersPaneView pane = new ShapeLayersPaneView();
				pane.InitiateUpdate1();
				DataGridView grid = pane.Controls.OfType<DataGridView>().Single();
				Assert.Equal(new[] { "Oval", "Rectangle" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Type"].Value).ToArray());
			}
			finally
			{
				CapturePaletteInterchange.CurrentEditorView = old;
			}
		}
	}
}
