using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	// The shape attributes the dialog pages, the editor's tools and the movie templates set are drawn:
	// each case renders a small bitmap and looks at pixels the attribute changes.
	public class ShapeEffectsTests
	{
		static readonly Color Red = Color.FromArgb(255, 0, 0), Blue = Color.FromArgb(0, 0, 255);

		// The shapes of the XML drawn over the picture (or white), as a frame's layer is drawn.
		static Bitmap Render(string xml, int w, int h, Image picture = null, bool hover = false)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml.StartsWith("<ImageOverlay") ? xml : "<Shapes>" + xml + "</Shapes>");
			ShapeCollection sc;
			if (doc.DocumentElement.Name == "ImageOverlay")
			{
				LayerCollection layers = new LayerCollection(null);
				layers.Load(doc.DocumentElement);
				sc = layers.CurrentShapes;
			}
			else
				sc = new ShapeCollection(null, doc.DocumentElement, true);
			Bitmap bm = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.Clear(Color.White);
				if (picture != null)
					g.DrawImage(picture, 0, 0, picture.Width, picture.Height);
				DrawContext dc = new DrawContext(g);
				ShapeCollection.InitGraphics(dc);
				ShapePaintEventArgs se = new ShapePaintEventArgs(dc);
				se.Image = picture;
				se.HotShape = hover ? sc[0] : null;
				sc.Draw(se);
			}
			return bm;
		}

		static bool Is(Bitmap bm, int x, int y, Color c)
		{
			Color p = bm.GetPixel(x, y);
			return Math.Abs(p.R - c.R) < 40 && Math.Abs(p.G - c.G) < 40 && Math.Abs(p.B - c.B) < 40;
		}

		static int Count(Bitmap bm, Rectangle r, Func<Color, bool> f)
		{
			int n = 0;
			for (int x = r.Left; x < r.Right; x++)
				for (int y = r.Top; y < r.Bottom; y++)
					if (f(bm.GetPixel(x, y)))
						n++;
			return n;
		}

		static Bitmap Solid(int w, int h, Color c)
		{
			Bitmap bm = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(bm))
				g.Clear(c);
			return bm;
		}

		static string Base64(Image img)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				img.Save(ms, ImageFormat.Png);
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		const string Fill = " LineWidth=\"0\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\"";

		// CurvedSides bends a quadrilateral's sides out by CurveFactor percent; CurvedPointer bends a
		// bubble's pointer (in when negative) and an annotation's pointer line.
		[Fact]
		public void CurvedSidesAndPointersBendTheOutline()
		{
			string quad = "<Shape Type=\"Quadrilateral\" X=\"20\" Y=\"40\" Width=\"100\" Height=\"60\"" + Fill;
			using (Bitmap straight = Render(quad + "/>", 140, 130))
			using (Bitmap curved = Render(quad + " CurvedSides=\"true\" CurveFactor=\"20\"/>", 140, 130))
			{
				Assert.True(Is(straight, 70, 28, Color.White));
				Assert.True(Is(curved, 70, 28, Red));
			}

			string bubble = "<Shape Type=\"Bubble\" X=\"20\" Y=\"20\" Width=\"100\" Height=\"40\" TipX=\"70\" TipY=\"120\" BaseWidth=\"40\"" + Fill;
			using (Bitmap straight = Render(bubble + "/>", 140, 130))
			using (Bitmap curved = Render(bubble + " CurvedPointer=\"true\" CurveFactor=\"-30\"/>", 140, 130))
			{
				Assert.True(Is(straight, 80, 80, Red));
				Assert.True(Is(curved, 80, 80, Color.White));
				Assert.True(Is(curved, 70, 100, Red));
			}

			string note = "<Shape Type=\"Annotation\" X=\"20\" Y=\"20\" Width=\"100\" Height=\"30\" TipX=\"120\" TipY=\"110\" LineWidth=\"4\" LineColor=\"#0000ff\" BackgroundType=\"Solid\" BackgroundColor=\"#ffffff\"";
			using (Bitmap straight = Render(note + "/>", 140, 130))
			using (Bitmap curved = Render(note + " CurvedPointer=\"true\" CurveFactor=\"30\"/>", 140, 130))
			{
				Rectangle bulge = new Rectangle(110, 62, 6, 6);
				Assert.Equal(0, Count(straight, bulge, c => c.B > 200 && c.R < 100));
				Assert.True(Count(curved, bulge, c => c.B > 200 && c.R < 100) > 0);
			}
		}

		// BaseEdge puts the pointer's base on the named side instead of the tip's; a percentage
		// BaseWidth is of the edge, and BaseMinWidth (pixels) widens a narrow one.
		[Fact]
		public void BubblePointerBaseFollowsEdgeAndWidths()
		{
			string right = "<Shape Type=\"Bubble\" X=\"20\" Y=\"20\" Width=\"100\" Height=\"40\" TipX=\"160\" TipY=\"110\"" + Fill;
			using (Bitmap auto = Render(right + "/>", 180, 130))
			using (Bitmap edge = Render(right + " BaseEdge=\"Right\"/>", 180, 130))
			{
				Assert.True(Is(auto, 124, 47, Color.White));
				Assert.True(Is(edge, 124, 47, Red));
			}
			string below = "<Shape Type=\"Bubble\" X=\"20\" Y=\"20\" Width=\"100\" Height=\"40\" TipX=\"70\" TipY=\"120\" BaseWidth=\"10%\"" + Fill;
			using (Bitmap narrow = Render(below + "/>", 140, 130))
			using (Bitmap wide = Render(below + " BaseMinWidth=\"40\"/>", 140, 130))
			{
				Assert.True(Is(narrow, 70, 63, Red));
				Assert.True(Is(narrow, 85, 63, Color.White));
				Assert.True(Is(wide, 85, 63, Red));
			}
		}

		// A cloud's bumps stand CurveFactor percent of their chord out (a half circle by default,
		// in when negative); the tip balloons take their start size from TipBalloonStartWidth/Height.
		[Fact]
		public void CloudBumpsAndTipBalloonsFollowTheirAttributes()
		{
			string cloud = "<Shape Type=\"Cloud\" X=\"10\" Y=\"10\" Width=\"120\" Height=\"80\" TipX=\"250\" TipY=\"50\"" + Fill;
			Rectangle box = new Rectangle(0, 0, 140, 100);
			Func<Color, bool> red = c => c.R > 200 && c.G < 80;
			int round, flat, hollow;
			using (Bitmap bm = Render(cloud + "/>", 270, 110))
			{
				round = Count(bm, box, red);
				// The first balloon sits at 0.7 of the way from the centre (70,50) to the tip, 9 pixels wide.
				Assert.True(Is(bm, 196, 50, Red));
				Assert.True(Is(bm, 206, 50, Color.White));
			}
			using (Bitmap bm = Render(cloud + " CurveFactor=\"0\"/>", 270, 110))
				flat = Count(bm, box, red);
			using (Bitmap bm = Render(cloud + " CurveFactor=\"-50\"/>", 270, 110))
				hollow = Count(bm, box, red);
			Assert.True(round > flat + 300 && flat > hollow + 300, round + " " + flat + " " + hollow);
			using (Bitmap bm = Render(cloud + " TipBalloonStartWidth=\"30\" TipBalloonStartHeight=\"30\"/>", 270, 110))
				Assert.True(Is(bm, 206, 50, Red));
		}

		// The inner shadow darkens the band its offset uncovers; the light brightens the fill around its centre.
		[Fact]
		public void InnerShadowAndLightEffectShadeTheFill()
		{
			string white = "<Shape Type=\"Rectangle\" X=\"10\" Y=\"10\" Width=\"80\" Height=\"60\" LineWidth=\"0\" BackgroundType=\"Solid\" BackgroundColor=\"#ffffff\"";
			using (Bitmap plain = Render(white + "/>", 100, 80))
			using (Bitmap bm = Render(white + " EnableInnerShadow=\"true\" InnerShadowColor=\"#000000\" InnerShadowTransparencyPercentage=\"0\" InnerShadowDX=\"8\" InnerShadowDY=\"8\" InnerShadowWidth=\"0\"/>", 100, 80))
			{
				Assert.True(Is(plain, 13, 40, Color.White));
				Assert.True(Is(bm, 13, 40, Color.Black));
				Assert.True(Is(bm, 50, 13, Color.Black));
				Assert.True(Is(bm, 50, 40, Color.White));
				Assert.True(Is(bm, 87, 67, Color.White));
			}
			string blue = "<Shape Type=\"Rectangle\" X=\"10\" Y=\"10\" Width=\"80\" Height=\"60\" LineWidth=\"0\" BackgroundType=\"Solid\" BackgroundColor=\"#0000ff\"";
			using (Bitmap bm = Render(blue + " EnableLightEffect=\"true\" LightEffectCenterX=\"50%\" LightEffectCenterY=\"50%\" LightEffectFactor=\"0.5\" LightEffectTransparencyPercentage=\"0\"/>", 100, 80))
			{
				Assert.True(Is(bm, 50, 40, Color.White));
				Assert.True(Is(bm, 12, 12, Blue));
			}
		}

		// A moved zoom shows the magnified area away from it, joined by lines; torn edges cut teeth
		// into an image's picture on the chosen edges only.
		[Fact]
		public void MovedZoomAndTornEdgesChangeThePicture()
		{
			using (Bitmap picture = Solid(200, 100, Color.White))
			{
				using (Graphics g = Graphics.FromImage(picture))
					g.FillRectangle(Brushes.Red, 20, 20, 20, 20);
				string zoom = "<Shape Type=\"Rectangle\" X=\"10\" Y=\"10\" Width=\"40\" Height=\"40\" LineWidth=\"0\" BackgroundColor=\"Transparent\" EnableZoomEffect=\"true\" ZoomEffectFactor=\"2\"";
				using (Bitmap still = Render(zoom + "/>", 200, 100, picture))
				using (Bitmap moved = Render(zoom + " ZoomEffectMoveXFactor=\"3\" ZoomEffectLineColor=\"#0000ff\" ZoomEffectLineWidth=\"2\"/>", 200, 100, picture))
				{
					Assert.True(Is(still, 12, 12, Red));
					Assert.True(Is(still, 150, 30, Color.White));
					Assert.True(Is(moved, 150, 30, Red));
					Assert.True(Is(moved, 90, 10, Blue));
				}
			}

			using (Bitmap green = Solid(100, 60, Color.Lime))
			{
				Func<string, Bitmap> draw = attrs =>
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml("<Shapes><Shape Type=\"Image\" X=\"10\" Y=\"10\" Width=\"100\" Height=\"60\"" + attrs + "/></Shapes>");
					Shape s = new ImageShape(doc.DocumentElement.FirstChild, green, false);
					s.Init();
					Bitmap bm = Solid(120, 80, Color.White);
					using (Graphics g = Graphics.FromImage(bm))
						s.Draw(new DrawContext(g), null);
					return bm;
				};
				Func<Color, bool> white = c => c.R > 200 && c.B > 200;
				Rectangle top = new Rectangle(10, 10, 100, 8), bottom = new Rectangle(10, 62, 100, 8);
				using (Bitmap plain = draw(""))
				using (Bitmap torn = draw(" EdgeEffect=\"torn\" TopEdgeEffect=\"true\" WaveLength=\"10\" WaveHeight=\"8\""))
				{
					Assert.Equal(0, Count(plain, top, white));
					Assert.True(Count(torn, top, white) > 50);
					Assert.Equal(0, Count(torn, bottom, white));
				}
			}
		}

		// A line symbol takes the place of the stroke: stars in a row with gaps between them, a wave
		// bending the line; HeadRotation turns an arrow's head about its tip.
		[Fact]
		public void LineSymbolsAndHeadRotationReshapeLines()
		{
			string line = "<Shape Type=\"Polyline\" Coordinates=\"10,30,190,30\" LineWidth=\"1\" LineColor=\"#ff0000\" BackgroundType=\"Solid\" BackgroundColor=\"#0000ff\"";
			using (Bitmap stars = Render(line + " LineSymbol=\"Star\" LineSymbolWidth=\"20\" LineSymbolHeight=\"20\" LineSymbolGap=\"20\"/>", 200, 60))
			using (Bitmap wave = Render(line + " LineSymbol=\"Wave\" LineSymbolWidth=\"40\" LineSymbolHeight=\"20\"/>", 200, 60))
			{
				Assert.True(Is(stars, 20, 31, Blue));
				Assert.True(Is(stars, 40, 30, Color.White));
				Assert.True(Is(stars, 60, 31, Blue));
				Assert.True(Count(wave, new Rectangle(18, 18, 5, 4), c => c.R > 150 && c.G < 150) > 0);
				Assert.True(Is(wave, 20, 30, Color.White));
			}
			Assert.True(PolygonShape.SupportsLineSymbolGap("Star"));
			Assert.False(PolygonShape.SupportsLineSymbolGap("Wave"));

			string arrow = "<Shape Type=\"Arrow\" Coordinates=\"10,50,150,50\" LineWidth=\"2\" LineColor=\"#ff0000\" ArrowHeadLength=\"30\" ArrowHeadWidth=\"30\"";
			using (Bitmap plain = Render(arrow + "/>", 180, 80))
			using (Bitmap turned = Render(arrow + " HeadRotation=\"90\"/>", 180, 80))
			{
				Assert.True(Is(plain, 125, 40, Red));
				Assert.True(Is(turned, 125, 40, Color.White));
				Assert.True(Is(turned, 150, 35, Red));
			}
		}

		// The arrow page's side curves bend its head's sides (out when positive); the symbol options'
		// Inner Appearance fills and outlines a line's symbols.
		[Fact]
		public void ArrowSideCurvesAndInnerAppearanceDraw()
		{
			string arrow = "<Shape Type=\"Arrow\" Coordinates=\"10,50,150,50\" LineWidth=\"2\" LineColor=\"#ff0000\" ArrowHeadLength=\"30\" ArrowHeadWidth=\"30\"";
			using (Bitmap bm = Render(arrow + " TopSideCurveFactor=\"0.3\" BottomSideCurveFactor=\"-0.3\"/>", 180, 80))
			{
				Assert.True(Is(bm, 137, 37, Red));
				Assert.True(Is(bm, 135, 54, Color.White));
			}
			using (Bitmap bm = Render("<Shape Type=\"Polyline\" Coordinates=\"10,30,190,30\" LineWidth=\"1\" LineColor=\"#ff0000\" BackgroundType=\"Solid\" BackgroundColor=\"#0000ff\""
				+ " LineSymbol=\"Rectangle\" LineSymbolWidth=\"20\" LineSymbolHeight=\"20\" InnerBackgroundColor=\"#00ff00\" InnerLineColor=\"#000000\" InnerLineWidth=\"4\"/>", 200, 60))
			{
				Assert.True(Is(bm, 20, 30, Color.Lime));
				Assert.True(Is(bm, 11, 30, Color.Black));
			}
		}

		// BackgroundTextureWrapMode Clamp shows the texture once from the shape's corner; the hover
		// look draws the text with HoverUnderline.
		[Fact]
		public void TextureWrapModeAndHoverUnderline()
		{
			using (Bitmap tex = Solid(10, 10, Color.Blue))
			{
				string overlay = "<ImageOverlay><Shapes IsResourceLayer=\"True\"><Shape Type=\"Image\" Name=\"tex\">" + Base64(tex) + "</Shape></Shapes>"
					+ "<Shapes><Shape Type=\"Rectangle\" X=\"13\" Y=\"13\" Width=\"40\" Height=\"40\" LineWidth=\"0\" BackgroundType=\"Texture\" BackgroundTextureStyle=\"tex\"";
				using (Bitmap tiled = Render(overlay + "/></Shapes></ImageOverlay>", 60, 60))
				using (Bitmap clamped = Render(overlay + " BackgroundTextureWrapMode=\"Clamp\"/></Shapes></ImageOverlay>", 60, 60))
				{
					Assert.True(Is(tiled, 40, 40, Blue));
					Assert.True(Is(clamped, 17, 17, Blue));
					Assert.True(Is(clamped, 40, 40, Color.White));
				}
			}

			string button = "<Shape Type=\"Button\" X=\"0\" Y=\"0\" Width=\"120\" Height=\"40\" LineWidth=\"0\" BackgroundType=\"None\" FontSize=\"14\" Color=\"#000000\"";
			Func<Color, bool> dark = c => c.R < 128;
			int plain, underlined;
			using (Bitmap bm = Render(button + " HoverUnderline=\"true\">Hello</Shape>", 120, 40))
				plain = Count(bm, new Rectangle(0, 0, 120, 40), dark);
			using (Bitmap bm = Render(button + " HoverUnderline=\"true\">Hello</Shape>", 120, 40, null, true))
				underlined = Count(bm, new Rectangle(0, 0, 120, 40), dark);
			Assert.True(underlined > plain + 15, plain + " " + underlined);
		}

		// An image shape's node text is its picture's data: drawn as the picture, not as a label; its
		// shadow is drawn as other shapes' are.
		[Fact]
		public void ImageShapesDrawTheirShadowButNotTheirDataAsText()
		{
			using (Bitmap green = Solid(60, 40, Color.Lime))
			{
				string image = "<Shape Type=\"Image\" X=\"10\" Y=\"10\" Width=\"60\" Height=\"40\" LineWidth=\"0\" FontSize=\"14\" Color=\"#000000\"";
				using (Bitmap plain = Render(image + ">" + Base64(green) + "</Shape>", 90, 70))
				using (Bitmap shadow = Render(image + " EnableShadow=\"true\" ShadowDX=\"6\" ShadowDY=\"6\" ShadowColor=\"#000000\" ShadowTransparency=\"0\">" + Base64(green) + "</Shape>", 90, 70))
				{
					Assert.Equal(0, Count(plain, new Rectangle(10, 10, 60, 40), c => c.G < 200));
					Assert.True(Is(plain, 73, 53, Color.White));
					Assert.True(Is(shadow, 73, 53, Color.Black));
					Assert.True(Is(shadow, 40, 30, Color.Lime));
				}
			}
		}

		// A cursor inserted from a .cur file (its bytes kept, Format "cur") draws its picture.
		[Fact]
		public void CursorFromAFileDraws()
		{
			byte[] cur;
			using (Bitmap red = Solid(16, 16, Red))
			using (MemoryStream ms = new MemoryStream())
			{
				Icon.FromHandle(red.GetHicon()).Save(ms);
				cur = ms.ToArray();
			}
			// A cursor file is an icon file of type 2 with the hot spot (3, 5) in its entry.
			cur[2] = 2;
			cur[10] = 3;
			cur[12] = 5;
			using (Bitmap bm = Render("<Shape Type=\"Image\" Format=\"cur\" X=\"0\" Y=\"0\" Width=\"16\" Height=\"16\" LineWidth=\"0\">" + Convert.ToBase64String(cur) + "</Shape>", 20, 20))
				Assert.True(Is(bm, 8, 8, Red));
		}

		// Corner and dip positions are read as the shape pages write them: percentages (and lengths)
		// from the length controls, plain fractions from the triangle page.
		[Fact]
		public void CornerPositionsReadPercentagesAndFractions()
		{
			string triangle = "<Shape Type=\"Triangle\" X=\"10\" Y=\"10\" Width=\"100\" Height=\"80\"" + Fill;
			using (Bitmap centred = Render(triangle + "/>", 120, 100))
			using (Bitmap percent = Render(triangle + " TopPoint=\"10%\"/>", 120, 100))
			using (Bitmap fraction = Render(triangle + " TopPoint=\"0.1\"/>", 120, 100))
			using (Bitmap pixels = Render(triangle + " TopPoint=\"10px\"/>", 120, 100))
			{
				Assert.True(Is(centred, 21, 16, Color.White));
				Assert.True(Is(percent, 21, 16, Red));
				Assert.True(Is(fraction, 21, 16, Red));
				Assert.True(Is(pixels, 21, 16, Red));
			}
			string quad = "<Shape Type=\"Quadrilateral\" X=\"10\" Y=\"10\" Width=\"100\" Height=\"80\"" + Fill;
			using (Bitmap box = Render(quad + "/>", 120, 100))
			using (Bitmap moved = Render(quad + " TopPoint=\"50%\" BottomPoint=\"50%\"/>", 120, 100))
			{
				Assert.True(Is(box, 14, 14, Red));
				Assert.True(Is(moved, 14, 14, Color.White));
				Assert.True(Is(moved, 106, 86, Color.White));
			}
			string star = "<Shape Type=\"Star\" X=\"10\" Y=\"10\" Width=\"100\" Height=\"100\"" + Fill;
			using (Bitmap thin = Render(star + " DipLength=\"20%\"/>", 120, 120))
			using (Bitmap fat = Render(star + " DipLength=\"90%\"/>", 120, 120))
			{
				Assert.True(Is(thin, 60, 85, Color.White));
				Assert.True(Is(fat, 60, 85, Red));
			}
		}

		// The annotation's box takes CornerRadius; SideLength draws its line as a bracket on the tip's
		// side, arms that long, with the pointer from its middle, while the box stays filled.
		[Fact]
		public void AnnotationDrawsCornerRadiusAndSideLength()
		{
			string note = "<Shape Type=\"Annotation\" X=\"20\" Y=\"20\" Width=\"100\" Height=\"40\" TipX=\"160\" TipY=\"100\" LineWidth=\"3\" LineColor=\"#0000ff\" BackgroundType=\"Solid\" BackgroundColor=\"#ff0000\"";
			Func<Color, bool> blue = c => c.B > 200 && c.R < 100;
			using (Bitmap box = Render(note + "/>", 180, 120))
			using (Bitmap round = Render(note + " CornerRadius=\"15\"/>", 180, 120))
			using (Bitmap bracket = Render(note + " SideLength=\"20%\"/>", 180, 120))
			{
				Assert.True(Is(box, 22, 22, Red));
				Assert.True(Is(round, 22, 22, Color.White));
				Assert.True(Count(box, new Rectangle(50, 17, 10, 6), blue) > 0);
				Assert.True(Count(box, new Rectangle(17, 35, 6, 10), blue) > 0);
				Assert.Equal(0, Count(bracket, new Rectangle(50, 17, 10, 6), blue));
				Assert.Equal(0, Count(bracket, new Rectangle(17, 35, 6, 10), blue));
				Assert.True(Count(bracket, new Rectangle(105, 17, 10, 6), blue) > 0);
				Assert.True(Is(bracket, 50, 40, Red));
				// the pointer leaves the middle of the right side, not the bottom
				Assert.True(Count(box, new Rectangle(97, 70, 6, 6), blue) > 0);
				Assert.Equal(0, Count(bracket, new Rectangle(97, 70, 6, 6), blue));
			}
		}

		class Tags : TELTATRO.IConditionTagProvider
		{
			public TELTATRO.CoreKit.StringList GetConditionTags() { return new TELTATRO.CoreKit.StringList(); }
			public Color GetConditionTagBackgroundColor(string longname) { return longname == "Web.Yes" ? Blue : Color.Black; }
			public bool GetConditionTagDefaultState(string longname) { return true; }
		}

		// The capture view's own looks: in the trajectory and preview modes the picture is drawn
		// half transparent, the shape a dragged connector tip would join is outlined, and the
		// condition indicators show each condition tag's colour.
		[Fact]
		public void ViewFadesThePictureAndOutlinesTheConnectorTarget()
		{
			using (Bitmap red = Solid(20, 20, Red))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<Shapes><Shape Type=\"Image\" X=\"0\" Y=\"0\" Width=\"20\" Height=\"20\">" + Base64(red) + "</Shape><Shape Type=\"Rectangle\" X=\"30\" Y=\"12\" Width=\"20\" Height=\"10\" LineWidth=\"0\" BackgroundType=\"None\" ConditionTagExpression=\"Web.Yes\"/></Shapes>");
				ShapeCollection sc = new ShapeCollection(null, doc.DocumentElement, true);
				using (Bitmap bm = new Bitmap(60, 30))
				{
					using (Graphics g = Graphics.FromImage(bm))
					{
						g.Clear(Color.White);
						ShapePaintEventArgs se = new ShapePaintEventArgs(new DrawContext(g));
						se.ImageTransparency = 0.5f;
						se.HotTarget = sc[1];
						se.ConditionTagProvider = new Tags();
						sc[0].OnPaint(se);
						sc[1].OnPaint(se);
					}
					Color c = bm.GetPixel(10, 10);
					Assert.True(c.R > 200 && c.G > 100 && c.G < 160, c.ToString());
					Assert.False(Is(bm, 30, 17, Color.White));
					Assert.True(Is(bm, 34, 7, Blue));
				}
			}
		}
	}
}
