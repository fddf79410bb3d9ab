/*
 * Wraps a PDFWriter Document and carries the per-output state that drawing code shares while pages
 * are rendered: bookmarks, image and font bookkeeping, objects to dispose and files to delete. The
 * expected order is OpenPackage, which removes an existing target file, then OpenDocument, which
 * creates and configures the Document. After that, AddPage(float, float) adds pages, and the first
 * call also creates the bookmark folder. OpenPage wraps a page in a PdfDrawContext that points
 * back to this wrapper, and CloseDocument prunes unused bookmarks and writes the file to
 * PackageName. Dispose releases the registered objects and deletes the registered files.
 */
using System;
using System.Collections.Generic;
using dbAutoTrack.PDFWriter;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using System.Drawing;
using dbAutoTrack.PDFWriter.Content;
using dbAutoTrack.PDFWriter.Visual;

namespace TELTATRO.PdfKit
{
    public class PdfDocumentWriterWrapper : Controller, IDisposable
    {
        public enum ImageConversionBehavior
        {
            DEFLATE,
            Automatic,            
            ConvertToJPEG,
            ConvertAll
        }

        public bool ShowUsedBookmarks
        {
            get { return this.mShowUsedBookmarks; }
            set { this.mShowUsedBookmarks = value; }
        }

        /// <summary>
        /// Like the other forwarding properties, this needs OpenDocument first. mPdfDocument is
        /// null before that and again after CloseDocument, so access at those times throws
        /// NullReferenceException.
        /// </summary>
        public string Keywords
        {
            get { return this.mPdfDocument.Keywords; }
            set { this.mPdfDocument.Keywords = value; }
        }

        public string Subject
        {
            get { return this.mPdfDocument.Subject; }
            set { this.mPdfDocument.Subject = value; }
        }

        private bool mEmbeddFonts = true;
        /// <summary>
        /// Titles of the bookmarks that were actually referenced. CloseDocument removes every
        /// folder child whose title is not listed here.
        /// </summary>
        private StringList mUsedBookmarks = new StringList();
        /// <summary>
        /// Disposed in insertion order by Dispose(true).
        /// </summary>
        private List<IDisposable> mThingsToDispose = new List<IDisposable>();
        private IDictionary<string, string> mRenamedBookmarks = new Dictionary<string, string>();

        public Dictionary<string, bool> FontWarningsShown
        {
            get { return this.mFontWarningsShown; }
        }

        public string PageMode
        {
            get { return this.mPdfDocument.PageMode.ToString(); }
            set
            {
                // Enum.IsDefined on a string matches member names exactly and case-sensitively, so
                // "useoutlines" or a numeric string such as "1" is rejected with
                // ArgumentException.
                if (!Enum.IsDefined(typeof(PageMode), value))
                    throw new ArgumentException(StringResources.Get(9, "Unrecognized Value"), "PageMode");
                this.mPdfDocument.PageMode = (PageMode)Enum.Parse(typeof(PageMode), value);
            }
        }

        public string Title
        {
            get { return this.mPdfDocument.Title; }
            set { this.mPdfDocument.Title = value; }
        }
        public string Author
        {
            get { return this.mPdfDocument.Author; }
            set { this.mPdfDocument.Author = value; }
        }
        public object InitialMagnification
        {
            get { return this.mPdfDocument.InitialMagnification; }
            set { this.mPdfDocument.InitialMagnification = value; }
        }
        public ImageConversionBehavior ImageConversion
        {
            get { return this.mImageConversion; }
            set { this.mImageConversion = value; }
        }
        public bool HighQualityJPEG
        {
            get { return this.mHighQualityJPEG; }
            set { this.mHighQualityJPEG = value; }
        }
        public Dictionary<string, Image> SourceHashToOutputImageMap
        {
            get { return this.mSourceHashToOutputImageMap; }
        }
        public Bookmark BookmarksFolder
        {
            get { return this.mBookmarksFolder; }
        }
        public IDictionary<string, Bookmark> BookmarksCache
        {
            get { return this.mBookmarksCache; }
        }
        public UrlList FilesToDelete
        {
            get { return this.mFilesToDelete; }
        }
        public List<IDisposable> ThingsToDispose
        {
            get { return this.mThingsToDispose; }
        }
        public IDictionary<string, string> RenamedBookmarks
        {
            get { return this.mRenamedBookmarks; }
            set { this.mRenamedBookmarks = value; }
        }
 
        public StringList UsedBookmarks
        {
            get { return this.mUsedBookmarks; }
        }
        /// <summary>
        /// Output path used by OpenPackage to delete an old file and by CloseDocument to write the
        /// new one.
        /// </summary>
        public IUrl PackageName { get { return this.mPackageName; } set { this.mPackageName = value; } }

        private IUrl mPackageName;
        private dbAutoTrack.PDFWriter.Document mPdfDocument;

