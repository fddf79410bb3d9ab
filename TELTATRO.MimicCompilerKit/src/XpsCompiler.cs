/*
 * Writes each movie to an XPS file in the help system folder, one page for each normal frame.
 * SaveMovie opens the package, document and fixed document in that order. For each frame it draws
 * a preview bitmap at the print origin and a page number near the lower right of the print bounds.
 * It closes the three in reverse order, even when the loop throws. Progress is reported per frame
 * and reset with -1, -1 at the end, and Clear disposes the page number font.
 */
using System.Drawing;

using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;
using TELTATRO.XpsKit;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    /// XPS 문서로 변환합니다.
    /// </summary>
    public class XpsCompiler : PrintBasedCompiler
    {
        #region Fields

        /// <summary>
        /// Created with the compiler and disposed in Clear, so drawing page numbers after Clear
        /// would use a disposed font.
        /// </summary>
        private readonly Font mPageNumberFont = new Font("Arial", 10.0f, FontStyle.Regular);

        #endregion

        #region Private Methods

        private Font PageNumberFont
        {
            get
            {
                return mPageNumberFont;
            }
        }

        #endregion

        #region Constructors

        internal XpsCompiler(MimicFile file)
            : base(file)
        {
            mOutputType = "xps";
        }

        #endregion

        #region Overridden Members

        protected override void Clear()
        {
            // Any exception from disposing is swallowed so that base.Clear always runs.
            try
            {
                mPageNumberFont.Dispose();
            }
            catch
            {
            }

            base.Clear();
        }

        protected override IUrl GetOutputMovie(MimicMovieFile movie)
        {
            // Each XPS file sits directly in the help system folder, named after the movie's
            // source name with an xps extension, with no per-movie subfolder.
            IUrl dstFolder = mOutputHelpSystemFolder.ToFolder();

            Url url = new Url(dstFolder, movie.SourceUrl.Name);
            url.Extension = "xps";

            return url;
        }

        protected override void SaveMovie(MimicMovieFile movie)
        {
            IUrl outUrl = GetOutputMovie(movie);
            IUrl outUrlFolder = outUrl.ToFolder();

            // The target folder is created if needed, because the writer opens a file inside it.
            if(!outUrlFolder.DoesDirectoryExist())
            {
                FileSystem.Shared.CreateDirectory(outUrlFolder);
            }

            XpsDocumentWriterWrapper wrap = new XpsDocumentWriterWrapper(outUrl);

            XpsDrawContext xpsDC = new XpsDrawContext(wrap);
            DrawContext dc = new DrawContext(xpsDC);

            // The package, document and fixed document must be opened in this order, and the
            // finally block closes them in reverse.
            wrap.OpenPackage();
            wrap.OpenDocument();
            wrap.OpenFixedDocument();

            try
            {
                for(int i = 0; i < movie.NormalFrames.Count; i++)
                {
                    // Cancel 처리
                    ExecContext.ThrowOnAborted();

                    // The page uses the oriented size, so a landscape setting gives wide pages.
                    xpsDC.OpenFixedPage(PageSize.Width, PageSize.Height);

                    // The preview bitmap is created from the printable rectangle, drawn at its
                    // top-left margin corner, and disposed right after drawing.
                    using(Bitmap bitmap = movie.NormalFrames[i].CreatePreviewBitmap(PrintBounds))
                    {
                        dc.DrawImage(bitmap, PrintBounds.X, PrintBounds.Y);
                    }
                    // Page numbers start at 1, e.g. frame i = 0 is labelled "1", drawn 20 units
                    // left and 20 units up from the lower right of the print bounds.
                    string number = (i + 1).ToString();
                    dc.DrawString(number,                   // string
                                  PageNumberFont,           // font
                                  Brushes.Black,            // brush
                                  PrintBounds.Right - 20,   // x
                                  PrintBounds.Bottom - 20); // y

                    // The drawing context is committed before the page is closed.
                    dc.Commit();
                    xpsDC.CloseFixedPage();

                    // Reported after each page with a zero-based index, so the last report for a
                    // 10-frame movie is 9 of 10.
                    ExecContext.SetProgress(i, movie.NormalFrames.Count);
                }
            }
            finally
            {
                wrap.CloseFixedDocument();
                wrap.CloseDocument();
                wrap.ClosePackage();
            }

            // Reached only when the loop ends without an exception, since a cancel or failure
            // leaves through the finally block.
            ExecContext.SetProgress(-1, -1);
        }

        #endregion
    }
}
