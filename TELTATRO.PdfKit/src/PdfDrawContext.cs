/*
 * Draws onto a single PDF page by translating drawing calls (text, lines, rectangles, images,
 * bookmarks and hyperlinks) into calls on the page's graphics object. The constructor scales
 * 96-unit input to 72-unit PDF points. It also seeds a matrix stack that mirrors every transform
 * sent to the page, so that link rectangles and bookmark targets can be computed in page
 * coordinates. Images pass through ProcessImage, which caches converted output in the shared
 * wrapper by content hash and registers temporary bitmaps and files there for later cleanup. Save
 * and Restore must be called in pairs, and CloseVisual throws if it is called more times than
 * OpenVisual.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using dbAutoTrack.PDFWriter;
using dbAutoTrack.PDFWriter.Graphics;

namespace TELTATRO.PdfKit
{
	/// <summary>
	/// One instance per page, while the wrapper holds state shared across the whole document: the
	/// image cache, bookmarks, the pages list and cleanup lists.
	/// </summary>
	public class PdfDrawContext : DrawInnerContext, IDrawContext
	{
		/// <summary>
		/// Nesting depth of OpenVisual calls; it never goes below zero because CloseVisual throws
		/// at zero.
		/// </summary>
		private int mOpenVisualCount;
		private Page mPage;
		private PdfDocumentWriterWrapper mWrapper;
		/// <summary>
		/// Static per-language CJK fonts shared by every instance; they are used only under
		/// LanguagePackOverride.
		/// </summary>
		private static PDFFont smJapaneseFont = new PDFFont(CJKFontFace.MSMincho);
		private static PDFFont smKoreanFont = new PDFFont(CJKFontFace.MunhwaBatangMedium);
		private static PDFFont smChineseSimplifiedFont = new PDFFont(CJKFontFace.STSong);
		private static PDFFont smChineseTraditionalFont = new PDFFont(CJKFontFace.PMingLiU);

		/// <summary>
		/// Name of the last bookmark injected on this page, used to skip an immediate repeat of the
		/// same name.
		/// </summary>
		private string mPageBookmark;
		/// <summary>
		/// Holds only the fixed 0.75 page scale, never the current transforms; it maps bookmark and
		/// link-target positions into PDF units.
		/// </summary>
		private Matrix mPageTransform;
		/// <summary>
		/// Null means no clip. IntersectClip narrows it, and only ApplyClip pushes it to the page.
		/// </summary>
		private RectangleF? mClip = null;
		private bool mAsianFontWarningShown;
		public void FillPolygon(Brush brush, PointF[] points)
		{
			// A stroke width of 0 with LineStyle.Empty and GraphicsMode.Fill paints only the
			// interior, so the black stroke colour has no effect.
			OpenVisual(); PDFColor bgColor = PdfConverter.ConvertToColor(brush);
			mPage.Graphics.DrawPolygon(points, 0, LineStyle.Empty, PDFColor.Black, bgColor, GraphicsMode.Fill); CloseVisual();
		}

		private bool mEmbeddFonts = true;
		public bool EmbeddFonts
		{
			get { return mEmbeddFonts; }
			set { mEmbeddFonts = value; }
		}
		/// <summary>
		/// The top of the stack is the current transform, mirrored from the page. The constructor
		/// pushes one entry, so Peek works as long as Save and Restore stay balanced.
		/// </summary>
		private Stack<Matrix> mMatrixStack = new Stack<Matrix>();
		private PdfAsianFontBehavior mAsianFontBehavior = PdfAsianFontBehavior.LanguagePackOverride;

		public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			// The original size is captured before ProcessImage because the returned image can
			// have other dimensions, for example a metafile rasterized to its render area, while
			// srcRect is in the original's pixels.
			int srcW = image.Width, srcH = image.Height;
			OpenVisual(); image = ProcessImage(image, destRect); 
			if (srcUnit != GraphicsUnit.Pixel)
			{
				throw new NotImplementedException();
			}
			if(imageAttr != null)
			{
				throw new NotImplementedException();
			}
			mPage.Graphics.PrepareImageForAutoRelease(image);
			// Crop path, where the image is scaled and shifted so that only srcRect falls inside
			// the clipped destRect. Example: destRect 100x50 and srcRect (10,20,50,25) of a
			// 200x100 image give sx=sy=2, so the image is drawn at (X-20,Y-40) with size 400x200.
			// An empty or full-image srcRect draws directly.
			if (srcRect.Width > 0 && srcRect.Height > 0 && srcRect != new Rectangle(0, 0, srcW, srcH))
			{
				float sx = (float)destRect.Width / srcRect.Width;
				float sy = (float)destRect.Height / srcRect.Height;
				mPage.Graphics.SaveState();
				mPage.Graphics.ClipRectangle(destRect.X, destRect.Y, destRect.Width, destRect.Height);
				mPage.Graphics.DrawImage(image, destRect.X - srcRect.X * sx, destRect.Y - srcRect.Y * sy, srcW * sx, srcH * sy);
				mPage.Graphics.RestoreState();
			}
			else
            mPage.Graphics.DrawImage(image, destRect.X, destRect.Y, destRect.Width, destRect.Height);
			CloseVisual();
		}

		public void DrawImage(CustomImage image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			// A CustomImage is either a bitmap or a renderer. The renderer draws through
			// OuterContext, so its output returns through this class's public drawing methods.
			if (image.Image != null)
			{
				DrawImage(image.Image, destRect, srcRect, srcUnit, imageAttr);
			}
			else
			{
				image.XamlRenderer.DrawImage(OuterContext, destRect, srcRect, srcUnit, imageAttr);
			}
		}

		private Image ProcessImage(Image image, Rectangle destRect)
		{
			return ProcessImage(image, destRect, destRect);
		}

		/// <summary>
		/// Results are cached in the wrapper by image content hash, so an image reused across pages
		/// is converted once. destRect is not part of the key, so a metafile keeps the raster size
		/// from its first use.
		/// </summary>
		private Image ProcessImage(Image image, Rectangle destRect, Rectangle srcRect)
		{
			Image out_;
			string imageHash = ComputeHash(image);
			if(mWrapper.SourceHashToOutputImageMap.TryGetValue(imageHash, out out_) == true)
				return out_;
			out_ = ConvertImage(image, destRect, srcRect);
			// ConvertImage returns a clone or a new bitmap that the wrapper then owns and
			// disposes. The source image stays with the caller.
			if(out_ != image)
			{
				Wrapper.ThingsToDispose.Add(out_);
			}
			mWrapper.SourceHashToOutputImageMap[imageHash] = out_;
			return out_;
		}

		private Image ConvertImage(Image image, Rectangle destRect, Rectangle srcRect)
		{
			Bitmap bmp;
			// A JPEG source is passed through as a clone unless the wrapper requests ConvertAll.
			if (image.RawFormat.Guid == ImageFormat.Jpeg.Guid && mWrapper.ImageConversion != PdfDocumentWriterWrapper.ImageConversionBehavior.ConvertAll) 
			{
				return (Image)image.Clone();
			}
			else if (image is Metafile)
			{
				// The metafile is rasterized at its render area size. The white fill is needed
				// because a new Bitmap starts out transparent.
				destRect = GraphicsHelper.GetMetafileRenderArea(image, destRect);
				bmp =  new Bitmap(destRect.Width, destRect.Height);

				using(Graphics g = Graphics.FromImage(bmp))
				{
					g.FillRectangle(Brushes.White, 0, 0, destRect.Width, destRect.Height);
					g.DrawImage(image, destRect);
				}
			}
			else
			{
				Image tempImage = image;
				// A non-metafile image whose raw format is EMF or WMF is first converted to JPEG
				// before it is copied.
				if (!IsCompatibleImage(image.RawFormat))
				{
					tempImage = GraphicsHelper.ConvertImage(image, ImageFormat.Jpeg);
				}

				// Redrawing onto a white-filled bitmap flattens transparency to white and keeps
				// the source DPI when the source has one.
				bmp = new Bitmap(tempImage.Width, tempImage.Height);
				if (tempImage.HorizontalResolution > 0)	// a bitmap made in memory by libgdiplus has none
					bmp.SetResolution(tempImage.HorizontalResolution, tempImage.VerticalResolution);
				using(Graphics g = Graphics.FromImage(bmp))
				{
					g.FillRectangle(Brushes.White, 0, 0, tempImage.Width, tempImage.Height);
					g.DrawImageUnscaled(tempImage, 0, 0);
				}
				// Only the intermediate JPEG made above is disposed here, never the caller's
				// image.
				if(tempImage != image)
				{
					tempImage.Dispose();
				}
			}
			// With ConvertToJPEG, every non-passthrough result is re-encoded through a temporary
			// file.
			if (mWrapper.ImageConversion == PdfDocumentWriterWrapper.ImageConversionBehavior.ConvertToJPEG)
			{
				bmp = (Bitmap)SaveToJpeg(bmp);
			}

			return bmp;
		}

		/// <summary>
		/// Disposes the input bitmap and returns an image loaded from the temporary JPEG. GDI+
		/// keeps such a file open, so the file is queued for deletion on the wrapper rather than
		/// deleted here.
		/// </summary>
		private Image SaveToJpeg(Image bmp)
		{
			Url file = Url.GenerateTemporary("jpg");
			int quality = mWrapper.HighQualityJPEG ? 100 : 90; // default is 100, use 90 to reduce size
			GraphicsHelper.SaveJpegImage(file, bmp, quality);
			bmp.Dispose();
            bmp = Image.FromFile(file.ToFileSystemPath());
			Wrapper.FilesToDelete.Add(file);
			return bmp;
		}

		public static string ComputeHash(Image image)
		{
			return HashAlgorithmWrapper.ComputeHash(image);
		}

		public RectangleF? Clip
		{
			get
			{
				return mClip;
			}
		}

		/// <summary>
		/// The page graphics and both matrices start with the same 0.75 scale, so positions
		/// computed from the matrices line up with what the page draws.
		/// </summary>
		public PdfDrawContext(PdfDocumentWriterWrapper w, Page page)
		{
			mWrapper = w;
			mPage = page;
			mPageTransform = new Matrix();
			float pageScale = 0.75F;
			// pdf graphics units are measured in 72'ths of an inch. XAML drawing is at 96 units
            // per inch. Thus, we need to scale by 3/4 when drawing XAML into a PDF context.
  		    mPage.Graphics.SetScaleTransform(1F, 1F, pageScale, pageScale);
			mPageTransform.Scale(pageScale, pageScale);
			mMatrixStack.Push(mPageTransform.Clone());
		}

		public PdfDocumentWriterWrapper Wrapper
		{
			get { return mWrapper; }
		}

		/// <summary>
		/// A localized subsystem name attached to every warning logged by this context.
		/// </summary>
		string mSubsystemUIString = StringResources.Get(8, "PDF Writer");
		private void LogWarning(string message)
		{
			LogEntry le = new LogEntry();
			le.Subsystem = mSubsystemUIString;
			le.Message = message;
			ExecContext.Log("Warnings", le);
		}

		/// <summary>
		/// Throws on an unbalanced call instead of letting the count go negative.
		/// </summary>
		public void CloseVisual()
		{
			if (mOpenVisualCount == 0)
			{
				throw new Exception("Unbalanced CloseVisual()");
			}
			mOpenVisualCount--;
		}

		public void Commit() { }

		public void OpenVisual()
		{
			mOpenVisualCount++;
		}

		/// <summary>
		/// Only EMF and WMF count as incompatible; every other format returns true.
		/// </summary>
		public static bool IsCompatibleImage(ImageFormat format)
		{
			if(format.Guid == ImageFormat.Emf.Guid || format.Guid == ImageFormat.Wmf.Guid)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Skips cross-reference and index entries and an immediate repeat of the last name. The
		/// position is moved up by the entry's height and then scaled. Example: a position of
		/// (100,200) with height 20 becomes (100,180) and then (75,135).
		/// </summary>
		public void InjectBookmark(BookmarkInfo info)
		{
			if (info.Name.StartsWith("$$xref$$_")) { return; }
			if (info.Name.StartsWith("$$index$$_")) { return; }
			if(mPageBookmark == info.Name)
				return;		// obviate repeat injections on bad pages

			mPageBookmark = info.Name;

			string name = RenameBookmark(info.Name);
			PointF pos = info.PagePosition;
			pos.Y = pos.Y - info.Size.Height;
			PointF[] both = { pos };
			mPageTransform.TransformPoints(both);
			pos = both[0];
			Bookmark bookmark = new Bookmark(name, mPage, pos.Y, pos.X);

			// Cached under the original, unrenamed name so that later children can find it by
			// their ParentName.
			mWrapper.BookmarksCache[info.Name] = bookmark;
			// No parent places the bookmark in the wrapper's folder, if there is one. "$$toc$$"
			// places it at the document root. Any other parent attaches it only if that parent was
			// injected earlier; otherwise it is left unattached.
			if(info.ParentName == null)
			{
				if(mWrapper.BookmarksFolder != null)
				{
					mWrapper.BookmarksFolder.Nodes.Add(bookmark); 
				}
			}
			else if(info.ParentName == "$$toc$$")
			{
				mWrapper.Document.Bookmarks.Add(bookmark);
			}
			else
			{
				if(mWrapper.BookmarksCache.ContainsKey(info.ParentName))
				{
					mWrapper.BookmarksCache[info.ParentName].Nodes.Add(bookmark);
				}
			}
		}

		/// <summary>
		/// Applies the wrapper's rename map, turns non-breaking spaces into spaces, expands the
		/// $Q$, $H$ and $P$ tokens, and cuts everything from the first "_..". Example: "Intro_..3"
		/// becomes "Intro".
		/// </summary>
		private string RenameBookmark(string name)
		{
			if(mWrapper.RenamedBookmarks != null && mWrapper.RenamedBookmarks.ContainsKey(name))
			{
				name = mWrapper.RenamedBookmarks[name];
			}

			name = name.Replace(Convert.ToChar(160), Convert.ToChar(32));
			name = name.Replace("$Q$", "?");
			name = name.Replace("$H$", "#");
			name = name.Replace("$P$", "%");

			int idx = name.IndexOf("_..");
			if (idx > -1)
			{
				// end is the length of the tail, so the substring keeps exactly idx characters.
				int end = name.Length - idx;
				name = name.Substring(0, name.Length - end);
			}

			return name;
		}

		public TextRenderingHint TextRenderingHint { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		/// <summary>
		/// widths holds one advance per character. Each replacement swaps one character for one
		/// character, so index j stays aligned with widths.
		/// </summary>
		public void DrawGlyphs(string text, Font font, Brush brush, float x, float y, float[] widths)
		{
			text = text.Replace("\n", " ");
			text = text.Replace("\r", " ");
			text = text.Replace("\t", " ");
            // Replacing weird dash character
            text = text.Replace('‑', '-');

            text = text.Replace('（', '(');// CHINESE FULL WIDTH CHARACTERS
            text = text.Replace('）', ')');// CHINESE FULL WIDTH CHARACTERS

			// Wingdings character 162 is drawn as an "o" in Courier New, two units larger and
			// raised by half that size.
			if (font.FontFamily.Name == "Wingdings" && text.Length == 1 && text[0] == 162)
			{
				float s = font.Size + 2;
				y = y - (s / 2);
				font = new Font("Courier New", s, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
				text = "o";
			}
			// Whitespace-only text returns before OpenVisual, so no visual is opened.
			if (text.Trim() == "")
				return;

			OpenVisual();

			bool usingFallbackFont = false;
			// If the font cannot be converted, a warning is logged once per font name for the
			// whole document through the wrapper. The text then uses the system default font with
			// the same style.
			PDFFont pdfFont = PdfConverter.Convert(font, mEmbeddFonts);
			
			if (pdfFont == null)
			{
				if (!mWrapper.FontWarningsShown.ContainsKey(font.Name))
				{
					LogWarning(string.Format(StringResources.Get(1, "Failed to convert to PDF font: {0}"), font.Name));
					mWrapper.FontWarningsShown[font.Name] = true;
				}

				using (Font fallbackFont = new Font(SystemFonts.DefaultFont, font.Style))
				{
					pdfFont = PdfConverter.Convert(fallbackFont, mEmbeddFonts);
				}
				// When a fallback or Asian font is in use, the widths are not passed to
				// DrawString, so the library uses that font's own metrics.
				usingFallbackFont = true;
			}

			RGBColor fillColor = PdfConverter.ConvertToColor(brush);

			float fs = GetFontSize(font);
			y = GetFontPosition(font, y);

			int j = 0;
			float origX = x;
			float totalWidth = 0;
			PDFFont lastFont = null;
			PDFFont newFont = null;

			// Next, check if we have the luxury of drawing all the glyphs with a single 
			// language set.
			bool singleLanguageFound = true;
			bool useCJKSpecialHandler = false;
			// The first pass finds out whether every character maps to the same PDF font, stopping
			// at the first change. When it finishes, newFont is the font for the whole string.
			foreach (char c in text)
			{
				lastFont = newFont;
				newFont = null;
				if (mAsianFontBehavior != PdfAsianFontBehavior.DontOverride)
				{
					LanguageSet lang = GetLanguage(c);
					if (lang == LanguageSet.TraditionalChinese || lang == LanguageSet.SimplifiedChinese
						|| lang == LanguageSet.Japanese || lang == LanguageSet.Korean)
					{
						useCJKSpecialHandler = true;
						newFont = GetAsianFont(lang, font);
						usingFallbackFont = true;
					}
				}
				if (newFont == null)
				{
					newFont = pdfFont;
				}
				if (lastFont != null && lastFont != newFont)
				{
					singleLanguageFound = false;
					break;
				}
			}

			if (singleLanguageFound)
			{
				// The summed width is needed only for the hyperlink rectangle below.
				foreach (float w in widths) { float fw = (float)w;  totalWidth += fw; }
                mPage.Graphics.DrawString(origX, y, usingFallbackFont ? null : widths, text, fillColor, newFont, fs);
			}
			else
			{
				// First case: a single language was not found.  We'll need to call DrawString on 
				// every character individually.
				foreach (char c in text)
				{
					newFont = null;
					if (useCJKSpecialHandler == true)
					{
						LanguageSet lang = GetLanguage(c);
						if (lang == LanguageSet.TraditionalChinese || lang == LanguageSet.SimplifiedChinese
							|| lang == LanguageSet.Japanese || lang == LanguageSet.Korean)
						{
							newFont = GetAsianFont(lang, font);
						}
					}

					if (newFont == null)
					{
						newFont = pdfFont;
					}

					float x_char = origX + totalWidth;
					mPage.Graphics.DrawString(x_char, y, c.ToString(), fillColor, newFont, fs);
					totalWidth += widths[j++];
				}
			}

			if (HyperlinkStack.Count > 0)
			{
				AddHyperlink(origX, y, totalWidth, fs);
			}

			CloseVisual();
		}

		/// <summary>
		/// MinchoOverride ignores the language and converts a system Asian font.
		/// LanguagePackOverride picks one of the static fonts. DontOverride returns null, and
		/// callers then keep the converted base font.
		/// </summary>
		private PDFFont GetAsianFont(LanguageSet lang, Font font)
		{
			PDFFont retVal = null;
			if (mAsianFontBehavior == PdfAsianFontBehavior.MinchoOverride)
			{
				Font asianFont = PdfConverter.GetAsianFont(font);
				if (asianFont == null)
				{
					LogWarning(StringResources.Get(2, "The font MS-Mincho was not found on the system. Asian characters may not display correctly."));
				}
				else
				{
					retVal = PdfConverter.Convert(asianFont, mEmbeddFonts);
					// The embedding-failure warning is logged only once per context.
					if (retVal == null && !mAsianFontWarningShown)
					{
						mAsianFontWarningShown = true;
						LogWarning(StringResources.Get(7, "The font MS-Mincho could not be embedded. Asian characters may not display correctly."));
					}
				}
			}
			else if (mAsianFontBehavior == PdfAsianFontBehavior.LanguagePackOverride)
			{
				switch (lang)
				{
					case LanguageSet.Japanese:
						retVal = smJapaneseFont;
						break;
					case LanguageSet.Korean:
						retVal = smKoreanFont;
						break;
					case LanguageSet.SimplifiedChinese:
						retVal = smChineseSimplifiedFont;
						break;
					case LanguageSet.TraditionalChinese:
						retVal = smChineseTraditionalFont;
						break;
					default:
						break;
				}
			}
			return retVal;
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y)
		{
			text = text.Replace("\n", " ");
			text = text.Replace("\r", " ");
			text = text.Replace("\t", " ");

			OpenVisual();
			PDFFont pdfFont = PdfConverter.Convert(font, mEmbeddFonts);
			RGBColor fillColor = PdfConverter.ConvertToColor(brush);

			float usedFontSz = GetFontSize(font);
			float usedY = y;
			y = GetFontPosition(font, y);
			// The link width is measured with GDI+ on a screen Graphics, and the link height is
			// the scaled font size.
			mPage.Graphics.DrawString(x, y, text, fillColor, pdfFont, usedFontSz);
			if (HyperlinkStack.Count > 0)
			{
				float w;
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					w = g.MeasureString(text, font).Width;
				}
				AddHyperlink(x, usedY, w, usedFontSz);
			}
			CloseVisual();
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect)
		{
			DrawString(text, font, brush, layoutRect, StringFormat.GenericDefault);
		}

		/// <summary>
		/// SizeInPoints times 4/3 gives the size in 96-unit space, which the page scale brings back
		/// to points. Example: 12pt becomes 16, which is drawn as 12 on the page.
		/// </summary>
		private float GetFontSize(Font font)
		{
			return (float)(font.SizeInPoints * (4.0 / 3.0));
		}
		/// <summary>
		/// The ascender is added because callers pass the top of the text while the PDF draws at
		/// the baseline.
		/// </summary>
		private float GetFontPosition(Font font, float y)
		{
			return y + CustomFont.GetAscender(font);
		}

		/// <summary>
		/// Both corners are mapped through the current matrix. Example: (10,20) with w=50, h=16 and
		/// scale 0.75 gives (7.5,15) and (45,27), so the rectangle is 37.5 by 12 at (7.5,3).
		/// </summary>
		private void AddHyperlink(float x, float y, float w, float h)
		{
			IUrl hyperlink = HyperlinkStack.Peek();
			Matrix m = mMatrixStack.Peek();
			PointF[] pts = { new PointF(x, y), new PointF(x + w, y + h) };
			m.TransformPoints(pts);
			float width = pts[1].X - pts[0].X;
			float height = pts[1].Y - pts[0].Y;
			float xx = pts[0].X;
			float yy = pts[0].Y - height;
			// A BookmarkInfo tag makes an internal link. The target page index must exist in the
			// wrapper, and the target position is mapped through the page scale only, just as
			// bookmarks are.
			if(hyperlink.Tag != null)
			{
				BookmarkInfo tag = (BookmarkInfo)hyperlink.Tag;
				if (!tag.PageIndex.HasValue || tag.PageIndex.Value >= mWrapper.Pages.Count)
				{
					return;	// PDFWriter crashes on bad pages
				}

				Page pdfPage = mWrapper.Pages[tag.PageIndex.Value];
				PointF pagePos = tag.PagePosition;
				PointF[] pagePt = { pagePos };
				mPageTransform.TransformPoints(pagePt);
				pagePos = pagePt[0];
				Destination dest = new Destination(pdfPage, pagePos.Y - tag.Size.Height, pagePos.X);
				mPage.Graphics.DrawLinkToPage(dest, xx, yy, width, height);
				if (!string.IsNullOrEmpty(tag.Name))
				{
					string bookmark = tag.Name;
					// The target name is recorded on the outer context as a used bookmark.
					OuterContext.UsedBookmarks.Add(bookmark);
				}
			}
			else
			{
				mPage.Graphics.DrawLinkToURI(hyperlink.ToString(), xx, yy, width, height);
			}
		}

		public SizeF MeasureString(string text, Font font)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// The language is first guessed from the glyph. An xml:lang value on top of the outer
		/// context's stack overrides the guess, but only for characters not guessed as Default.
		/// Example: with "ko" on the stack, a Han character becomes Korean while a Latin letter
		/// stays Default.
		/// </summary>
		private LanguageSet GetLanguage(char c)
		{
			LanguageSet retVal = GetLanguageSet(c);
			string lang = null;
			LanguageSet? xmlLangOverride = null;
			if (OuterContext.LanguageStack.Count > 0)
			{
				lang = OuterContext.LanguageStack.Peek();
			}
			if (lang == "zh-tw") { xmlLangOverride = LanguageSet.TraditionalChinese; }
			if (lang == "zh-cn") { xmlLangOverride = LanguageSet.SimplifiedChinese; }
			if (lang == "ko") { xmlLangOverride = LanguageSet.Korean; }
			if (lang == "ja-jp" || lang == "ja") { xmlLangOverride = LanguageSet.Japanese; }
			// Treat the ideographic full stop and comma as Japanese
			if (c == (char)12290 || c == (char)12289) { retVal = LanguageSet.Japanese; }
			
			// Overriding language behavior when we need to.
			if (xmlLangOverride.HasValue && retVal != LanguageSet.Default)
				return xmlLangOverride.Value;
			
			// Otherwise returning the language set as guessed from the glyph.
			return retVal;
		}

		#region IDrawContext Members

		/// <summary>
		/// Behaves like the x,y overload, except that the hyperlink is added before the text is
		/// drawn.
		/// </summary>
		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat sfmt)
		{
			text = text.Replace("\n", " ");
			text = text.Replace("\r", " ");
			text = text.Replace("\t", " ");

			OpenVisual();
			PDFFont pdfFont = PdfConverter.Convert(font, mEmbeddFonts);
			RGBColor fillColor = PdfConverter.ConvertToColor(brush);

			float usedFontSz = GetFontSize(font);
			float usedY = y;
			y = GetFontPosition(font, y);
			if (HyperlinkStack.Count > 0)
			{
				float w;
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					w = g.MeasureString(text, font).Width;
				}
				AddHyperlink(x, usedY, w, usedFontSz);
			}
			mPage.Graphics.DrawString(x, y, text, fillColor, pdfFont, usedFontSz);
			CloseVisual();
		}

		/// <summary>
		/// The text is drawn at the layout rectangle's top-left corner, and a hyperlink covers the
		/// whole rectangle.
		/// </summary>
		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect, StringFormat sfmt)
		{
			text = text.Replace("\n", " ");
			text = text.Replace("\r", " ");
			text = text.Replace("\t", " ");

			OpenVisual();
			PDFFont pdfFont = PdfConverter.Convert(font, mEmbeddFonts);
			RGBColor fillColor = PdfConverter.ConvertToColor(brush);

			float usedFontSz = GetFontSize(font);
			float x = layoutRect.X;
			float y = layoutRect.Y;
			y = GetFontPosition(font, y);
			mPage.Graphics.DrawString(x, y, text, fillColor, pdfFont, usedFontSz);
			if (HyperlinkStack.Count > 0)
			{
				AddHyperlink(layoutRect.X, layoutRect.Y, layoutRect.Width, layoutRect.Height);
			}
			CloseVisual();
		}

		public void DrawPath(Pen pen, GraphicsPath path)
		{
			throw new NotImplementedException();
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			throw new NotImplementedException();
		}

		public RectangleF GetBounds(Region region)
		{
			throw new NotImplementedException();
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			LineStyle ls = PdfConverter.ConvertToLineStyle(pen);
			float width = pen.Width;
			// The pen width is passed in source units, so the page scale applies to it as well.
			mPage.Graphics.DrawLine(x1, y1, x2, y2, width, ls, c);
			CloseVisual();
		}

		public void DrawLines(Pen pen, PointF[] lines)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			LineStyle ls = PdfConverter.ConvertToLineStyle(pen);
			mPage.Graphics.DrawLines(lines, pen.Width, ls, c, false);
			CloseVisual();
		}

		public void DrawLines(Pen pen, Point[] lines)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			LineStyle ls = PdfConverter.ConvertToLineStyle(pen);
			// Integer points are widened to PointF so that the float overload of the library can
			// be used.
			PointF[] pdfLine = new PointF[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				pdfLine[i] = new PointF((float)lines[i].X, (float)lines[i].Y);
			}
			mPage.Graphics.DrawLines(pdfLine, pen.Width, ls, c, false);
			CloseVisual();
		}

		public void DrawCurve(Pen pen, PointF[] pts)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			LineStyle ls = PdfConverter.ConvertToLineStyle(pen);
			throw new NotImplementedException();
		}

		public void DrawCurve(Pen pen, Point[] pts)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			LineStyle ls = PdfConverter.ConvertToLineStyle(pen);
			throw new NotImplementedException();
		}

		public void DrawRectangle(Pen pen, Rectangle r)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			// Only the pen colour is used for the outline.
			mPage.Graphics.DrawRectangle(r.X, r.Y, r.Width, r.Height, c);
			CloseVisual();
		}

		public void DrawRectangle(Pen pen, RectangleF r)
		{
			OpenVisual();
			RGBColor c = PdfConverter.ConvertToColor(pen);
			mPage.Graphics.DrawRectangle(r.X, r.Y, r.Width, r.Height, c);
			CloseVisual();
		}

		public void FillRectangle(Brush brush, RectangleF r)
		{
			if (brush is TextureBrush)
			{
				// A texture fill rounds the float rectangle to integers through GraphicsHelper.
				FillWithTexture(brush as TextureBrush, GraphicsHelper.ToRectangle(r));
			}
			else
			{
				OpenVisual();
				RGBColor bgColor = PdfConverter.ConvertToColor(brush);
				mPage.Graphics.DrawRectangle(r.X, r.Y, r.Width, r.Height,
					LineStyle.Empty, PDFColor.Black, bgColor, GraphicsMode.Fill);
				CloseVisual();
			}
		}

		public void FillRectangle(Brush brush, Rectangle r)
		{
			if (brush is TextureBrush)
			{
				FillWithTexture(brush as TextureBrush, r);
			}
			else if(brush is LinearGradientBrush)
			{
				FillWithLinearGradientBrush(brush as LinearGradientBrush, r);
			}
			else
			{
				OpenVisual();
				RGBColor bgColor = PdfConverter.ConvertToColor(brush);
				mPage.Graphics.DrawRectangle(r.X, r.Y, r.Width, r.Height,
					LineStyle.Empty, PDFColor.Black, bgColor, GraphicsMode.Fill);
				CloseVisual();
			}
		}

		/// <summary>
		/// The gradient is rasterized: the translation maps r's corner to the bitmap origin.
		/// srcRect equals the bitmap size, so DrawImage takes its direct, uncropped path.
		/// </summary>
		private void FillWithLinearGradientBrush(LinearGradientBrush linearGradientBrush, Rectangle r)
		{
			Bitmap imageToRender = new Bitmap(r.Width, r.Height);
			Wrapper.ThingsToDispose.Add(imageToRender);
			using (Graphics internalDrawingSurface = Graphics.FromImage(imageToRender))
			{
				internalDrawingSurface.TranslateTransform(-r.X, -r.Y);
				internalDrawingSurface.FillRectangle(linearGradientBrush, r);
				Rectangle relSrcRect = new Rectangle(0, 0, r.Width, r.Height);
				DrawImage(imageToRender, r, relSrcRect, GraphicsUnit.Pixel, null);
			}
		}
		
		/// <summary>
		/// A texture whose size matches r exactly is drawn once inside the current clip; any other
		/// size is tiled.
		/// </summary>
		public void FillWithTexture(TextureBrush tb, Rectangle r)
		{
			OpenVisual();
			int imw = tb.Image.Width;
			int imh = tb.Image.Height;
			Image img = ProcessImage(tb.Image, new Rectangle(0, 0, imw, imh));
			if (r.Width != imw || r.Height != imh)
			{
				FillWithTextureTile(img, imw, imh, r);
			}
			else
			{
				mPage.Graphics.SaveState();
				ApplyClip();
				mPage.Graphics.PrepareImageForAutoRelease(img);
				mPage.Graphics.DrawImage(img, r.X, r.Y, imw, imh, SizeMode.ForceDimensions, null);
				mPage.Graphics.RestoreState();
				CloseVisual();
			}
		}
		public void FillWithTextureTile(Image img, int imw, int imh, Rectangle r)
		{
			// Returns early on a zero dimension, which would otherwise make the tiling loops never
			// advance.
			if (imw == 0 || imh == 0)
			{
				return;
			}
			OpenVisual();
			mPage.Graphics.SaveState();
			ApplyClip();
			// ClipRectangle intersects with any clip set by ApplyClip, so tiles stay inside both.
			mPage.Graphics.ClipRectangle(r.X, r.Y, r.Width, r.Height);
			{
				// Tiles are drawn until they cover the rectangle, and the clip to the rectangle
				// trims the overflow. For a height of 100 and tiles 40 high, rows start at 0, 40
				// and 80.
				for (int y = 0; y < r.Height; y += imh)
				{
					for (int x = 0; x < r.Width; x += imw)
					{
						mPage.Graphics.PrepareImageForAutoRelease(img);
						mPage.Graphics.DrawImage(img, r.X + x, r.Y + y, imw, imh,
							SizeMode.ForceDimensions, null);
					}
				}
			}
			mPage.Graphics.RestoreState();
			CloseVisual();
		}

		/// <summary>
		/// Duplicates the top matrix so that transforms applied after Save are dropped by Restore,
		/// and saves the page's graphics state alongside it.
		/// </summary>
		public IDrawContextState Save()
		{
			mMatrixStack.Push(mMatrixStack.Peek().Clone());
			mPage.Graphics.SaveState();
			return new PdfDrawContextState(this);
		}

		public void Restore(IDrawContextState state)
		{
			mMatrixStack.Pop();
			mPage.Graphics.RestoreState();
			// The clip is taken back only from a PdfDrawContextState; other state types leave
			// mClip unchanged.
			if (state is PdfDrawContextState)
			{
				mClip = ((PdfDrawContextState)state).Clip;
			}
		}

		public void TranslateTransform(int x, int y)
		{
			// Each transform updates the mirror matrix and the page together; if one were left
			// out, link rectangles would drift from the drawn content.
			mMatrixStack.Peek().Translate(x, y);
			mPage.Graphics.SetTranslateTransform(x, y);
		}

		public void TranslateTransform(float x, float y)
		{
			mMatrixStack.Peek().Translate(x, y);
			mPage.Graphics.SetTranslateTransform(x, y);
		}

		public void RotateTransform(double a)
		{
			// The matrix and the page both receive 360 minus a. Example: a=30 gives 330 for both.
			double d = 360 - a;
			mMatrixStack.Peek().Rotate((float)d);
			mPage.Graphics.SetRotateTransform(0, 0, (float)d);
		}

		public void RotateTransformAt(double a, double cx, double cy)
		{
			double d = 360 - a;
			mMatrixStack.Peek().RotateAt((float)d, new PointF((float)cx, (float)cy));
			mPage.Graphics.SetRotateTransform((float)cx, (float)cy, (float)d);
		}

		public void ScaleTransform(float x, float y)
		{
			throw new NotImplementedException();
		}

		public void SetClip(GraphicsPath rect)
		{
			// Unsupported until PDF Writer source is modified
		}

		public void IntersectClip(GraphicsPath rect)
		{
			// Unsupported until PDF Writer source is modified
		}

		/// <summary>
		/// Within this class, only the texture fills call this, inside their own
		/// SaveState/RestoreState.
		/// </summary>
		public void ApplyClip()
		{
			if (mClip != null)
			{
				mPage.Graphics.ClipRectangle(mClip.Value.X, mClip.Value.Y, mClip.Value.Width, mClip.Value.Height);
			}
		}

		/// <summary>
		/// The first call sets the clip, and later calls intersect with it. Example: (0,0,100,100)
		/// and (50,50,100,100) give (50,50,50,50); rectangles that do not overlap give an empty
		/// one.
		/// </summary>
		public void IntersectClip(RectangleF rect)
		{
			if (!mClip.HasValue)
			{
				mClip = rect;
			}
			else
			{
				mClip = RectangleF.Intersect(mClip.Value, rect);
			}
		}

		public void IntersectClip(Rectangle rect)
		{
			IntersectClip(GraphicsHelper.ToRectangleF(rect));
		}
		#endregion
		#region IDrawContext Members

		/// <summary>
		/// Explicit interface members forward to the base class's storage, so both access paths
		/// share the same stack and context.
		/// </summary>
		Stack<IUrl> IDrawContext.HyperlinkStack
		{
			get
			{
				return base.HyperlinkStack;
			}
			set
			{
				base.HyperlinkStack = value;
			}
		}

		DrawContext IDrawContext.OuterContext
		{
			get
			{
				return base.OuterContext;
			}
			set
			{
				base.OuterContext = value;
			}
		}

		#endregion
	}
}