        private Bookmark mBookmarksFolder;
        private UrlList mFilesToDelete = new UrlList();
        private IDictionary<string, Bookmark> mBookmarksCache = new Dictionary<string, Bookmark>();
        private Dictionary<string, Image> mSourceHashToOutputImageMap = new Dictionary<string, Image>();
        private ImageConversionBehavior mImageConversion;
        private bool mHighQualityJPEG;
        private bool mDisposed = false;
        private Dictionary<string, bool> mFontWarningsShown = new Dictionary<string, bool>();
        private bool mShowUsedBookmarks = true;

        public PdfDocumentWriterWrapper(IUrl package)
        {
            this.mPackageName = package;
        }

        internal dbAutoTrack.PDFWriter.Document Document { get { return this.mPdfDocument; } }
        internal Pages Pages { get { return this.mPdfDocument.Pages; } }

        /// <summary>
        /// Unlike AddPage(float, float), this never creates the bookmark folder that CloseDocument
        /// reads.
        /// </summary>
        public void AddPage(Page visual)
        {
            this.mPdfDocument.Pages.Add(visual);
        }

        public void CloseDocument()
        {
            int count = this.mBookmarksFolder.Nodes.Count;
            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            // With three nodes, removing index 2 and then index 1 leaves index 0 where it was.
            for (int i = count - 1; i >= 0; i--)
            {
                Bookmark bookmark = this.mBookmarksFolder.Nodes[i];

                // Matching is by title, so bookmarks that share a title are kept or removed
                // together.
                if (!this.mUsedBookmarks.Contains(bookmark.Title))
                {
                    this.mBookmarksFolder.Nodes.RemoveAt(i);
                }
            }

            // The folder is detached and re-added only when ShowUsedBookmarks is set and at least
            // one child survived. An empty folder therefore never reaches the outline.
            this.mPdfDocument.Bookmarks.Remove(this.mBookmarksFolder);
            if (ShowUsedBookmarks && this.mBookmarksFolder.Nodes.Count > 0)
            {
                this.mPdfDocument.Bookmarks.Add(this.mBookmarksFolder);
            }

            mPdfDocument.Generate(this.mPackageName.ToFileSystemPath());
            // Clearing the document means every forwarding property fails until OpenDocument is
            // called again.
            this.mPdfDocument = null;
        }

        public void ClosePackage()
        {
        }

        /// <summary>
        /// Replaces any previous document and writes default metadata, so Title, Author and similar
        /// setters must be called after this method to take effect.
        /// </summary>
        public void OpenDocument()
        {
            this.mPdfDocument = new dbAutoTrack.PDFWriter.Document();

            this.mPdfDocument.Title = "PDF Output";
            this.mPdfDocument.Author = System.Environment.UserName;
            this.mPdfDocument.Creator = GlobalVariables.ProgramTitle;
            this.mPdfDocument.CreationDate = DateTime.Now;
            this.mPdfDocument.ModDate = DateTime.Now;
            this.mPdfDocument.Producer = GlobalVariables.ProgramTitle;

            // Opens the viewer with the outline panel showing, so the bookmark folder is visible.
            this.mPdfDocument.PageMode = dbAutoTrack.PDFWriter.PageMode.UseOutlines;

            this.mPdfDocument.Version = PDFVersion.PDF_1_4;
            this.mPdfDocument.AutoReleaseImages = true;

            Document.DeflateAlgorithm = DeflateAlgorithm.Internal;
        }

        public void OpenPackage()
        {
            {
                // Removes an existing output file so that CloseDocument's Generate starts from
                // nothing.
                if (mPackageName.DoesFileExist())
                {
                    FileSystem.Shared.DeleteFile(mPackageName);
                }
            }
        }

        /// <summary>
        /// index is zero-based into Pages. The wrapper passes itself to the context so drawing code
        /// can reach the shared caches and lists, together with this wrapper's font-embedding
        /// setting and ExecContext.
        /// </summary>
        public AppKit.DrawContext OpenPage(int index)
        {
            Page visual = this.Pages[index];

            PdfDrawContext context = new PdfDrawContext(this, visual);
            context.EmbeddFonts = this.mEmbeddFonts;
            context.ExecContext = this.ExecContext;
            return new AppKit.DrawContext(context, true);
        }

        public void AddPage(float w, float h)
        {
            // Scales by 0.75, the ratio of 72 points to 96 pixels per inch, so an 800 x 800
            // request becomes a 600 x 600-point page.
            float pt = 0.75f;

            w = w * pt;
            h = h * pt;

            Page visual = new Page(w, h);

            this.AddPage(visual);

            // The folder is created only once, on the first page, and is anchored to that page.
            // OpenDocument must already have run because the folder is added to mPdfDocument.
            if (this.Pages.Count == 1)
            {
                this.mBookmarksFolder = new Bookmark(StringResources.Get(3, "Bookmarks"), visual);
                this.mPdfDocument.Bookmarks.Add(this.mBookmarksFolder);
            }
        }

        private void SavePages()
        {
        }

        private void AddTestFontContent()
        {
            this.AddPage(800, 800);

            AppKit.DrawContext context = this.OpenPage(0);

            Font font = new Font("Andalus", 40, FontStyle.Bold);
            Font f = new Font("Arial", 12, FontStyle.Regular);

            string text = "Fabrikam";

            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            g.MeasureString(text, font);
            context.DrawGlyphs("HELLO", f, Brushes.Red, 100, 300, new float[] { 50, 50, 50, 50, 50 });

            context.Commit();
            SavePages();
        }

