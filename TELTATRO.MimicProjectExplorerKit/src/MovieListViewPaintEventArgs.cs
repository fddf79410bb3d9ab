/*
 * Wraps the WinForms PaintEventArgs handed to each tile's OnPaint. DrawConditionIndicators
 * defaults to true and lets a caller suppress the condition images drawn beside the label.
 */
using System.Drawing.Text;
using System.Windows.Forms;
using System;

namespace TELTATRO.MimicProjectExplorerKit
{
	public class MovieListViewPaintEventArgs : System.EventArgs
	{
		private readonly PaintEventArgs mInner;
		public PaintEventArgs Inner 
		{
			get
			{
				return mInner;
			}
		}
		public bool DrawConditionIndicators
		{
			get
			{
				return mDrawConditionIndicators;
			}
			set
			{
				mDrawConditionIndicators = value;
			}
		}
		private bool mDrawConditionIndicators = true;
		public MovieListViewPaintEventArgs(PaintEventArgs e)
		{
			mInner = e;
		}
	} // end class MovieListViewPaintEventArgs
} // end namespace TELTATRO.MimicProjectExplorerKit
