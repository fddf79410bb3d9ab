/*
 * Builds a two-slide presentation in a temporary folder with the Open XML SDK, runs it through the
 * PowerPoint converter, and reads back the movie XML, images and folders it produces.
 * MakePresentation links slide, layout, master and theme parts by relationship id and feeds each
 * part XML assembled by the Xfrm, Box and Run helpers. Convert drives the converter the way the
 * import dialog does. Children and A read the output tolerantly, returning an empty list or null
 * where a node or attribute is absent. Each test gets its own folder, which the constructor
 * creates and Dispose deletes with its contents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.PowerPointConverterKit;
using Xunit;

namespace Tests
{
	public class PowerPointImportTests : IDisposable
	{
		/// <summary>
		/// Declares the presentation, drawing and relationship prefixes; every fed part splices
		/// this into its root element because the fragments use all three.
		/// </summary>
		private const string Ns = "xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
		/// <summary>
		/// Opens a shape tree with the group properties it requires; callers append their shapes
		/// and then close it with &lt;/p:spTree&gt;.
		/// </summary>
		private const string Tree = "<p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
		/// <summary>
		/// xUnit creates a fresh instance for each test, so each test gets its own uniquely named
		/// folder.
		/// </summary>
		private readonly string mFolder = Path.Combine(Path.GetTempPath(), "pptimport-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// An 8 x 6 blue PNG used as the master background; the tests compare the copied bitmap
		/// against it byte for byte.
		/// </summary>
		private readonly byte[] mBackground = Picture(8, 6, Color.Blue, ImageFormat.Png);

		public PowerPointImportTests()
		{
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			// The recursive delete removes the presentation and every movie folder the test wrote.
			Directory.Delete(mFolder, true);
		}

		private static byte[] Picture(int width, int height, Color color, ImageFormat format)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				// The Graphics object is disposed before saving, so the fill is complete in the
				// bitmap that gets encoded.
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(color);
				}
				bitmap.Save(stream, format);
				return stream.ToArray();
			}
		}

		private static void Feed(OpenXmlPart part, string xml)
		{
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				// FeedData replaces the part's content with the UTF-8 bytes of the markup.
				part.FeedData(stream);
			}
		}

		private static string Xfrm(long x, long y, long cx, long cy)
		{
			// Values are in EMU, 914400 per inch; the tests expect 9525 EMU per pixel at 96 dpi,
			// so 914400 becomes 96 px.
			return "<a:xfrm><a:off x=\"" + x + "\" y=\"" + y + "\"/><a:ext cx=\"" + cx + "\" cy=\"" + cy + "\"/></a:xfrm>";
		}

		private static string Box(int id, string name, string geometry, string xfrm, string fill, string paragraphs)
		{
			// Every shape gets a text body, and shapes without text pass an empty paragraph
			// <a:p/>. An empty fill string writes no fill element, as the notes placeholder does.
			return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + id + "\" name=\"" + name + "\"/><p:cNvSpPr/><p:nvPr/></p:nvSpPr><p:spPr>" + xfrm
				+ "<a:prstGeom prst=\"" + geometry + "\"><a:avLst/></a:prstGeom>" + fill + "</p:spPr><p:txBody><a:bodyPr/>" + paragraphs + "</p:txBody></p:sp>";
		}

		private static string Run(string text, string attributes)
		{
			// sz is in hundredths of a point, so sz="2800" is expected back as 28pt; the Arial
			// typeface here is what FontFamily reports.
			return "<a:r><a:rPr lang=\"en-US\" " + attributes + "><a:latin typeface=\"Arial\"/></a:rPr><a:t>" + text + "</a:t></a:r>";
		}

		/// <summary>
		/// Two slides (10 x 7.5 in, 960 x 720 px) on the layout "Title Slide", whose master has a
		/// picture as background. Slide 1: a text box "Hello " (bold) "world", a BMP picture, a
		/// green oval that fades in on a click, and notes. Slide 2: a plain text box, a blue line
		/// and a group of two rectangles; it fades in and moves on after 3 s.
		/// </summary>
		private string MakePresentation()
		{
			// The fixed file name matters: the static-image and overwrite tests rely on the
			// default movie folder being Talk.mimovf next to it.
			string path = Path.Combine(mFolder, "Talk.pptx");
			using (PresentationDocument document = PresentationDocument.Create(path, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
			{
				PresentationPart presentation = document.AddPresentationPart();
				// Relationship ids are scoped to each part, so rId1 recurs: presentation to
				// master, master to layout, layout back to master, and slide to layout.
				SlideMasterPart master = presentation.AddNewPart<SlideMasterPart>("rId1");
				SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>("rId1");
				layout.AddPart(master, "rId1");
				Feed(master.AddNewPart<ThemePart>("rId2"), "<a:theme " + Ns + " name=\"T\"><a:themeElements><a:clrScheme name=\"C\"><a:dk1><a:srgbClr val=\"000000\"/></a:dk1><a:lt1><a:srgbClr val=\"FFFFFF\"/></a:lt1></a:clrScheme>"
					+ "<a:fontScheme name=\"F\"><a:majorFont><a:latin typeface=\"Cambria\"/></a:majorFont><a:minorFont><a:latin typeface=\"Calibri\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>");
				using (MemoryStream stream = new MemoryStream(mBackground))
				{
					// Stored under rId3, which the master's background blip refers to through
					// r:embed.
					master.AddImagePart(ImagePartType.Png, "rId3").FeedData(stream);
				}
				// The background is the picture stretched over the slide. The schema requires
				// layout ids in this list to be at least 2147483648, hence 2147483649.
				Feed(master, "<p:sldMaster " + Ns + "><p:cSld><p:bg><p:bgPr><a:blipFill><a:blip r:embed=\"rId3\"/><a:stretch><a:fillRect/></a:stretch></a:blipFill><a:effectLst/></p:bgPr></p:bg>" + Tree
					+ "</p:spTree></p:cSld><p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
				// The layout name "Title Slide" is expected back as "Title_Slide", the master
				// frame name that all frames refer to.
				Feed(layout, "<p:sldLayout " + Ns + "><p:cSld name=\"Title Slide\">" + Tree + "</p:spTree></p:cSld></p:sldLayout>");

				SlidePart first = presentation.AddNewPart<SlidePart>("rId2");
				// rId1 ties the slide to its layout and, through the layout, to the master
				// background.
				first.AddPart(layout, "rId1");
				// A 4 x 3 red BMP; the test expects it to be embedded as PNG at the same size.
				using (MemoryStream stream = new MemoryStream(Picture(4, 3, Color.Red, ImageFormat.Bmp)))
				{
					first.AddImagePart(ImagePartType.Bmp, "rId2").FeedData(stream);
				}
				// The xfrm values 914400, 2286000, 1905000 and 1428750 EMU divide by 9525 to give
				// 96, 240, 200 and 150 px.
				string picture = "<p:pic><p:nvPicPr><p:cNvPr id=\"3\" name=\"Picture 2\"/><p:cNvPicPr/><p:nvPr/></p:nvPicPr><p:blipFill><a:blip r:embed=\"rId2\"/><a:stretch><a:fillRect/></a:stretch></p:blipFill>"
					+ "<p:spPr>" + Xfrm(914400, 2286000, 1905000, 1428750) + "<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr></p:pic>";
				// Shape id 4 is what the timing's spTgt spid points at. The 1905000 EMU square
				// becomes a 200 px circle, and its 12700 EMU outline is one point.
				string oval = Box(4, "Oval 3", "ellipse", Xfrm(5486400, 2286000, 1905000, 1905000),
					"<a:solidFill><a:srgbClr val=\"00FF00\"/></a:solidFill><a:ln w=\"12700\"><a:solidFill><a:srgbClr val=\"000000\"/></a:solidFill></a:ln>", "<a:p/>");
				// One click effect in the main sequence, an entrance with presetID 10 (fade) that
				// targets spid 4; the converter turns it into a second frame in which the oval
				// fades in.
				string timing = "<p:timing><p:tnLst><p:par><p:cTn id=\"1\" nodeType=\"tmRoot\"><p:childTnLst><p:seq><p:cTn id=\"2\" nodeType=\"mainSeq\"><p:childTnLst><p:par><p:cTn id=\"3\"><p:childTnLst>"
					+ "<p:par><p:cTn id=\"4\" presetID=\"10\" presetClass=\"entr\" presetSubtype=\"0\" nodeType=\"clickEffect\"><p:childTnLst><p:set><p:cBhvr><p:cTn id=\"5\" dur=\"1\"/><p:tgtEl><p:spTgt spid=\"4\"/></p:tgtEl></p:cBhvr></p:set></p:childTnLst></p:cTn></p:par>"
					+ "</p:childTnLst></p:cTn></p:par></p:childTnLst></p:cTn></p:seq></p:childTnLst></p:cTn></p:par></p:tnLst></p:timing>";
				// Shapes are appended in document order (text box, picture, oval), and the frames
				// list them in the same order.
				Feed(first, "<p:sld " + Ns + "><p:cSld>" + Tree
					+ Box(2, "TextBox 1", "rect", Xfrm(914400, 457200, 4572000, 914400), "<a:noFill/>", "<a:p>" + Run("Hello ", "sz=\"2800\" b=\"1\"") + Run("world", "sz=\"2800\"") + "</a:p>")
					+ picture + oval + "</p:spTree></p:cSld>" + timing + "</p:sld>");
				// The notes part hangs off the slide as rId3; its single text run is expected in
				// the first frame's Notes.
				Feed(first.AddNewPart<NotesSlidePart>("rId3"), "<p:notes " + Ns + "><p:cSld>" + Tree
					+ Box(2, "Notes Placeholder 1", "rect", Xfrm(685800, 4400550, 5486400, 3600450), "", "<a:p>" + Run("Say hello", "") + "</a:p>") + "</p:spTree></p:cSld></p:notes>");

				// Slide 2 is rId3 of the presentation, while the relationship ids of its own parts
				// restart at rId1.
				SlidePart second = presentation.AddNewPart<SlidePart>("rId3");
				second.AddPart(layout, "rId1");
				// A line from 0,0 to 952500,952500 EMU, expected as coordinates 0,0,100,100. The
				// 19050 EMU width (1.5 pt) is expected as LineWidth 2, which is 19050 / 9525.
				string line = "<p:cxnSp><p:nvCxnSpPr><p:cNvPr id=\"3\" name=\"Connector 2\"/><p:cNvCxnSpPr/><p:nvPr/></p:nvCxnSpPr><p:spPr>" + Xfrm(0, 0, 952500, 952500)
					+ "<a:prstGeom prst=\"line\"><a:avLst/></a:prstGeom><a:ln w=\"19050\"><a:solidFill><a:srgbClr val=\"0000FF\"/></a:solidFill></a:ln></p:spPr></p:cxnSp>";
				string red = "<a:solidFill><a:srgbClr val=\"FF0000\"/></a:solidFill><a:ln><a:noFill/></a:ln>";
				// The child offset and extent equal the group's own offset and extent, so the
				// rectangles' xfrm values are already slide coordinates: 480,400 and 580,450 px.
				string group = "<p:grpSp><p:nvGrpSpPr><p:cNvPr id=\"4\" name=\"Group 3\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr><a:xfrm><a:off x=\"4572000\" y=\"3810000\"/><a:ext cx=\"1905000\" cy=\"952500\"/>"
					+ "<a:chOff x=\"4572000\" y=\"3810000\"/><a:chExt cx=\"1905000\" cy=\"952500\"/></a:xfrm></p:grpSpPr>"
					+ Box(5, "Rectangle 4", "rect", Xfrm(4572000, 3810000, 952500, 952500), red, "<a:p/>")
					+ Box(6, "Rectangle 5", "rect", Xfrm(5524500, 4286250, 952500, 476250), red, "<a:p/>") + "</p:grpSp>";
				// advTm="3000" advances the slide after 3000 ms, and the fade transition is
				// expected as the frame's Transition.
				Feed(second, "<p:sld " + Ns + "><p:cSld>" + Tree
					+ Box(2, "Title 1", "rect", Xfrm(914400, 457200, 4572000, 914400), "<a:noFill/>", "<a:p>" + Run("Second slide", "sz=\"2000\"") + "</a:p>")
					+ line + group + "</p:spTree></p:cSld><p:transition advTm=\"3000\"><p:fade/></p:transition></p:sld>");

				// 9144000 x 6858000 EMU is 10 x 7.5 in, or 960 x 720 px. The order of sldIdLst
				// sets the slide order, and so the frame order.
				Feed(presentation, "<p:presentation " + Ns + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst>"
					+ "<p:sldIdLst><p:sldId id=\"256\" r:id=\"rId2\"/><p:sldId id=\"257\" r:id=\"rId3\"/></p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
			}
			return path;
		}

		/// <summary>Runs the converter as the import progress dialog does.</summary>
		private static IUrl Convert(PowerPointConversionArgs args)
		{
			// ExecContext and Args are set before Convert. Tests below expect OutputFile to be
			// null when slides go into an open movie or when an existing movie is kept.
			IPowerPointConverter controller = PowerPointConverter.Create();
			controller.ExecContext = new ExecContext();
			controller.Args = args;
			controller.Convert();
			return controller.OutputFile;
		}

		private static List<XmlNode> Children(XmlNode node, string path)
		{
			XmlNode parent = node.SelectSingleNode(path);
			// An absent node yields an empty list, so a count check fails as an assertion rather
			// than with a null reference.
			return parent == null ? new List<XmlNode>() : parent.ChildNodes.Cast<XmlNode>().ToList();
		}

		private static string A(XmlNode node, string name)
		{
			// Returns null for a missing attribute, which the tests use to assert that an
			// InAnimation or a frame Name is absent.
			return node.Attributes[name] == null ? null : node.Attributes[name].Value;
		}

		[Fact]
		public void ImportMakesAMovieOfFramesAndShapes()
		{
			string source = MakePresentation();
			PowerPointConversionArgs args = new PowerPointConversionArgs();
			args.Source = new Url(source);
			args.TargetFolder = new Url(mFolder);
			args.MovieName = "Lecture";

			IUrl output = Convert(args);

			string movieFolder = Path.Combine(mFolder, "Lecture.mimovf");
			// The output goes to <MovieName>.mimovf inside TargetFolder, which holds
			// <MovieName>.mimov.
			Assert.Equal(Path.Combine(movieFolder, "Lecture.mimov"), output.ToFileSystemPath());
			XmlDocument movie = new XmlDocument();
			movie.Load(output.ToFileSystemPath());
			XmlNode root = movie.DocumentElement;
			Assert.Equal("960", A(root, "Width"));
			Assert.Equal("720", A(root, "Height"));

			// The master's background picture is copied once, and each frame sits on it.
			XmlNode master = Assert.Single(Children(root, "MasterFrames"));
			Assert.Equal("Title_Slide", A(master, "Name"));
			Assert.Equal(mBackground, File.ReadAllBytes(Path.Combine(movieFolder, A(master, "Bitmap"))));

			// Slide 1 gives a frame before and one after the click that brings the oval in.
			List<XmlNode> frames = Children(root, "Frames");
			// Slide 1 gives two frames (before and after the click) and slide 2 gives one, three
			// in all.
			Assert.Equal(3, frames.Count);
			Assert.All(frames, f => Assert.Equal("Title_Slide", A(f, "BottomMasterFrame")));
			List<XmlNode> before = Children(frames[0], "Shapes/Shapes");
			List<XmlNode> after = Children(frames[1], "Shapes/Shapes");
			Assert.Equal(new[] { "Rectangle", "Image" }, before.Select(s => A(s, "Type")));
			Assert.Equal(new[] { "Rectangle", "Image", "Oval" }, after.Select(s => A(s, "Type")));
			Assert.Equal("false", A(frames[0], "TimeSpanned"));
			Assert.Equal("10000", A(frames[0], "TimeSpan"));
			// Shapes already on screen carry no InAnimation; only the newly entering oval has one.
			Assert.Null(A(after[0], "InAnimation"));
			Assert.Equal("Fade(Duration=0.5)", A(after[2], "InAnimation"));
			// Compared case-insensitively, because only the color value is pinned down, not its
			// letter case.
			Assert.Equal("#00FF00", A(after[2], "BackgroundColor").ToUpperInvariant());

			// The text box keeps its bold word as rich text, which the movie's shapes read back.
			XmlNode textBox = before[0];
			// 914400, 457200, 4572000 and 914400 EMU divided by 9525 give 96, 48, 480 and 96 px.
			Assert.Equal(new[] { "96", "48", "480", "96" }, new[] { "X", "Y", "Width", "Height" }.Select(n => A(textBox, n)));
			Assert.Equal("Arial", A(textBox, "FontFamily"));
			Assert.Equal("28pt", A(textBox, "FontSize"));
			// Loading the node back as a Shape checks the rich-text round trip: the one bold run
			// counts as local formatting, and the runs join to "Hello world".
			using (Shape shape = Shape.CreateShape(textBox))
			{
				Assert.True(shape.RtfHasLocalFormatting);
				Assert.Equal("Hello world", shape.Text);
			}

			// The picture is embedded as PNG data, whatever its format in the presentation.
			XmlNode image = before[1];
			Assert.Equal(new[] { "96", "240", "200", "150" }, new[] { "X", "Y", "Width", "Height" }.Select(n => A(image, n)));
			// The image data is stored as base64 in the node's text.
			using (Image picture = Image.FromStream(new MemoryStream(System.Convert.FromBase64String(image.InnerText))))
			{
				Assert.Equal(ImageFormat.Png.Guid, picture.RawFormat.Guid);
				Assert.Equal(new Size(4, 3), picture.Size);
			}

			// Notes go with the first frame of their slide only.
			Assert.Equal("Say hello", Assert.Single(Children(frames[0], "Notes/Frame/Shapes/Shapes")).InnerText);
			Assert.Null(frames[1].SelectSingleNode("Notes"));

			// Slide 2: plain text, a line, and a group whose items are placed inside it.
			XmlNode last = frames[2];
			// advTm 3000 becomes the frame's TimeSpan in milliseconds.
			Assert.Equal("3000", A(last, "TimeSpan"));
			Assert.Equal("Fade(Duration=0.5)", A(last, "Transition"));
			List<XmlNode> shapes = Children(last, "Shapes/Shapes");
			Assert.Equal(new[] { "Rectangle", "Polyline", "Group" }, shapes.Select(s => A(s, "Type")));
			Assert.Equal("Second slide", shapes[0].InnerText);
			// The connector becomes a two-point Polyline; 952500 EMU is 100 px on each axis.
			Assert.Equal("0,0,100,100", A(shapes[1], "Coordinates"));
			Assert.Equal("2", A(shapes[1], "LineWidth"));
			int x = int.Parse(A(shapes[2], "X")), y = int.Parse(A(shapes[2], "Y"));
			// Child X and Y are relative to the group, so adding the group's position back must
			// give the slide positions 480,400 and 580,450.
			Assert.Equal(new[] { "480,400", "580,450" }, shapes[2].ChildNodes.Cast<XmlNode>().Select(s => (x + int.Parse(A(s, "X"))) + "," + (y + int.Parse(A(s, "Y")))));
			// The group's bounds must enclose both rectangles, whose right and bottom edges reach
			// 580 + 100 = 680 and 450 + 50 = 500.
			Assert.True(x <= 480 && y <= 400 && x + int.Parse(A(shapes[2], "Width")) >= 680 && y + int.Parse(A(shapes[2], "Height")) >= 500);

			MimicMovieFile file = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			// Loading through the movie file class confirms that the written XML reads back as a
			// movie with three normal frames.
			file.Load(output);
			Assert.Equal(3, file.NormalFrames.Count);
		}

		[Fact]
		public void SlidesGoIntoAnOpenMovieAtTheInsertIndex()
		{
			string source = MakePresentation();
			// Two named frames, a and b, sit on either side of the insert position.
			string folder = Path.Combine(mFolder, "Open.mimovf");
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "Open.mimov");
			File.WriteAllText(path, "<MimicMovie Width=\"800\" Height=\"600\"><Frames><Frame Name=\"a\"/><Frame Name=\"b\"/></Frames></MimicMovie>");
			XmlDocument document = new XmlDocument();
			document.Load(path);

			PowerPointConversionArgs args = new PowerPointConversionArgs();
			args.Source = new Url(source);
			// The slides go into TargetMovie instead of a new file, so no TargetFolder or
			// MovieName is set.
			args.TargetMovie = document.DocumentElement;
			// IncludeSlides is zero-based, so 1 selects only slide 2, whose single frame goes in
			// at index 1, between a and b.
			args.InsertIndex = 1;
			args.IncludeSlides.Add(1);

			// Inserting writes no new movie file, so Convert returns null.
			Assert.Null(Convert(args));

			// The movie node is replaced by the converted copy; no master is shared when inserting.
			List<XmlNode> frames = Children(document.DocumentElement, "Frames");
			Assert.Equal(new[] { "a", null, "b" }, frames.Select(f => A(f, "Name")));
			Assert.Null(document.DocumentElement.SelectSingleNode("MasterFrames"));
			// With no master frame, the background bitmap is copied into the open movie's folder
			// and named on the frame itself.
			Assert.Equal(mBackground, File.ReadAllBytes(Path.Combine(folder, A(frames[1], "Bitmap"))));
			// Shapes are scaled from the slide's 720 x 540 pt to the movie's 800 x 600 px.
			XmlNode text = Children(frames[1], "Shapes/Shapes")[0];
			// Scaled by 800 / 960, the values 96, 48, 480 and 96 become 80, 40, 400 and 80.
			Assert.Equal(new[] { "80", "40", "400", "80" }, new[] { "X", "Y", "Width", "Height" }.Select(n => A(text, n)));
		}

		[Fact]
		public void StaticImagesGiveOneFramePerSlideAtTheChosenSize()
		{
			PowerPointConversionArgs args = new PowerPointConversionArgs();
			args.Source = new Url(MakePresentation());
			// Each slide is rendered to one bitmap, and no shapes are produced.
			args.ConvertSlidesAsStaticImages = true;
			args.Width = 481;
			args.Height = 360;

			IUrl output = Convert(args);

			// Without a name or folder the movie is named and placed after the source.
			Assert.Equal(Path.Combine(mFolder, "Talk.mimovf", "Talk.mimov"), output.ToFileSystemPath());
			XmlDocument movie = new XmlDocument();
			movie.Load(output.ToFileSystemPath());
			// The requested width of 481 is expected as 482 on the movie element, while the bitmap
			// checked below keeps 481 x 360.
			Assert.Equal("482", A(movie.DocumentElement, "Width"));
			Assert.Equal("360", A(movie.DocumentElement, "Height"));
			List<XmlNode> frames = Children(movie.DocumentElement, "Frames");
			// One frame per slide; slide 1's click animation adds no frame in this mode.
			Assert.Equal(new[] { "Frame1.bmp", "Frame2.bmp" }, frames.Select(f => A(f, "Bitmap")));
			Assert.All(frames, f => Assert.Null(f.SelectSingleNode("Shapes")));
			using (Image slide = Image.FromFile(Path.Combine(mFolder, "Talk.mimovf", "Frame1.bmp")))
			{
				Assert.Equal(new Size(481, 360), slide.Size);
			}
		}

		[Fact]
		public void AnExistingMovieIsReplacedOnlyWhenOverwriteIsSet()
		{
			PowerPointConversionArgs args = new PowerPointConversionArgs();
			args.Source = new Url(MakePresentation());
			// A file placed in the default target folder shows whether the converter replaced that
			// folder.
			string marker = Path.Combine(mFolder, "Talk.mimovf", "Mine.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(marker));
			File.WriteAllText(marker, "");

			// Without Overwrite the existing folder blocks the import: nothing is written and the
			// marker file survives.
			Assert.Null(Convert(args));
			Assert.True(File.Exists(marker));

			args.Overwrite = true;
			// With Overwrite the whole folder is replaced, so the marker file is gone.
			Assert.True(Convert(args).DoesFileExist());
			Assert.False(File.Exists(marker));
		}

		[Fact]
		public void AFileThatCantBeOpenedFailsWithItsOwnError()
		{
			// An empty file with the older .ppt extension cannot be opened as a presentation.
			string source = Path.Combine(mFolder, "Old.ppt");
			File.WriteAllText(source, "");
			IPowerPointConverter controller = PowerPointConverter.Create();
			controller.Args = new PowerPointConversionArgs { Source = new Url(source) };

			// No ExecContext is set, so the failure has to come from opening the source.
			NotSupportedException ex = Assert.Throws<NotSupportedException>(() => controller.Convert());

			// The progress dialog reports the converter's last exception, thrown where it arose.
			Assert.Same(ex, controller.LastException);
			// The stack trace still names OpenPresentation, so the exception keeps the trace from
			// where it arose.
			Assert.Contains("OpenPresentation", ex.StackTrace);
			// Failing before any output leaves no movie folder behind.
			Assert.False(Directory.Exists(Path.Combine(mFolder, "Old.mimovf")));
		}

		[Fact]
		public void WizardGathersTheSettingsAndTheChosenSlides()
		{
			string source = MakePresentation();
			using (ImportPowerPointWizardDialog wizard = new ImportPowerPointWizardDialog())
			{
				wizard.ImportStandaloneMovie = true;
				wizard.Caller = this;
				wizard.Show();
				Application.DoEvents();
				// Searches all nested controls and takes the first one with that name.
				Func<string, Control> find = name => wizard.Controls.Find(name, true)[0];
				find("mSourceFile").Text = source;
				find("mTargetFolder").Text = mFolder;
				find("mMovieName").Text = "Lecture";
				((CheckBox)find("mImportSlidesAsStaticImages")).Checked = true;
				((CheckBox)find("mChangeMovieSize")).Checked = true;
				((NumericUpDown)find("mWidth")).Value = 640;
				((NumericUpDown)find("mHeight")).Value = 480;

				// GoNext has to accept the settings page to reach the slides page.
				Assert.True(wizard.GoNext());
				// The slides page loads the slides and their thumbnails in the background.
				DataGridView table = (DataGridView)find("mTable");
				// Waits up to 30 s for both rows, pumping messages so that the background results
				// reach the grid.
				DateTime end = DateTime.Now.AddSeconds(30);
				while (table.Rows.Count < 2 && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				// Each description joins its slide's text runs.
				Assert.Equal(new[] { "Hello world", "Second slide" }, table.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Description"].Value));
				// The thumbnails are 240 x 180, which keeps the slide's 4:3 proportion.
				Assert.Equal(new Size(240, 180), ((Image)table.Rows[1].Cells["Thumbnail"].Value).Size);
				// Unticking row 0 leaves only the second slide, recorded as index 1.
				table.Rows[0].Cells["Import"].Value = false;

				Assert.True(wizard.TryAcceptInput());

				PowerPointConversionArgs args = wizard.Args;
				Assert.Equal(source, args.Source.ToFileSystemPath());
				Assert.Equal(mFolder, args.TargetFolder.ToFileSystemPath().TrimEnd('/'));
				Assert.Equal("Lecture", args.MovieName);
				Assert.True(args.ConvertSlidesAsStaticImages);
				// The width and height are read from the wizard, not from Args.
				Assert.Equal(new[] { 640, 480 }, new[] { wizard.MovieWidth, wizard.MovieHeight });
				Assert.Equal(new[] { 1 }, args.IncludeSlides);
			}
		}
	}
}
