/*
 * Wraps one gradient read from an XML node and renders it into a cached preview bitmap. GetPreview
 * draws a new 100×50 bitmap only when none exists or the requested shape differs from the last
 * one. Draw fills an oval or rectangle path covering the target bitmap with the gradient's brush.
 * Clear and Dispose release the cached bitmap; Dispose does so at most once.
 */
using System;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TELTATRO.GradientEditorKit
{
    public class PaletteFileEntry : IDisposable
    {
        #region IDisposable

        /// <summary>
        /// Set on the first Dispose call so that later calls return immediately.
        /// </summary>
        bool mDisposed;

        /// <summary>
        /// Resources are released only when disposing is true; with false the flag is set and
        /// nothing else happens.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (mDisposed)
            {
                return;
            }

            mDisposed = true;

            if (disposing)
            {
                Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        GradientFile mGradient;
        Bitmap mPreview;
        /// <summary>
        /// Records which shape the cached preview was drawn with, so GetPreview can tell when a
        /// redraw is needed.
        /// </summary>
        TELTATRO.AppKit.PreviewShapeType mLastPreview;

        public GradientFile Gradient
        {
            get { return mGradient; }
        }

        public string Comment
        {
            // Comment and Name read source attributes of the gradient and fall back to an empty
            // string when the attribute is absent.
            get { return mGradient.GetSourceAttribute("GradientMetaComment", ""); }
        }

        public string Name
        {
            get { return mGradient.GetSourceAttribute("GradientMetaName", ""); }
        }

        public Bitmap Preview
        {
            get { return mPreview; }
        }

        public PaletteFileEntry(XmlNode node)
        {
            mGradient = new GradientFile(node);
        }

        /// <summary>
        /// Clearing nulls the field after disposing, so a later GetPreview builds a new bitmap
        /// instead of returning a disposed one.
        /// </summary>
        public void Clear()
        {
            if (mPreview != null)
            {
                mPreview.Dispose();
                mPreview = null;
            }
        }

        /// <summary>
        /// The path spans the whole bitmap, so an oval touches all four edges and a rectangle fills
        /// every pixel.
        /// </summary>
        public void Draw(Bitmap bm, PreviewShapeType ptype)
        {
            using (Graphics g = Graphics.FromImage(bm))
            using (GraphicsPath gp = new GraphicsPath())
            {
                Rectangle r = new Rectangle(0, 0, bm.Width, bm.Height);

                if (ptype == PreviewShapeType.Oval)
                {
                    gp.AddEllipse(r);
                }
                else
                {
                    gp.AddRectangle(r);
                }

                var ctx = new DrawContext(g);
                var spea = new ShapePaintEventArgs(ctx);
                using (Brush gb = mGradient.CreateBrush(spea, gp))
                {
                    // If the gradient yields no brush, nothing is painted and the bitmap keeps its
                    // previous contents.
                    if (gb != null)
                    {
                        g.FillPath(gb, gp);
                    }
                }
            }
        }

        public Bitmap GetPreview(PreviewShapeType ptype)
        {
            // Example: two calls with Oval return the same bitmap; a following call with Rectangle
            // disposes it and draws a new one.
            if (mPreview != null && mLastPreview == ptype)
            {
                return mPreview;
            }

            if (mPreview != null)
            {
                mPreview.Dispose();
            }

            // Every preview uses a fixed size of 100 by 50 pixels, regardless of the shape.
            mPreview = new Bitmap(100, 50);
            mLastPreview = ptype;
            Draw(mPreview, ptype);

            return mPreview;
        }
    }
}
