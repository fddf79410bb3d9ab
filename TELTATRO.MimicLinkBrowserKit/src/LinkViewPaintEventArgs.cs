namespace TELTATRO.MimicLinkBrowserKit
{
	using Forms = System.Windows.Forms;
    using Drawing = System.Drawing;

    /// <summary>
    /// This is a subclass of PaintEventArgs so that we can carry an initialized
    /// font with it. If we just had use the Graphics to hold the font, someone could
    /// mess with it and dispose it. Having it in the PaintEventArgs protects the font
    /// from damage.
    /// </summary>
    public class LinkViewPaintEventArgs : System.EventArgs
	{
        /// <summary>
        /// Font is set by the caller after construction and is null until then; LinkNode reads its
        /// Height.
        /// </summary>
        Forms.PaintEventArgs mInner;
        Drawing.Font mFont;

		public Forms.PaintEventArgs Inner
		{
			get { return mInner; }
		}

		public Drawing.Font Font
		{
			get { return mFont; }
			set { mFont = value;  }
		}

		public LinkViewPaintEventArgs(Forms.PaintEventArgs e)
		{
		    mInner = e;
		}
	}
}
