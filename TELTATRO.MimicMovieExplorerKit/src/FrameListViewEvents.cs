/*
 * Event data for the frame list view: a cancelable form that carries a node, and a paint form that
 * wraps the WinForms paint arguments.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class FrameListViewCancelEventArgs : CancelEventArgs
	{
		FrameNode mNode;
		public FrameNode Node
		{
			get { return mNode; }
			set { mNode = value; }
		}
	}

	public class FrameListViewPaintEventArgs : EventArgs
	{
		readonly PaintEventArgs mInner;

		public PaintEventArgs Inner
		{
			get { return mInner; }
		}

                /// <summary>
                /// FrameNode.OnPaint draws condition indicators only while this is true, and it
                /// starts true.
                /// </summary>
                bool mDrawConditionIndicators = true;
		
		public bool DrawConditionIndicators
		{
			get { return mDrawConditionIndicators; }
			set { mDrawConditionIndicators = value; }
		}
		public FrameListViewPaintEventArgs(PaintEventArgs e)
		{
			mInner = e;
		}
	}
}
