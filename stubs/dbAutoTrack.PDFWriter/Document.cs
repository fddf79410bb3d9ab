// Stand-in for the commercial library dbAutoTrack.PDFWriter (document, pages, fonts, bookmarks),
// with the members that 010 PdfKit uses. It hands the work on to the served package PDFsharp:
// pages and drawing go to a PdfDocument, bookmarks become PDF outlines when Generate writes the
// file. Coordinates are PDFWriter's: points, origin at the top left of the page, y downwards.
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace dbAutoTrack.PDFWriter
{
	public enum PageMode { UseNone, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments }

	public enum PDFVersion { PDF_1_4 = 14 }

	/// <summary>PDFsharp always deflates with its own zlib; Internal is that choice.</summary>
	public enum DeflateAlgorithm { Internal }

	public enum LineStyle { Empty, Continuous, Dashed, Dotted, Beveled }

	public enum StandardFonts { Courier, Helvetica, TimesRoman, Symbol, ZapfDingbats }

	public enum CJKFontFace { MSMincho, MunhwaBatangMedium, STSong, PMingLiU }

	public class Document
	{
		private readonly PdfDocument mPdf = new PdfDocument();
		private readonly Content.Pages mPages;
		private readonly Visual.BookmarkCollection mBookmarks = new Visual.BookmarkCollection();
		private readonly Dictionary<Image, XImage> mImages = new Dictionary<Image, XImage>();

		public Document()
		{
			mPages = new Content.Pages(this);
		}

		public static DeflateAlgorithm DeflateAlgorithm { get; set; }

		public string Title { get; set; }
		public string Author { get; set; }
		public string Subject { get; set; }
		public string Keywords { get; set; }
		public string Creator { get; set; }
		public string Producer { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime ModDate { get; set; }
		public PageMode PageMode { get; set; }
		public PDFVersion Version { get; set; } = PDFVersion.PDF_1_4;
		/// <summary>Images are copied into the PDF when drawn, so none are held until Generate.</summary>
		public bool AutoReleaseImages { get; set; }
		/// <summary>Kept for the caller; the stand-in writes no opening zoom.</summary>
		public object InitialMagnification { get; set; }

		public Content.Pages Pages
		{
			get { return mPages; }
		}

		public Visual.BookmarkCollection Bookmarks
		{
			get { return mBookmarks; }
		}

		internal PdfDocument Pdf
		{
			get { return mPdf; }
		}

		internal Dictionary<Image, XImage> Images
		{
			get { return mImages; }
		}

		/// <summary>
		/// Finishes every page's drawing, turns the bookmark tree into outlines and writes the file.
		/// </summary>
		public void Generate(string path)
		{
			foreach (Page page in mPages)
			{
				page.Graphics.Finish();
			}
			mPdf.Info.Title = Title ?? "";
			mPdf.Info.Author = Author ?? "";
			mPdf.Info.Subject = Subject ?? "";
			mPdf.Info.Keywords = Keywords ?? "";
			mPdf.Info.Creator = Creator ?? "";
			mPdf.Info.CreationDate = CreationDate;
			mPdf.Info.ModificationDate = ModDate;
			mPdf.PageMode = (PdfPageMode)Enum.Parse(typeof(PdfPageMode), PageMode.ToString());
			mPdf.Version = (int)Version;
			AddOutlines(mPdf.Outlines, mBookmarks);
			mPdf.Save(path);
		}

		private static void AddOutlines(PdfOutlineCollection outlines, Visual.BookmarkCollection bookmarks)
		{
			foreach (Bookmark bookmark in bookmarks)
			{
				PdfOutline outline = outlines.Add(bookmark.Title, bookmark.Page.PdfPage, true);
				if (bookmark.Top.HasValue)
				{
					outline.PageDestinationType = PdfPageDestinationType.Xyz;
					outline.Left = bookmark.Left;
					outline.Top = bookmark.Page.Height - bookmark.Top.Value;
				}
				AddOutlines(outline.Outlines, bookmark.Nodes);
			}
		}
	}

	public class Page
	{
		private readonly float mWidth;
		private readonly float mHeight;
		private readonly Graphics.PDFGraphics mGraphics;
		private PdfPage mPdfPage;
		private Document mDocument;

		/// <summary>A page of the given size in points; it takes drawing once a document holds it.</summary>
		public Page(float width, float height)
		{
			mWidth = width;
			mHeight = height;
			mGraphics = new Graphics.PDFGraphics(this);
		}

		public float Width
		{
			get { return mWidth; }
		}

		public float Height
		{
			get { return mHeight; }
		}

		public Graphics.PDFGraphics Graphics
		{
			get { return mGraphics; }
		}

		internal Document Document
		{
			get { return mDocument; }
		}

		internal PdfPage PdfPage
		{
			get
			{
				if (mPdfPage == null)
				{
					throw new InvalidOperationException("The page belongs to no document yet.");
				}
				return mPdfPage;
			}
		}

		internal void Attach(Document document)
		{
			mDocument = document;
			mPdfPage = document.Pdf.AddPage();
			mPdfPage.Width = XUnit.FromPoint(mWidth);
			mPdfPage.Height = XUnit.FromPoint(mHeight);
		}
	}

	public class Bookmark
	{
		private readonly Visual.BookmarkCollection mNodes = new Visual.BookmarkCollection();

		/// <summary>A bookmark to the top of the page.</summary>
		public Bookmark(string title, Page page)
		{
			Title = title;
			Page = page;
		}

		/// <summary>A bookmark to a position on the page, in points from the top left.</summary>
		public Bookmark(string title, Page page, float top, float left)
			: this(title, page)
		{
			Top = top;
			Left = left;
		}

		public string Title { get; set; }
		public Page Page { get; private set; }
		public float? Top { get; private set; }
		public float Left { get; private set; }

		public Visual.BookmarkCollection Nodes
		{
			get { return mNodes; }
		}
	}

	/// <summary>A link target: a position on a page, in points from the top left.</summary>
	public class Destination
	{
		public Destination(Page page, float top, float left)
		{
			Page = page;
			Top = top;
			Left = left;
		}

		public Page Page { get; private set; }
		public float Top { get; private set; }
		public float Left { get; private set; }
	}

	/// <summary>
	/// A font family and style; the face is found through <see cref="FontResolver"/> and embedded by
	/// PDFsharp with Unicode encoding.
	/// </summary>
	public class PDFFont
	{
		private readonly string mFamily;
		private readonly XFontStyleEx mStyle;
		private readonly Dictionary<float, XFont> mSizes = new Dictionary<float, XFont>();

		public PDFFont(Font font, bool embed)
			: this(font.FontFamily.Name, font.Style)
		{
		}

		public PDFFont(StandardFonts font, FontStyle style)
			: this(font == StandardFonts.TimesRoman ? "Times" : font.ToString(), style)
		{
		}

		/// <summary>A font read from the given file, under the given family name.</summary>
		public PDFFont(string name, string path, FontStyle style, bool embed)
		{
			FontResolver.Install();
			FontResolver.AddFile(name, path);
			mFamily = name;
			mStyle = ToStyle(style);
		}

		public PDFFont(CJKFontFace face)
			: this(face == CJKFontFace.MSMincho ? "MS Mincho" : face == CJKFontFace.MunhwaBatangMedium ? "Batang" : face.ToString(), FontStyle.Regular)
		{
		}

		private PDFFont(string family, FontStyle style)
		{
			FontResolver.Install();
			mStyle = ToStyle(style);
			if (FontResolver.Shared.ResolveTypeface(family, (mStyle & XFontStyleEx.Bold) != 0, (mStyle & XFontStyleEx.Italic) != 0) == null)
			{
				throw new ArgumentException("No font face found for " + family);
			}
			mFamily = family;
		}

		private static XFontStyleEx ToStyle(FontStyle style)
		{
			return (XFontStyleEx)(int)(style & (FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout));
		}

		internal XFont GetFont(float size)
		{
			XFont font;
			if (!mSizes.TryGetValue(size, out font))
			{
				font = new XFont(mFamily, size, mStyle, new XPdfFontOptions(PdfFontEncoding.Unicode));
				mSizes[size] = font;
			}
			return font;
		}
	}
}

namespace dbAutoTrack.PDFWriter.Content
{
	/// <summary>The pages of a document, in order; adding a page gives it to the document.</summary>
	public class Pages : IEnumerable<Page>
	{
		private readonly Document mDocument;
		private readonly List<Page> mList = new List<Page>();

		internal Pages(Document document)
		{
			mDocument = document;
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public Page this[int index]
		{
			get { return mList[index]; }
		}

		internal int IndexOf(Page page)
		{
			return mList.IndexOf(page);
		}

		public void Add(Page page)
		{
			page.Attach(mDocument);
			mList.Add(page);
		}

		public IEnumerator<Page> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return mList.GetEnumerator();
		}
	}
}

namespace dbAutoTrack.PDFWriter.Visual
{
	/// <summary>The top-level bookmarks of a document, or the children of a bookmark.</summary>
	public class BookmarkCollection : List<Bookmark>
	{
	}
}
