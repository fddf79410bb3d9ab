using System;
using System.Drawing;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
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
	}
}
