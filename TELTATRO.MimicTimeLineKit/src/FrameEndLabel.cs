/*
 * Draws the "Frame End" text beside the frame-end marker of a TimeLineView, showing the view's
 * TimeLength in seconds. OnLayout must run before painting because OnPaint draws at the stored
 * Bounds: a box 120 pixels wide, five pixels right of the view's MaxX, as tall as the scrollable
 * area. OnPaint draws nothing while the view's FrameEndLine is pressed, and bolds the text while
 * it is hot.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;

namespace TELTATRO.MimicTimeLineKit
{
    public class FrameEndLabel
    {
        Rectangle mBounds;
        public Rectangle Bounds
        {
            get { return mBounds; }
            private set { mBounds = value; }
        }

        readonly TimeLineView mView;
        public TimeLineView TimeLineView
        {
            get { return mView; }
        }

        public FrameEndLabel(TimeLineView view)
        {
            mView = view;
        }

        public virtual void OnLayout()
        {
            Rectangle r = new Rectangle();
            r.Width = 120;
            r.X = TimeLineView.MaxX + 5;
            r.Y = 0;
            r.Height = TimeLineView.AutoScrollMinSize.Height;

            Bounds = r;
        }

        public void OnPaint(TimeLineViewPaintEventArgs lve)
        {
            TimeLineView v = TimeLineView;
            PushButtonState s = v.FrameEndLine.State;
            if (s == PushButtonState.Pressed)
                return;

            Graphics g = lve.Inner.Graphics;

            // AutoScrollPosition.Y is zero or negative, so this gives a non-negative offset; the
            // matching translate at the end restores the shared Graphics for later painting.
            int vertScroll = -v.AutoScrollPosition.Y;
            int xdiff = v.MovingPoint.X - v.AnchorPoint.X;

            g.TranslateTransform(0, vertScroll);
            {
                if (s == PushButtonState.Pressed)
                {
                    g.TranslateTransform(xdiff, 0);
                }

                bool bold = (s == PushButtonState.Pressed ||
                             s == PushButtonState.Hot);
                using (Font fnt = new Font(TimeLineView.Font,
                                           bold ?
                                               FontStyle.Bold :
                                               FontStyle.Regular))
                {
                    // TimeLength is divided by 1000 as a decimal and rounded to two places with
                    // midpoints going to even, e.g. 12346 shows "Frame End: 12.35s" while 12345
                    // shows "Frame End: 12.34s".
                    g.DrawString(
                        String.Format("Frame End: {0}s",
                                      Math.Round(v.TimeLength / 1000.0m, 2)),
                        fnt, Brushes.Black,
                        new PointF(Bounds.X, Bounds.Y + 4));
                }

                if (s == PushButtonState.Pressed)
                {
                    g.TranslateTransform(-xdiff, 0);
                }
            }
            g.TranslateTransform(0, -vertScroll);
        }
    }
}
