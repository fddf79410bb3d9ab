/*
 * Draws the vertical frame-end marker of a TimeLineView and holds its button-like State, which
 * other code sets. OnLayout puts a 2-pixel bar at the view's MaxX, as tall as the larger of the
 * view height and the scrollable height, plus a 20-pixel-wide Handle starting at the same X.
 * OnPaint fills the bar blue when hot or pressed, grey otherwise.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;

namespace TELTATRO.MimicTimeLineKit
{
    public class FrameEndLine
    {
        Rectangle mBounds;
        public Rectangle Bounds
        {
            get { return mBounds; }
            private set { mBounds = value; }
        }

        Rectangle mHandle;
        public Rectangle Handle
        {
            get { return mHandle; }
            private set { mHandle = value; }
        }

        readonly TimeLineView mView;
        public TimeLineView TimeLineView
        {
            get { return mView; }
        }

        PushButtonState mState = PushButtonState.Normal;

        public PushButtonState State
        {
            get { return mState; }
            set { mState = value; }
        }

        public FrameEndLine(TimeLineView view)
        {
            mView = view;
        }

        public virtual void OnLayout()
        {
            Rectangle r = new Rectangle();
            r.Width = 2;
            r.X = TimeLineView.MaxX;
            r.Y = 0;
            r.Height = Math.Max(TimeLineView.Height, TimeLineView.AutoScrollMinSize.Height);

            Bounds = r;

            // The handle keeps the bar's X, Y and height and only widens.
            r.Width = 20;
            Handle = r;
        }

        public void OnPaint(TimeLineViewPaintEventArgs lve)
        {
            Graphics g = lve.Inner.Graphics;

            // While pressed, the drag offset from AnchorPoint to MovingPoint is added to MaxX and
            // snapped to the nearest TimeLineBar tick, e.g. MaxX 300 dragged by 17 with ticks at
            // 310 and 320 lands on 320, giving an offset of 20.
            int xdiff = 0;
            if (State == PushButtonState.Pressed)
            {
                Point pt = mView.MovingPoint;
                xdiff = pt.X-mView.AnchorPoint.X;

                int x = mView.TimeLineBar.GetNearestTick(mView.MaxX + xdiff).Pixel;
                xdiff = x - mView.MaxX;
                g.TranslateTransform(xdiff, 0);
            }

            bool highlight = (State == PushButtonState.Pressed ||
                              State == PushButtonState.Hot);
            g.FillRectangle(highlight ? Brushes.DodgerBlue : Brushes.DarkGray, Bounds);

            // The translate is reversed so the shared Graphics is left as it was for later
            // painting.
            if (State == PushButtonState.Pressed)
            {
                g.TranslateTransform(-xdiff, 0);
            }
        }
    }
}
