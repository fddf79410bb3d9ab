/*
 * Wraps a Windows Forms PaintEventArgs so FrameNode.OnPaint can draw on its Inner graphics.
 */
using System;
using System.Windows.Forms;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class FrameListViewPaintEventArgs : EventArgs
	{
		private PaintEventArgs mInner;

		public PaintEventArgs Inner
		{
			get
			{
				return mInner;

			}
		}

		public FrameListViewPaintEventArgs(PaintEventArgs e)
		{
			mInner = e;
		}

	}

}
