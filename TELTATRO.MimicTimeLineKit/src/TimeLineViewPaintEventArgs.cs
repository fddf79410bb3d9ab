/*
 * Wraps the Windows Forms PaintEventArgs for timeline painting, exposing its Graphics through
 * Inner, and carries a settable DrawConditionIndicators flag that starts true.
 */
using System.Windows.Forms;
using System;

namespace TELTATRO.MimicTimeLineKit
{
    public class TimeLineViewPaintEventArgs : EventArgs
    {
        readonly PaintEventArgs mInner;
        public PaintEventArgs Inner
        {
            get { return mInner; }
        }

        bool mDrawConditionIndicators = true;
        public bool DrawConditionIndicators
        {
            get { return mDrawConditionIndicators; }
            set { mDrawConditionIndicators = value; }
        }

        public TimeLineViewPaintEventArgs(PaintEventArgs e)
        {
            mInner = e;
        }
    }
}