        private void AddTestContent()
        {
            this.AddPage(800, 800);

            AppKit.DrawContext context = this.OpenPage(0);


            Background background = new Background(null, Color.White,
              new Url(@"R:\TELTATRO\Source.Net\ApplicationsTestXEdit\App.PdfKitTester\TestFolder\IMAGE.JPG"));
            background.Repeat = CssBackgroundRepeat.NoRepeat;
            background.Fill(context, new RectangleF(10, 10, 230, 230), ApplicationResources.Shared.ResourcesManager);

            Font font = new Font("Tahoma", 12, FontStyle.Italic);

            context.DrawString("HELLO WORLD this is my system", font, Brushes.Red, 100, 100);
            context.DrawLine(Pens.CadetBlue, 100, 100, 300, 250);
            using (Pen redPen = new Pen(Color.Red))
            {
                redPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                redPen.Width = 1;
                context.DrawLine(redPen, 100, 100, 600, 100);
            }

            PointF[] polyPoints =
        {
          new PointF(200.0f, 200.0f),
          new PointF(250.0f, 350.0f),
          new PointF(400.0f, 150.0f)
        };

            context.FillPolygon(Brushes.Aquamarine, polyPoints);

            Border border = new Border(CssBorderStyle.Groove, 10, new CssColor(Color.Blue));
            border.Draw(context, new Rectangle(10, 10, 200, 200), new CssColor(Color.BurlyWood));

            PointF[] polyLinePoints =
        {
          new PointF(200.0f, 400.0f),
          new PointF(250.0f, 450.0f),
          new PointF(200.0f, 450.0f)
        };

            context.DrawLines(Pens.Orange, polyLinePoints);

            context.DrawRectangle(Pens.DarkCyan, new Rectangle(400, 400, 50, 50));
            context.FillRectangle(Brushes.PaleGoldenrod, new Rectangle(400, 400, 50, 50));

            context.Commit();
            SavePages();
        }

        private void AddTestImageContent()
        {
            this.AddPage(800, 800);

            AppKit.DrawContext context = this.OpenPage(0);
            Image image = Image.FromStream(FileSystem.Shared.MapFile(new Url(@"R:\TELTATRO\Source.Net\ApplicationsTestXEdit\App.PdfKitTester\TestFolder\SampleMetafile.emf")));
            
            context.DrawImage(image, 10, 10);

            context.Commit();
            SavePages();
        }

        private void AddTestRotateContent()
        {
            this.AddPage(800, 800);

            AppKit.DrawContext context = this.OpenPage(0);



            IDrawContextState state = context.Save();
            context.RotateTransform(10);

            Image image = Image.FromStream(FileSystem.Shared.MapFile(new Url(@"R:\TELTATRO\Source.Net\ApplicationsTestXEdit\App.PdfKitTester\TestFolder\IMAGE.JPG")));

            context.DrawImage(image, 100, 100);

            PointF[] polyPoints =
        {
          new PointF(100.0f, 100.0f),
          new PointF(200.0f, 100.0f),
          new PointF(200.0f, 200.0f),
          new PointF(100.0f, 200.0f)
        };

            context.FillPolygon(Brushes.Orange, polyPoints);

            Border border = new Border(CssBorderStyle._3D, 20, new CssColor(Color.Red));
            border.Draw(context, new Rectangle(200, 200, 100, 100), new CssColor(Color.Gray));

            context.Restore(state);

            context.DrawRectangle(Pens.DarkCyan, new Rectangle(100, 100, 100, 100));


            context.Commit();
            SavePages();
        }

        private void AddTestTransformContent()
        {
            this.AddPage(800, 800);

            AppKit.DrawContext context = this.OpenPage(0);

            context.DrawLine(Pens.Red, 0, 0, 100, 100);

            context.TranslateTransform(100, 100);
            context.DrawLine(Pens.Blue, 0, 0, 100, 100);

            context.TranslateTransform(-100, -100);
            context.DrawLine(Pens.Green, 10, 10, 100, 100);

            context.Commit();
            SavePages();
        }

        /// <summary>
        /// Runs the full lifecycle in its required order: delete the old file, create the document,
        /// draw, generate, close.
        /// </summary>
        public void RunTest()
        {
            OpenPackage();
            OpenDocument();

            AddTestImageContent();
            CloseDocument();

            ClosePackage();
        }

        private void Dispose(bool disposing)
        {
            // The flag makes a repeated Dispose a no-op. With disposing false nothing is released.
            if (this.mDisposed)
                return;
            mDisposed = true;

            if (disposing)
            {
                foreach (IDisposable disposable in this.mThingsToDispose)
                {
                    disposable.Dispose();
                }

                // Files registered by drawing code, such as intermediate outputs, are removed only
                // here, after the disposables have been released.
                foreach (IUrl url in this.mFilesToDelete)
                {
                    FileSystem.Shared.TryDeleteFile(url);
                }

                this.ClosePackage();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
