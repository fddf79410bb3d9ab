/*
 * Tests the capture editor's library pieces directly, with no editor window: applying and undoing
 * profiles on overlay XML, finding palette files, spell checking a shape's text, compiling a
 * capture to a web page, and grabbing a screen region. Each test builds its own XML in memory or
 * writes files into a fresh temporary folder, then checks the result. Tests that write files
 * delete them at the end. The palette test touches the user's real documents folder and removes
 * only what it created. The screen test needs a display it can draw a window on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using Xunit;

namespace Tests
{
	public class CaptureEditorApiTests
	{
		/// <summary>
		/// Gives each test its own empty folder, named with a new GUID so parallel or repeated runs
		/// never share files; the caller deletes it.
		/// </summary>
		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Returns the ImageOverlay element, not the document root, holding one layer with one
		/// rectangle; every call yields the same XML text, which the undo check below relies on.
		/// </summary>
		static XmlNode NewOverlay()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<fileProperties><ImageOverlay><OriginalImage Format=\"png\" ExportFormat=\"bmp\"/>"
				+ "<Shapes><Shape Type=\"Rectangle\" X=\"1\"/></Shapes></ImageOverlay></fileProperties>");
			return doc.DocumentElement.FirstChild;
		}

		// A profile stamps the image with where it is and a hash of its content, brings in its
		// settings and layers (replacing the layers of an earlier application), and the recorded
		// state undoes all of it; an edit of the profile shows as another hash.
		[Fact]
		public void ProfileAppliedToAnOverlayAndItsHash()
		{
			string folder = NewFolder();
			ProfileFile profile = new ProfileFile();
			profile.Root.Attributes.Append(profile.Root.OwnerDocument.CreateAttribute("ExportFormat")).Value = "jpg";
			profile.Root.AppendChild(profile.Root.OwnerDocument.CreateElement("Shapes")).InnerXml = "<Shape Type=\"Bubble\">Logo</Shape>";
			profile.SourceUrl = new Url(Path.Combine(folder, "Web.capro"));
			profile.Save();
			ProfileFile loaded = new ProfileFile();
			loaded.Load(profile.SourceUrl);

			XmlNode overlay = NewOverlay();
			string before = overlay.OuterXml;
			ProfileApplicationSettings replace = new ProfileApplicationSettings { ShapesMode = ProfileShapesApplicationMode.ReplaceOnTop };
			ProfileApplicationState first = new ProfileApplicationState();
			loaded.ApplyTo(overlay, replace, first);
			// A second application with a fresh state replaces the layer the first one added, so
			// the overlay ends with two layers, its own and the profile's, not three.
			loaded.ApplyTo(overlay, replace, new ProfileApplicationState());

			Assert.Equal(profile.SourceUrl.ToString(), overlay.Attributes["Profile"].Value);
			Assert.Equal(loaded.ComputeHash(), overlay.Attributes["ProfileHash"].Value);
			Assert.Equal("jpg", overlay["OriginalImage"].Attributes["ExportFormat"].Value);
			XmlNodeList layers = overlay.SelectNodes("Shapes");
			Assert.Equal(2, layers.Count);
			Assert.Equal("Logo", layers[1].InnerText);
			Assert.NotNull(layers[1].Attributes["Profile"]);

			// The hash is recomputed from the loaded profile's current XML, so this edit, made
			// after applying, no longer matches the stamped value.
			loaded.Root.Attributes["ExportFormat"].Value = "gif";
			Assert.NotEqual(overlay.Attributes["ProfileHash"].Value, loaded.ComputeHash());

			XmlNode other = NewOverlay();
			ProfileApplicationState state = new ProfileApplicationState();
			// Applies the saved instance rather than the loaded one, which was just edited, and
			// records what it did in state for the undo below.
			profile.ApplyTo(other, new ProfileApplicationSettings { ShapesMode = ProfileShapesApplicationMode.AddOnBottom }, state);
			Assert.Equal("Logo", other.SelectNodes("Shapes")[0].InnerText);
			ProfileFile.UndoApplyTo(other, state);
			// The before text came from the first overlay, but NewOverlay builds identical XML, so
			// a full undo must reproduce it exactly.
			Assert.Equal(before, other.OuterXml);
			Directory.Delete(folder, true);
		}

		// Palettes are the .capal files of a folder under the user's documents, the user palette
		// one of them.
		[Fact]
		public void PaletteFoldersFromTheInterchange()
		{
			IUrl folder = CapturePaletteInterchange.GetPalettesFolder();
			Assert.True(Url.UserDocumentsPath.IsPrefixOf(folder));
			Assert.Equal(folder.ToFileSystemPath(), CapturePaletteInterchange.GetUserPalette().ToFolder().ToFileSystemPath());
			// Records whether the folder already existed, so cleanup removes the folder only if
			// this test made it.
			bool existed = folder.DoesDirectoryExist();
			Directory.CreateDirectory(folder.ToFileSystemPath());
			// The GUID prefix keeps these files apart from any real palettes the user has there.
			string id = Guid.NewGuid().ToString("N");
			string a = Path.Combine(folder.ToFileSystemPath(), id + "a.capal");
			string b = Path.Combine(folder.ToFileSystemPath(), id + "b.capal");
			string c = Path.Combine(folder.ToFileSystemPath(), id + "c.txt");
			try
			{
				foreach (string f in new[] { a, b, c })
					File.WriteAllText(f, "<CapturePalette><Shapes/></CapturePalette>");
				UrlList palettes = CapturePaletteInterchange.GetUserPalettes();
				Assert.Contains(palettes, u => u.ToFileSystemPath() == a);
				Assert.Contains(palettes, u => u.ToFileSystemPath() == b);
				Assert.DoesNotContain(palettes, u => u.ToFileSystemPath() == c);
			}
			finally
			{
				foreach (string f in new[] { a, b, c })
					File.Delete(f);
				if (!existed)
					Directory.Delete(folder.ToFileSystemPath(), true);
			}
		}

		// The words of a shape's text that no dictionary knows are errors at their places in the
		// text; ignored words and words with digits are not; auto-change words are replaced.
		[Fact]
		public void SpellingErrorsFoundInAShapesText()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes><Shape Type=\"Bubble\">Clik the Save buton to keep teh file v2beta, Mimic.</Shape></Shapes>");
			Shape shape = Shape.CreateShape(doc.DocumentElement.FirstChild);

			SpellChecker spell = new SpellChecker();
			// Mimic is ignored, teh is auto-changed to the, and v2beta carries a digit. That
			// leaves Clik and buton as the only errors.
			spell.IgnoredWords = new IgnoredWordsDictionary("Mimic");
			spell.AutoChangeDictionary = new SpellDictionary();
			spell.AutoChangeDictionary.Add("teh", "the");
			spell.PushLanguage("en");
			SpellErrorList errors = new SpellErrorList();
			// The returned text has the auto-changes applied, and the error positions index into
			// that text.
			string result = spell.SpellCheckWords(shape.PlainTextToEdit, errors);

			Assert.Equal("Clik the Save buton to keep the file v2beta, Mimic.", result);
			Assert.Equal(new[] { "Clik", "buton" }, errors.ConvertAll(e => e.Word).ToArray());
			Assert.Equal(result.IndexOf("buton"), errors[1].StartPosition);
			// Looks the error up by a position inside the word (two characters in, length one),
			// not by its start.
			Assert.Same(errors[1], errors.FindError(result.IndexOf("buton") + 2, 1));
			errors[1].LoadSuggestions();
			Assert.Contains("button", errors[1].Suggestions);
			// Removes by word, so the Clik entry goes and buton stays.
			errors.Remove("Clik");
			Assert.Single(errors);
		}

		/// <summary>
		/// A picture source of a fixed 200×100 size, with a blue bitmap and an empty DrawInto; the
		/// gif size and the img width and height asserted below come from this size.
		/// </summary>
		class SolidRenderer : TELTATRO.AppKit.IDrawContextRenderable
		{
			public Size DrawingSize { get { return new Size(200, 100); } }
			public void DrawInto(TELTATRO.AppKit.DrawContext g) { }
			public Bitmap CreateBitmap()
			{
				Bitmap b = new Bitmap(200, 100);
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(Color.Blue);
				return b;
			}
		}

		// A capture sent to a web page is its picture, in the profile's export format, and a page
		// showing it with an image map area for each visible shape that links somewhere.
		[Fact]
		public void CaptureCompiledToAWebPage()
		{
			string folder = NewFolder();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<ImageOverlay><Shapes><Shape Type=\"Rectangle\" X=\"10\" Y=\"20\" Width=\"30\" Height=\"40\" href=\"a.htm?x=1&amp;y=2\" alt=\"Go\"/>"
				+ "<Shape Type=\"Oval\" X=\"50\" Y=\"5\" Width=\"9\" Height=\"9\"/></Shapes>"
				+ "<Shapes Hidden=\"True\"><Shape Type=\"Rectangle\" X=\"1\" Y=\"1\" Width=\"5\" Height=\"5\" href=\"hidden.htm\"/></Shapes></ImageOverlay>");
			LayerCollection layers = new LayerCollection(null);
			layers.Load(doc.DocumentElement);
			ProfileFile profile = new ProfileFile();
			((XmlElement)profile.Root).SetAttribute("ExportFormat", "gif");
			CaptureCompiler cc = new HtmlCaptureCompiler { TargetFolder = new Url(folder).AddFolder("web"), TargetName = "Shot", Layers = layers, Renderer = new SolidRenderer(), Profile = profile };
			// The page comes first, then the picture, whose extension follows the profile's
			// ExportFormat of gif.
			Assert.Equal(new[] { "Shot.htm", "Shot.gif" }, cc.ComputeFilesToGenerate().ConvertAll(u => u.Name).ToArray());
			cc.Compile();

			using (Image image = Image.FromFile(Path.Combine(folder, "web", "Shot.gif")))
				Assert.Equal(new Size(200, 100), image.Size);
			string page = File.ReadAllText(Path.Combine(folder, "web", "Shot.htm"));
			Assert.Contains("<img src=\"Shot.gif\" width=\"200\" height=\"100\"", page);
			// The coords are left, top, right, bottom: 10,20 plus a width of 30 and a height of 40
			// gives 40,60. The escaped ampersand in href is kept as written.
			Assert.Contains("<area shape=\"rect\" coords=\"10,20,40,60\" href=\"a.htm?x=1&amp;y=2\" alt=\"Go\">", page);
			Assert.DoesNotContain("hidden.htm", page);
			// Only one area: the oval has no href, and the hidden layer's linked rectangle is left
			// out.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "<area"));
			Directory.Delete(folder, true);
		}

		// A screen region is copied into a bitmap of its size with the pixels on the screen there
		// (under xvfb, the virtual screen, here showing a red window).
		[Fact]
		public void RegionCapturedIntoABitmap()
		{
			// An empty rectangle gives no bitmap, rather than a zero-sized one.
			Assert.Null(CaptureController.CaptureScreenRectangle(Rectangle.Empty));
			using (Form form = new Form())
			{
				form.FormBorderStyle = FormBorderStyle.None;
				form.StartPosition = FormStartPosition.Manual;
				// The borderless window covers screen x 40 to 160 and y 40 to 130.
				form.Bounds = new Rectangle(40, 40, 120, 90);
				form.BackColor = Color.Red;
				form.Show();
				// Pumps messages for about a second, twenty times 50 ms, so the window is shown
				// and painted red before the screen is read.
				for (int i = 0; i < 20; i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				// The region, x 60 to 92 and y 50 to 74, lies wholly inside the window; bitmap
				// pixel (16,12) is screen point (76,62).
				using (Bitmap b = CaptureController.CaptureScreenRectangle(new Rectangle(60, 50, 32, 24)))
				{
					Assert.Equal(new Size(32, 24), b.Size);
					Color c = b.GetPixel(16, 12);
					Assert.Equal(Color.Red.ToArgb(), c.ToArgb());
				}
			}
		}
	}
}
