/*
 * Holds a copy of a PdfDrawContext's nullable clip rectangle, taken at construction, as an
 * IDrawContextState.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TELTATRO.PdfKit
{
    class PdfDrawContextState : AppKit.IDrawContextState
    {
        private RectangleF? mClip;
        public RectangleF? Clip { get { return this.mClip; } }

        public PdfDrawContextState(PdfDrawContext context)
        {
            this.mClip = context.Clip;
        }
    }
}
