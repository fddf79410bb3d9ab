using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;
using TELTATRO.CoreKit;
using TELTATRO.FilePackageKit;
using TELTATRO.MsPowerPointInteropKit;
using Xunit;

namespace Tests
{
	public class PowerPointTests : IDisposable
	{
		private const string P = "xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
		private const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
		private readonly string mFolder = Path.Combine(Path.GetTempPath(), "pptx-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		private static string Rels(params string[] typeAndTarget)
		{
			StringBuilder rels = new StringBuilder("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
			for (int i = 0; i < typeAndTarget.Length; i += 2)
			{
				rels.AppendFormat("<Relationship Id=\"rId{0}\" Type=\"{1}{2}\" Target=\"{3}\"/>", i / 2 + 1, Rel, typeAndTarget[i], typeAndTarget[i + 1]);
			}
			return rels.Append("</Relationships>").ToString();
		}

		private static string Shape(int id, string name, string geometry, string xfrm, string fillAndLine, string text)
		{
			return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + id + "\" name=\"" + name + "\"/><p:cNvSpPr/><p:nvPr/></p:nvSpPr><p:spPr>" + xfrm
				+ "<a:prstGeom prst=\"" + geometry + "\"><a:avLst/></a:prstGeom>" + fillAndLine + "</p:spPr>"
				+ "<p:txBody><a:bodyPr/><a:p><a:r><a:rPr lang=\"en-US\"/><a:t>" + text + "</a:t></a:r></a:p></p:txBody></p:sp>";
		}

		private static string Xfrm(long x, long y, long cx, long cy, string extra = "")
		{
			return "<a:xfrm" + extra + "><a:off x=\"" + x + "\" y=\"" + y + "\"/><a:ext cx=\"" + cx + "\" cy=\"" + cy + "\"/></a:xfrm>";
		}

		/// <summary>
		/// One slide (size 10 x 7.5 in): a title placeholder placed by its layout, a half-transparent
		/// red oval that fades in on a click, a picture, a flipped line, and a group drawn at half
		/// size; a fade transition after 3 s; speaker notes; a theme with Calibri as body font.
		/// </summary>
		private string MakePresentation(byte[] png)
		{
			string tree = "<p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
			string title = "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Title 1\"/><p:cNvSpPr/><p:nvPr><p:ph type=\"title\"/></p:nvPr></p:nvSpPr><p:spPr/>"
				+ "<p:txBody><a:bodyPr/><a:p><a:r><a:rPr lang=\"en-US\" sz=\"4000\" b=\"1\"/><a:t>Hello {Slide}</a:t></a:r></a:p><a:p><a:r><a:t>Second</a:t></a:r></a:p></p:txBody></p:sp>";
			string oval = Shape(3, "Oval 2", "ellipse", Xfrm(914400, 1828800, 1828800, 914400),
				"<a:solidFill><a:srgbClr val=\"FF0000\"><a:alpha val=\"50000\"/></a:srgbClr></a:solidFill><a:ln><a:noFill/></a:ln>", "");
			string picture = "<p:pic><p:nvPicPr><p:cNvPr id=\"4\" name=\"Picture 3\"/><p:cNvPicPr/><p:nvPr/></p:nvPicPr><p:blipFill><a:blip r:embed=\"rId2\"/></p:blipFill><p:spPr>"
				+ Xfrm(0, 3810000, 285750, 190500) + "<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr></p:pic>";
			string line = "<p:cxnSp><p:nvCxnSpPr><p:cNvPr id=\"5\" name=\"Line 4\"/><p:cNvCxnSpPr/><p:nvPr/></p:nvCxnSpPr><p:spPr>" + Xfrm(0, 0, 952500, 952500, " flipH=\"1\"")
				+ "<a:prstGeom prst=\"line\"><a:avLst/></a:prstGeom><a:ln w=\"19050\"><a:solidFill><a:srgbClr val=\"0000FF\"/></a:solidFill></a:ln></p:spPr></p:cxnSp>";
			string group = "<p:grpSp><p:nvGrpSpPr><p:cNvPr id=\"6\" name=\"Group 5\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr><a:xfrm><a:off x=\"4572000\" y=\"4572000\"/><a:ext cx=\"1905000\" cy=\"952500\"/>"
				+ "<a:chOff x=\"0\" y=\"0\"/><a:chExt cx=\"3810000\" cy=\"1905000\"/></a:xfrm></p:grpSpPr>" + Shape(7, "Rectangle 6", "rect", Xfrm(0, 0, 3810000, 1905000), "", "In group") + "</p:grpSp>";
			string timing = "<p:timing><p:tnLst><p:par><p:cTn id=\"1\" nodeType=\"tmRoot\"><p:childTnLst><p:seq><p:cTn id=\"2\" nodeType=\"mainSeq\"><p:childTnLst><p:par><p:cTn id=\"3\"><p:childTnLst>"
				+ "<p:par><p:cTn id=\"4\" presetID=\"10\" presetClass=\"entr\" presetSubtype=\"0\" nodeType=\"clickEffect\"><p:childTnLst><p:set><p:cBhvr><p:cTn id=\"5\" dur=\"1\"/><p:tgtEl><p:spTgt spid=\"3\"/></p:tgtEl></p:cBhvr></p:set></p:childTnLst></p:cTn></p:par>"
				+ "</p:childTnLst></p:cTn></p:par></p:childTnLst></p:cTn></p:seq></p:childTnLst></p:cTn></p:par></p:tnLst></p:timing>";
			string slide = "<p:sld " + P + "><p:cSld>" + tree + title + oval + picture + line + group + "</p:spTree></p:cSld><p:transition advTm=\"3000\"><p:fade/></p:transition>" + timing + "</p:sld>";
			string layout = "<p:sldLayout " + P + "><p:cSld name=\"Title Only\">" + tree
				+ "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Title\"/><p:cNvSpPr/><p:nvPr><p:ph type=\"title\"/></p:nvPr></p:nvSpPr><p:spPr>" + Xfrm(457200, 274320, 8229600, 1143000) + "</p:spPr></p:sp>"
				+ "</p:spTree></p:cSld></p:sldLayout>";
			string master = "<p:sldMaster " + P + "><p:cSld>" + tree + "</p:spTree></p:cSld><p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>";
			string theme = "<a:theme " + P + " name=\"T\"><a:themeElements><a:clrScheme name=\"C\"><a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:srgbClr val=\"FFFFFF\"/></a:lt1></a:clrScheme>"
				+ "<a:fontScheme name=\"F\"><a:majorFont><a:latin typeface=\"Cambria\"/></a:majorFont><a:minorFont><a:latin typeface=\"Calibri\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>";
			string notes = "<p:notes " + P + "><p:cSld>" + tree + Shape(2, "Notes Placeholder 1", "rect", Xfrm(0, 0, 100, 100), "", "Speaker note") + "</p:spTree></p:cSld></p:notes>";
			string presentation = "<p:presentation " + P + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst>"
				+ "<p:sldIdLst><p:sldId id=\"256\" r:id=\"rId2\"/></p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>";
			string ct = "application/vnd.openxmlformats-officedocument.";
			string types = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
				+ "<Default Extension=\"xml\" ContentType=\"application/xml\"/><Default Extension=\"png\" ContentType=\"image/png\"/>"
				+ "<Override PartName=\"/ppt/presentation.xml\" ContentType=\"" + ct + "presentationml.presentation.main+xml\"/>"
				+ "<Override PartName=\"/ppt/slides/slide1.xml\" ContentType=\"" + ct + "presentationml.slide+xml\"/>"
				+ "<Override PartName=\"/ppt/slideLayouts/slideLayout1.xml\" ContentType=\"" + ct + "presentationml.slideLayout+xml\"/>"
				+ "<Override PartName=\"/ppt/slideMasters/slideMaster1.xml\" ContentType=\"" + ct + "presentationml.slideMaster+xml\"/>"
				+ "<Override PartName=\"/ppt/notesSlides/notesSlide1.xml\" ContentType=\"" + ct + "presentationml.notesSlide+xml\"/>"
				+ "<Override PartName=\"/ppt/theme/theme1.xml\" ContentType=\"" + ct + "theme+xml\"/></Types>";

			string path = Path.Combine(mFolder, "Deck.pptx");
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				Action<string, string> add = (name, xml) =>
				{
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
					{
						writer.Write(xml);
					}
				};
				add("[Content_Types].xml", types);
				add("_rels/.rels", Rels("officeDocument", "ppt/presentation.xml"));
				add("ppt/presentation.xml", presentation);
				add("ppt/_rels/presentation.xml.rels", Rels("slideMaster", "slideMasters/slideMaster1.xml", "slide", "slides/slide1.xml", "theme", "theme/theme1.xml"));
				add("ppt/slides/slide1.xml", slide);
				add("ppt/slides/_rels/slide1.xml.rels", Rels("slideLayout", "../slideLayouts/slideLayout1.xml", "image", "../media/image1.png", "notesSlide", "../notesSlides/notesSlide1.xml"));
				add("ppt/slideLayouts/slideLayout1.xml", layout);
				add("ppt/slideLayouts/_rels/slideLayout1.xml.rels", Rels("slideMaster", "../slideMasters/slideMaster1.xml"));
				add("ppt/slideMasters/slideMaster1.xml", master);
				add("ppt/slideMasters/_rels/slideMaster1.xml.rels", Rels("slideLayout", "../slideLayouts/slideLayout1.xml", "theme", "../theme/theme1.xml"));
				add("ppt/notesSlides/notesSlide1.xml", notes);
				add("ppt/theme/theme1.xml", theme);
				using (Stream image = zip.CreateEntry("ppt/media/image1.png").Open())
				{
					image.Write(png, 0, png.Length);
				}
			}
			return path;
		}

		private static byte[] MakePng()
		{
			using (Bitmap bitmap = new Bitmap(30, 20))
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.SetPixel(1, 1, Color.Green);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		[Fact]
		public void PresentationIsReadFromThePptxMarkup()
		{
			Directory.CreateDirectory(mFolder);
			string path = MakePresentation(MakePng());
			PptPresentation presentation = new PptApplication().OpenPresentation(new Url(path), true);

			Assert.Equal(1, presentation.SlideCount);
			Assert.Equal(960, presentation.SlideWidthPx);
			Assert.Equal(720, presentation.SlideHeightPx);
			Assert.Equal(720f, presentation.SlideWidthPt);
			PptSlide slide = presentation.WrapSlide(0);
			Assert.Equal(256, slide.SlideId);
			Assert.Equal("Title Only", slide.MasterName);
			Assert.True(slide.FollowMasterBackground);
			Assert.True(slide.AdvanceOnTime);
			Assert.Equal(3000, slide.AdvanceTimeMS);
			Assert.Equal(PptEffect.Fade, slide.EntryEffect);
			Assert.Equal(5, slide.ShapeCount);

			// The title has no place of its own: it takes the layout's title placeholder's.
			PptShape title = slide.WrapShape(0);
			Assert.Equal(PptShapeType.AutoShape, title.Type);
			Assert.Equal("Hello {Slide}\rSecond", title.Text);
			Assert.Equal(48, title.LeftPx);
			Assert.Equal(29, title.TopPx);
			Assert.Equal(36f, title.LeftPt);
			PptTextRange range = title.TextFrame.TextRange;
			Assert.True(range.Bold);
			Assert.Equal(40f, range.FontSize);
			Assert.Equal("Calibri", range.FontNameAscii);
			string rtf = range.GetRtf();
			Assert.StartsWith("{\\rtf1", rtf);
			Assert.Contains("\\b Hello \\{Slide\\}}", rtf);
			Assert.Contains("\\par ", rtf);
			Assert.False(title.HasAnimation);

			PptShape oval = slide.WrapShape(1);
			Assert.Equal(PptAutoShapeType.Oval, oval.AutoShapeType);
			Assert.True(oval.FillVisible);
			Assert.Equal(255, oval.FillForeColor.R);
			Assert.Equal(0.5, oval.FillTransparency, 2);
			Assert.False(oval.LineVisible);
			Assert.True(oval.HasAnimation);
			Assert.Equal(1, oval.AnimationOrder);
			Assert.Equal(PptAdvanceMode.OnClick, oval.AdvanceMode);
			Assert.Equal(PptEffect.Fade, oval.EntryEffect);
			Assert.Equal(new Rectangle(96, 192, 192, 96), new Rectangle(oval.LeftPx, oval.TopPx, oval.WidthPx, oval.HeightPx));

			PptShape picture = slide.WrapShape(2);
			Assert.Equal(PptShapeType.Picture, picture.Type);
			string exported = Path.Combine(mFolder, "picture.png");
			picture.Export(new Url(exported));
			using (Bitmap bitmap = new Bitmap(exported))
			{
				Assert.Equal(new Size(30, 20), bitmap.Size);
				Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
			}

			// Flipped horizontally, the line runs from the top right to the bottom left.
			PptShape line = slide.WrapShape(3);
			Assert.Equal(PptShapeType.Line, line.Type);
			Assert.Equal(new Point(100, 0), line.LineBeginPx);
			Assert.Equal(new Point(0, 100), line.LineEndPx);
			Assert.True(line.LineVisible);
			Assert.Equal(2, line.LineWeightPx);
			Assert.Equal(255, line.LineForeColor.B);

			// The group shows its children at half their size, from its own corner.
			PptShape group = slide.WrapShape(4);
			Assert.Equal(PptShapeType.Group, group.Type);
			Assert.Equal(1, group.GroupItemsCount);
			PptShape item = group.WrapGroupItem(0);
			Assert.Equal(new Rectangle(480, 480, 200, 100), new Rectangle(item.LeftPx, item.TopPx, item.WidthPx, item.HeightPx));
			Assert.Equal("In group", item.Text);

			Assert.Equal(1, slide.NotesPageCount);
			PptSlide notes = slide.WrapNotesPage(0);
			Assert.Equal("Speaker note", notes.WrapShape(0).Text);

			// The Open XML converter saves a copy and unpacks it to read the parts itself.
			string copy = Path.Combine(mFolder, "copy.pptx");
			presentation.SaveCopyAs(new Url(copy), PptFileType.ppSaveAsOpenXMLPresentation, true);
			using (FilePackage package = new FilePackage())
			{
				package.Load(new Url(copy));
				package.Unpack(new Url(Path.Combine(mFolder, "unpacked")), false);
			}
			Assert.Equal(MakePng(), File.ReadAllBytes(Path.Combine(mFolder, "unpacked", "ppt", "media", "image1.png")));
			Assert.Contains("Hello {Slide}", File.ReadAllText(Path.Combine(mFolder, "unpacked", "ppt", "slides", "slide1.xml")));
		}
	}
}
