/*
 * Wraps a Windows Forms LayoutEventArgs so timeline layout handlers reach it through the read-only
 * Inner property.
 */
using System;
using System.Windows.Forms;

namespace TELTATRO.MimicTimeLineKit
{
    public class TimeLineViewLayoutEventArgs : EventArgs
    {
        LayoutEventArgs mInner;
        public LayoutEventArgs Inner
        {
            get { return mInner; }
        }

        public TimeLineViewLayoutEventArgs(LayoutEventArgs e)
        {
            mInner = e;
        }
    }
}
