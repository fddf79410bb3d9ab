using System;
using System.Drawing;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// What the compilers read from a shape (its outline, kind, fill and text) agrees with what the editor draws.
	public class CompiledLookTests
	{
		static Shape Create(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes>" + xml + "</Shapes>");
			return Shape.CreateShape(doc.DocumentElement.FirstChild);
		}

		static Bitmap Draw(string xml, int w, int h)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes>" + xml + "</Shapes>");
			Bitmap bm = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.Clear(Color.White);
				new ShapeCollection(null, doc.DocumentElement, true).Draw(new DrawContext(g), new SizeF(w, h), null);
			}
			return bm;
		}

		// Silverlight's input box takes the viewer's text colour from the TextBlock, also of an empty box.
		[Fact]
		public void EmptyInputBoxHasItsTextBlock()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Canvas xmlns=\"http://schemas.microsoft.com/client/2007\"/>");
			XamlXmlNodeWrapper canvas = new XamlXmlNodeWrapper(doc.DocumentElement);
			XamlXmlNodeWrapper block = Create("<Shape Type=\"InputBox\" X=\"0\" Y=\"0\"/>").TryAddTextToXaml(canvas, CellState.Normal);
			Assert.NotNull(block);
			Assert.Equal("TextBlock", block.Node.LocalName);
		}

		// The compilers draw an arrow from its outline: it holds the head, and a click on the head
		// hits it; the editor still strokes only the line and fills the head in its own colour.
		[Fact]
		public void ArrowOutlineHoldsItsHead()
		{
			string xml = "<Shape Type=\"Arrow\" Coordinates=\"10,30,110,30\" LineWidth=\"6\" LineColor=\"#0000ff\" ArrowHeadColor=\"#ff0000\" ArrowHeadLength=\"20\"/>";
			Shape arrow = Create(xml);
			Assert.True(arrow.GetPathBounds().Height >= 19, "the outline has no head");
			Assert.True(arrow.Contains(new Point(92, 39)));
			using (Bitmap bm = Draw(xml, 130, 60))
			{
				Color head = bm.GetPixel(100, 30), past = bm.GetPixel(113, 30);
				Assert.True(head.R > 200 && head.B < 60, "the head is not filled in its colour");
				Assert.Equal(Color.White.ToArgb(), past.ToArgb());
			}
		}

		// The input box's captions are callouts of their own kinds (the compilers test for the
		// rollover caption first), each new one in its own colours.
		[Fact]
		public void InputCaptionsAreNoRolloverCaptions()
		{
			foreach (string kind in new[] { "InputHintCaption", "InputSuccessCaption", "InputFailureCaption" })
				Assert.False(Create("<Shape Type=\"" + kind + "\"/>") is RolloverCaptionBubbleShape, kind);
			Shape success = Create("<Shape Type=\"InputSuccessCaption\"/>"), rollover = Create("<Shape Type=\"RolloverCaption\"/>");
			success.SetInitialProperties();
			rollover.SetInitialProperties();
			Assert.NotEqual(rollover.Style.BackgroundColor, success.Style.BackgroundColor);
			Assert.Equal(ColorTranslator.FromHtml("#e5f5d7").ToArgb(), success.Style.BackgroundColor.ToArgb());
		}

		// Without type and colour a shape's fill is transparent, as the editor draws none (the
		// trial banner the compilers add is such a shape); a colour alone fills solid. SolidColor is Solid.
		[Fact]
		public void FillWithoutTypeOrColourIsTransparent()
		{
			Style banner = Create("<Shape Type=\"Rectangle\" X=\"0\" Y=\"0\" Width=\"400\" Height=\"300\" LineWidth=\"0\" Transparency=\"0.5\">Generated</Shape>").Style;
			Assert.Equal(0, banner.BackgroundColor.A);
			Assert.False(banner.PaintsBackground);
			Style coloured = Create("<Shape Type=\"Rectangle\" BackgroundColor=\"#ff0000\"/>").Style;
			Assert.Equal(BackgroundType.Solid, coloured.BackgroundType);
			Assert.True(coloured.PaintsBackground);
			Assert.Equal(BackgroundType.Solid, Style.ParseBackgroundType("SolidColor", BackgroundType.None));
		}

		// The cursor's soft edges blend with what is under it, with no key colour left at its rim.
		[Fact]
		public void CursorHasNoKeyColourFringe()
		{
			using (Bitmap bm = Draw("<Shape Type=\"Cursor\" X=\"4\" Y=\"4\" Width=\"32\" Height=\"32\"/>", 40, 40))
			{
				int dark = 0, tinted = 0;
				for (int x = 0; x < 40; x++)
					for (int y = 0; y < 40; y++)
					{
						Color c = bm.GetPixel(x, y);
						if (c.R < 80 && c.G < 80 && c.B < 80)
							dark++;
						if (c.R - c.G > 40 && c.B - c.G > 40)
							tinted++;
					}
				Assert.True(dark > 20, "no cursor drawn");
				Assert.Equal(0, tinted);
			}
		}
	}
}
