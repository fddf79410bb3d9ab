using System;
using System.Drawing;
using System.IO;
using System.Linq;
using dbAutoTrack.PDFWriter;
using dbAutoTrack.PDFWriter.Graphics;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Tests
{
	public class PdfWriterTests
	{
		/// <summary>
		/// Draws as 010 PdfKit does (pages in points, a 0.75 scale, text, images, a link to another
		/// page, a bookmark folder with a child) and reads the file back.
		/// </summary>
		[Fact]
		public void PdfWrittenThroughPdfWriterReadsBack()
		{
			string path = Path.Combine(Path.GetTempPath(), "pdfwriter-" + Guid.NewGuid().ToString("N") + ".pdf");
			Document document = new Document();
			document.Title = "Movie";
			document.PageMode = PageMode.UseOutlines;
			Page first = new Page(600, 450);
			Page second = new Page(600, 450);
			document.Pages.Add(first);
			document.Pages.Add(second);
			Bookmark folder = new Bookmark("Bookmarks", first);
			folder.Nodes.Add(new Bookmark("Frame 2", second, 100, 10));
			document.Bookmarks.Add(folder);

			first.Graphics.SetScaleTransform(1, 1, 0.75f, 0.75f);
			PDFFont font = new PDFFont(new Font("Arial", 12), true);	// fontconfig may give a CFF face for Arial
			first.Graphics.DrawString(40, 60, "Page one", new RGBColor(Color.Black), font, 16);
			first.Graphics.DrawString(40, 90, new float[] { 12, 12 }, "12", new RGBColor(Color.Red), font, 16);
			first.Graphics.DrawRectangle(10, 10, 100, 50, LineStyle.Empty, PDFColor.Black, new RGBColor(Color.Green), GraphicsMode.Fill);
			using (Bitmap bitmap = new Bitmap(40, 30))
			{
				first.Graphics.DrawImage(bitmap, 200, 200, 40, 30);
			}
			first.Graphics.DrawLinkToPage(new Destination(second, 0, 0), 30, 40, 100, 20);
			first.Graphics.DrawLinkToURI("http://example.invalid/", 30, 80, 100, 20);
			document.Generate(path);

			using (PdfDocument read = PdfReader.Open(path, PdfDocumentOpenMode.Import))
			{
				Assert.Equal(2, read.PageCount);
				Assert.Equal(600, read.Pages[0].Width.Point, 1);
				Assert.Equal(450, read.Pages[0].Height.Point, 1);
				Assert.Equal("Movie", read.Info.Title);
				Assert.Equal(PdfPageMode.UseOutlines, read.PageMode);
				Assert.Equal(2, read.Pages[0].Annotations.Count);
				Assert.Equal("Bookmarks", read.Outlines[0].Title);
				Assert.Equal("Frame 2", read.Outlines[0].Outlines[0].Title);
				// the embedded font is TrueType, as /FontFile2 says (a CFF file there breaks the PDF rules)
				foreach (PdfDictionary descriptor in read.Internals.GetAllObjects().OfType<PdfDictionary>().Where(d => d.Elements.GetName("/Type") == "/FontDescriptor"))
					Assert.NotEqual("OTTO", System.Text.Encoding.ASCII.GetString(descriptor.Elements.GetDictionary("/FontFile2").Stream.UnfilteredValue, 0, 4));
			}
			string text = File.ReadAllText(path, System.Text.Encoding.GetEncoding(28591));
			Assert.Contains("/FontFile2", text);
			Assert.Contains("/Subtype/Image", text);
			File.Delete(path);
		}
	}
}
