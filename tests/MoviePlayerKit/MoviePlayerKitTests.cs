using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CompressionKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	public class MoviePlayerKitTests
	{
		static XmlNode Node(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes>" + xml + "</Shapes>");
			return doc.DocumentElement.FirstChild;
		}

		// The dialog pages' kinds: iattribute (a button's action, a frame's transition) is the
		// shape's own value or the nearest enclosing element's, nattribute only its own; both are
		// written to the shape. A selection's PrimaryShapeOuterXml is its primary shape's, also
		// when the shapes differ (the animation preview of a mixed selection).
		[Fact]
		public void DialogPathKindsReadAndWriteTheShape()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<MimicMovie Transition=\"fade\"><Frames><Frame><Shapes><Shapes><Shape Type=\"Button\" Action=\"next\"/><Shape Type=\"Oval\"/></Shapes></Shapes></Frame></Frames></MimicMovie>");
			XmlNode frame = doc.SelectSingleNode("//Frame");
			XmlNodeList nodes = frame.SelectNodes(".//Shape");
			Shape button = Shape.CreateShape(nodes[0]);
			Assert.Equal("next", button.TryGetProperty(new PropertyPath("iattribute", "Action"), null));
			button.SetProperty(new PropertyPath("iattribute", "Action"), "prev");
			Assert.Equal("prev", nodes[0].Attributes["Action"].Value);
			MovieAlterEgoShape alter = new MovieAlterEgoShape(frame);
			Assert.Equal("fade", alter.TryGetProperty(new PropertyPath("iattribute", "Transition"), null));
			Assert.Null(alter.TryGetProperty(new PropertyPath("nattribute", "Transition"), null));
			alter.SetProperty(new PropertyPath("nattribute", "Transition"), "wipe");
			Assert.Equal("wipe", frame.Attributes["Transition"].Value);

			Selection both = new Selection(button);
			both.Add(Shape.CreateShape(nodes[1]));
			Assert.Equal(both.PrimaryShape.XmlSource.OuterXml, both.TryGetProperty(new PropertyPath("prop", "PrimaryShapeOuterXml"), null));
		}

		// A kind's SetDefaults fills only what the node lacks, and CreateShape picks the kind by Type.
		[Fact]
		public void BubbleDefaultsAndKind()
		{
			XmlNode n = Node("<Shape Type=\"Bubble\" Width=\"300\"/>");
			BubbleShape.SetDefaults(n);
			Assert.Equal("300", n.Attributes["Width"].Value);
			Assert.NotNull(n.Attributes["TipX"]);
			Assert.NotNull(n.Attributes["BackgroundColor"]);
			Assert.IsType<BubbleShape>(Shape.CreateShape(n));
			Assert.IsType<PolylinePolygonShape>(Shape.CreateShape(Node("<Shape Type=\"Polyline\" Coordinates=\"0,0,10,10\"/>")));
		}

		[Fact]
		public void RectangleGeometryAndHitTest()
		{
			Shape s = Shape.CreateShape(Node("<Shape Type=\"Rectangle\" X=\"10\" Y=\"20\" Width=\"100\" Height=\"50\" LineWidth=\"4\"/>"));
			Assert.Equal(new RectangleF(10, 20, 100, 50), s.DefiningRectangle);
			Assert.True(s.GetDisplayRect().Contains(Rectangle.Round(s.DefiningRectangle)));
			Assert.True(s.Contains(new Point(60, 45)));
			Assert.False(s.Contains(new Point(200, 45)));

			PropertyBag bag = new PropertyBag();
			s.Reshape(bag, 5, -5, 0, 0);
			s.ReadBag(bag);
			Assert.Equal(new RectangleF(15, 15, 100, 50), s.DefiningRectangle);
		}

		// An open line is hit on its stroke only; rotation turns the outline around the centre.
		[Fact]
		public void LineIsHitOnlyOnTheStrokeAndRotationTurnsTheOutline()
		{
			Shape line = Shape.CreateShape(Node("<Shape Type=\"Polyline\" Coordinates=\"0,0,100,0,100,100\" LineWidth=\"2\"/>"));
			Assert.True(line.Contains(new Point(50, 1)));
			Assert.False(line.Contains(new Point(40, 60)));

			Shape r = Shape.CreateShape(Node("<Shape Type=\"Rectangle\" X=\"0\" Y=\"0\" Width=\"100\" Height=\"20\" Rotate=\"90\"/>"));
			RectangleF b = r.GetPathBounds();
			Assert.Equal(20, b.Width, 1);
			Assert.Equal(100, b.Height, 1);
		}

		[Fact]
		public void ShapeTimesAreFractionsOfTheFrame()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Frame TimeSpan=\"4000\"><Shapes><Shapes><Shape Type=\"Rectangle\" StartTime=\"0.25\" EndTime=\"0.5\"/></Shapes></Shapes></Frame>");
			ShapeCollection sc = new ShapeCollection(null, doc.SelectSingleNode("Frame/Shapes/Shapes"), true);
			Assert.Equal(1000, sc[0].ComputedStartTime);
			Assert.Equal(2000, sc[0].ComputedEndTime);
		}

		// A frame's layer drawn into a bitmap: the filled rectangle covers its pixels, the rest stays.
		[Fact]
		public void FrameIsDrawnIntoABitmap()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes><Shape Type=\"Rectangle\" X=\"10\" Y=\"10\" Width=\"30\" Height=\"20\" LineWidth=\"0\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\"/></Shapes>");
			ShapeCollection sc = new ShapeCollection(null, doc.DocumentElement, true);
			using (Bitmap bm = new Bitmap(60, 40))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.Clear(Color.White);
					sc.Draw(new DrawContext(g), new SizeF(60, 40), null);
				}
				Assert.Equal(Color.Red.ToArgb(), bm.GetPixel(25, 20).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bm.GetPixel(50, 35).ToArgb());
			}
		}

		// The trial watermark changes the rendered picture.
		[Fact]
		public void TrialMarkIsDrawn()
		{
			using (Bitmap bm = new Bitmap(200, 100))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.Clear(Color.White);
					ImageShape.MarkTrial(new DrawContext(g), bm.Size);
				}
				bool marked = false;
				for (int x = 0; x < bm.Width && !marked; x++)
					for (int y = 0; y < bm.Height && !marked; y++)
						marked = bm.GetPixel(x, y).ToArgb() != Color.White.ToArgb();
				Assert.True(marked);
			}
		}

		// Layers come from the overlay's <Shapes> children; the first that is no resource layer is current.
		[Fact]
		public void LayersAreLoadedFromAnOverlay()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<ImageOverlay><Shapes IsResourceLayer=\"True\"><Shape Type=\"Image\" Id=\"r1\"/></Shapes>"
				+ "<Shapes><Shape Type=\"Oval\" Name=\"a\"/><Shape Type=\"Star\"/></Shapes><Shapes Hidden=\"True\"/></ImageOverlay>");
			LayerCollection layers = new LayerCollection(null);
			layers.Load(doc.DocumentElement);
			Assert.Equal(3, layers.Count);
			Assert.Single(layers.ResourceLayers);
			Assert.Equal(2, layers.CurrentShapes.Count);
			Assert.Same(layers[1], layers.CurrentShapes);
			Assert.True(layers[2].IsHidden);
			Assert.IsType<OvalShape>(layers.CurrentShapes.FindSource(doc.SelectSingleNode("//Shape[@Name='a']")));
			Assert.Equal(3, layers.AllShapes.Count());
		}

		// The picture is split compression times across and down; equal tiles are stored once, and
		// the picture comes back from its parts at full size.
		[Fact]
		public void CompositeImageSharesEqualParts()
		{
			Movie movie = new Movie();
			using (Bitmap bm = new Bitmap(256, 128))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.Clear(Color.Blue);
					g.FillRectangle(Brushes.Yellow, 0, 0, 64, 64);
				}
				CompositeImage ci = movie.CompositeImageManager.SplitImage(bm, 90, 4);
				Assert.Equal(16, ci.Parts.Count);
				Assert.Equal(2, movie.CompositeImageManager.PartCount);
				using (Bitmap back = ci.AquireImage())
				{
					Color c = back.GetPixel(200, 100);
					Assert.True(c.B > 200 && c.R < 60);
					Assert.True(back.GetPixel(30, 30).R > 200);
					Assert.True(back.GetPixel(63, 40).R > 200 && back.GetPixel(64, 40).R < 60);
				}
			}
		}

		// Besides the style's effects, the kinds' own drawing-only looks need a prerendered frame:
		// a picture's torn edges, a line's symbols.
		[Fact]
		public void TornEdgesAndLineSymbolsNeedPrecompiling()
		{
			Assert.False(Shape.CreateShape(Node("<Shape Type=\"Image\"/>")).NeedsPrecompile());
			Assert.True(Shape.CreateShape(Node("<Shape Type=\"Image\" EdgeEffect=\"torn\"/>")).NeedsPrecompile());
			Assert.False(Shape.CreateShape(Node("<Shape Type=\"Polyline\" Coordinates=\"0,0,50,0\" LineSymbol=\"None\"/>")).NeedsPrecompile());
			Assert.True(Shape.CreateShape(Node("<Shape Type=\"Polyline\" Coordinates=\"0,0,50,0\" LineSymbol=\"Wave\"/>")).NeedsPrecompile());
			Assert.True(Shape.CreateShape(Node("<Shape Type=\"Rectangle\" EnableLightEffect=\"true\"/>")).NeedsPrecompile());
		}

		[Fact]
		public void EffectsAreReadFromTheirCall()
		{
			Animation a = Animation.Create("Fade(Duration=0.5;Direction=RightToLeft)");
			Assert.IsType<FadeAnimation>(a);
			Assert.Equal(500, a.DurationMS);
			Assert.Equal("RightToLeft", a.Direction);
			Assert.Null(Animation.Create("none"));
			Assert.IsType<SlideFrameTransition>(FrameTransition.Create(null, "Slide(Direction=TopToBottom;Duration=1)"));
		}

		// Rich text that formats inside is drawn run by run: a large run stands taller than the
		// shape's own font (the HTML5 compiler's text picture is drawn the same way).
		[Fact]
		public void RichTextRunsKeepTheirSize()
		{
			Shape s = Shape.CreateShape(Node("<Shape Type=\"Rectangle\" Width=\"200\" Height=\"80\" LineWidth=\"0\" BackgroundType=\"None\" FontSize=\"8\"><Rtf>{\\rtf1 a {\\fs96 M}}</Rtf></Shape>"));
			Assert.Equal("a M", s.Text);
			using (Bitmap bm = new Bitmap(200, 80))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.Clear(Color.White);
					s.Draw(new DrawContext(g), null);
				}
				int top = 80, bottom = 0;
				for (int y = 0; y < 80; y++)
					for (int x = 0; x < 200; x++)
						if (bm.GetPixel(x, y).GetBrightness() < 0.5f)
						{
							top = Math.Min(top, y);
							bottom = Math.Max(bottom, y);
						}
				Assert.True(bottom - top > 25, "ink " + top + ".." + bottom);
			}
		}

		// A line whose head is joined to a shape ends on that shape's edge, and follows it when
		// the shape moves (the capture editor's connectors).
		[Fact]
		public void ConnectorFollowsItsTarget()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes><Shape Type=\"Rectangle\" Name=\"box\" X=\"100\" Y=\"0\" Width=\"40\" Height=\"20\"/><Shape Type=\"Polyline\" Coordinates=\"0,10,50,10\" HeadTarget=\"box\"/></Shapes>");
			ShapeCollection sc = new ShapeCollection(null, doc.DocumentElement, true);
			PolygonShape line = (PolygonShape)sc[1];
			line.Route();
			Assert.Equal(new PointF(100, 10), line.Points[1]);
			PropertyBag bag = new PropertyBag();
			bag["attribute", "X"] = "200";
			sc[0].ReadBag(bag);
			sc[0].UpdateOutgoingConnectors();
			Assert.Equal(new PointF(200, 10), ((PolygonShape)sc[1]).Points[1]);
		}

		// The animation preview fades a shape in: at the start of its Fade it is not seen yet;
		// without animations it shows at once. Halfway through a reveal from the left, the left
		// half shows.
		[Fact]
		public void PreviewFadesAShapeIn()
		{
			Movie movie = new Movie();
			movie.SetRootProperties(Node("<Movie Width=\"40\" Height=\"30\"/>"));
			movie.AddFrame(Node("<Frame TimeSpan=\"1000\"><Shapes><Shapes><Shape Type=\"Rectangle\" Width=\"40\" Height=\"30\"" +
				" LineWidth=\"0\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\" InAnimation=\"Fade(Duration=0.5)\"/></Shapes></Shapes></Frame>"));
			foreach (bool animate in new[] { true, false })
			{
				using (MoviePreviewControl preview = new MoviePreviewControl { Size = new Size(40, 30), EnableAnimations = animate })
				using (Bitmap shot = new Bitmap(40, 30))
				{
					preview.Load(movie);
					Paint(preview, shot);
					Assert.Equal(!animate, shot.GetPixel(20, 15).ToArgb() == Color.Red.ToArgb());
				}
			}
			movie.Frames[0].Shapes[0].SetSourceAttribute("InAnimation", "Reveal(Direction=LeftToRight;Duration=1)");
			movie.Frames[0].ReloadNow();
			using (MoviePreviewControl preview = new MoviePreviewControl { Size = new Size(40, 30), EnableAnimations = true })
			using (Bitmap shot = new Bitmap(40, 30))
			{
				preview.Load(movie);
				typeof(MoviePreviewControl).GetField("mTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(preview, 500);
				Paint(preview, shot);
				Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(10, 15).ToArgb());
				Assert.NotEqual(Color.Red.ToArgb(), shot.GetPixel(30, 15).ToArgb());
			}
		}

		// Draws the preview as it shows at its current time.
		static void Paint(MoviePreviewControl preview, Bitmap shot)
		{
			using (Graphics g = Graphics.FromImage(shot))
				typeof(MoviePreviewControl).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(preview, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, shot.Width, shot.Height)) });
		}

		// A shape that moves to its trajectory's end over its time is drawn halfway there at half
		// its time.
		[Fact]
		public void PreviewMovesAShape()
		{
			Movie movie = new Movie();
			movie.SetRootProperties(Node("<Movie Width=\"40\" Height=\"30\"/>"));
			movie.AddFrame(Node("<Frame TimeSpan=\"1000\"><Shapes><Shapes><Shape Type=\"Rectangle\" Width=\"10\" Height=\"10\" LineWidth=\"0\"" +
				" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\" Animation=\"Move\" AnimationEndX=\"20\" AnimationEndY=\"0\"/></Shapes></Shapes></Frame>"));
			using (MoviePreviewControl preview = new MoviePreviewControl { Size = new Size(40, 30), EnableAnimations = true })
			using (Bitmap shot = new Bitmap(40, 30))
			{
				preview.Load(movie);
				typeof(MoviePreviewControl).GetField("mTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(preview, 500);
				Paint(preview, shot);
				Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(15, 5).ToArgb());
				Assert.NotEqual(Color.Red.ToArgb(), shot.GetPixel(5, 5).ToArgb());
			}
		}

		// A click in the gradient editor's preview moves the gradient's centre there and tells the
		// dialog, which reads the centre back.
		[Fact]
		public void PreviewClickMovesTheGradientCentre()
		{
			using (GradientPreviewControl preview = new GradientPreviewControl { Size = new Size(116, 116) })
			{
				GradientFile gradient = new GradientFile();
				preview.LoadPreview(gradient);
				bool told = false;
				preview.ValueChanged += delegate { told = true; };
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(preview, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 33, 83, 0) });
				Assert.True(told);
				Assert.Equal(0.25f, preview.GradientFile.SourceCenterX);
				Assert.Equal(0.75f, preview.GradientFile.SourceCenterY);
			}
		}

		// The transition preview: halfway through a slide from the left, the new frame covers the
		// left half and the previous frame still shows on the right.
		[Fact]
		public void PreviewSlidesTheNextFrameIn()
		{
			Movie movie = new Movie();
			movie.SetRootProperties(Node("<Movie Width=\"40\" Height=\"30\"/>"));
			movie.AddFrame(Node("<Frame TimeSpan=\"200\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\"/>"));
			movie.AddFrame(Node("<Frame BackgroundType=\"Solid\" BackgroundColor=\"#0000ff\" Transition=\"Slide(Direction=LeftToRight;Duration=1)\"/>"));
			using (MoviePreviewControl preview = new MoviePreviewControl { Size = new Size(40, 30), EnableAnimations = true })
			using (Bitmap shot = new Bitmap(40, 30))
			{
				preview.Load(movie);
				typeof(MoviePreviewControl).GetField("mFrame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(preview, 1);
				typeof(MoviePreviewControl).GetField("mTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(preview, 500);
				Paint(preview, shot);
				Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(10, 15).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(30, 15).ToArgb());
			}
		}
	}
}
