/*
 * Wraps a Windows Forms PaintEventArgs so node painting code can reach its Graphics through Inner.
 */
using System;
using System.Windows.Forms;

namespace TELTATRO.CapturePaletteViewerKit
{
	public class PaletteViewPaintEventArgs : EventArgs
	{
		private PaintEventArgs mInner;
		
		public PaintEventArgs Inner
		{
			get {return mInner;}
		}

		public PaletteViewPaintEventArgs(PaintEventArgs e) {mInner = e;}
	}
}
