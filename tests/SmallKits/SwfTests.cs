using System;
using System.Drawing;
using System.IO;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.FlexSdkKit;
using TELTATRO.SwfKit;
using Xunit;

namespace Tests
{
	public class SwfTests
	{
		/// <summary>
		/// Three bitmaps at 0, 500 and 1000 ms at 10 frames a second: frames 0-4, 5-9 and a last
		/// one, so the clip is 1.1 s long; the scanner reads that from the header.
		/// </summary>
		[Fact]
		public void VideoClipWrittenAsSwfScansBack()
		{
			string path = Path.Combine(Path.GetTempPath(), "clip-" + Guid.NewGuid().ToString("N") + ".swf");
			SwfVideoWriter writer = new SwfVideoWriter(new Url(path), new Size(64, 48), 10, 10);
			using (Bitmap bitmap = new Bitmap(64, 48))
			{
				writer.WriteSample(bitmap, 0);
				writer.WriteSample(bitmap, 50);
				writer.WriteSample(bitmap, 500);
				writer.WriteSample(bitmap, 1000);
			}
			long length = writer.Length;
			writer.WriteEnd();

			Assert.Equal(length + 4, new FileInfo(path).Length);
			SwfScanner scanner = new SwfScanner(new Url(path));
			Assert.True(scanner.TryParse());
			Assert.Equal(new Size(64, 48), scanner.MovieSize);
			Assert.Equal(1.1, scanner.Info.Duration, 3);
			File.WriteAllText(path, "not a movie");
			Assert.False(new SwfScanner(new Url(path)).TryParse());
			File.Delete(path);
		}

		/// <summary>
		/// The flex-config file keeps a title with &amp; and &lt; as text, escaped in the saved XML, and
		/// reads it back as set; a null string is stored as an empty element.
		/// </summary>
		[Fact]
		public void FlexConfigKeepsValuesAsText()
		{
			string path = Path.Combine(Path.GetTempPath(), "flex-" + Guid.NewGuid().ToString("N") + "-config.xml");
			FlexConfigFile config = new FlexConfigFile();
			config.Title = "Tom & Jerry <1>";
			config.Description = null;
			config.SaveTo(new Url(path));

			Assert.Contains("<title>Tom &amp; Jerry &lt;1&gt;</title>", File.ReadAllText(path));
			XmlDocument saved = new XmlDocument();
			saved.Load(path);
			Assert.Equal("Tom & Jerry <1>", saved.SelectSingleNode("/flex-config/metadata/title").InnerText);
			Assert.Equal("", saved.SelectSingleNode("/flex-config/metadata/description").InnerText);
			Assert.Equal("Tom & Jerry <1>", config.Title);
			File.Delete(path);
		}
	}
}
