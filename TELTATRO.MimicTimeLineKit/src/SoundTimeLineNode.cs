/*
 * Draws one sound object as a bar on a TimeLineView and forwards property access to that sound
 * object. The constructor fixes the duration and label text once. OnLayout maps start time and
 * duration to pixels across Bounds, scaled by the view's TimeLength, and keeps the bar, overflow
 * and text rectangles. OnPaint draws from those rectangles. While the view is dragging this sound,
 * OnPaint shifts them for that one paint and restores them afterwards.
 */
using System;
using System.Xml;
using System.Drawing;

using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicTimeLineKit {
    public class SoundTimeLineNode : IPropertyHolder {
        private readonly TimeLineView mView;
        private readonly MimicSoundObject mSoundObject;
        private readonly string mText;
        private readonly double mDurationMS;

        #region IPropertyHolder Members

        public virtual void SetProperty(PropertyPath path, object value) {
            this.SoundObject.SetProperty(path, value);
        }

        public virtual object TryGetProperty(PropertyPath path, object defaultValue) {
            return this.SoundObject.TryGetProperty(path, defaultValue);
        }

        #endregion

        private Rectangle mBounds;
        public Rectangle Bounds { get { return this.mBounds; } set { this.mBounds = value; } }

        private Rectangle mInner;
        public Rectangle Inner { get { return this.mInner; } private set { this.mInner = value; } }

        private Rectangle mMovingInner;
        public Rectangle MovingInner { get { return this.mMovingInner; } private set { this.mMovingInner = value; } }

        private Rectangle mOverflow;
        private Rectangle Overflow { get { return this.mOverflow; } set { this.mOverflow = value; } }

        private Rectangle mTextRect;

        private static int InnerMargin { get { return 1; } }

        private MimicSoundObject SoundObject { get { return this.mSoundObject; } }

        private TimeLineView View { get { return this.mView; } }

        internal double DurationMS { get { return this.mDurationMS; } }
        private Double StartTimeMS { get { return this.SoundObject.StartTimeMS; } }
        private Double FrameTimeLength { get { return this.View.TimeLength; } }
        /// <summary>
        /// Ratio of duration to frame length; for example, 1500 ms in a 6000 ms frame gives 0.25. A
        /// zero TimeLength yields infinity or NaN rather than an exception, because this is double
        /// division.
        /// </summary>
        private Double DurationPercent { 
            get { 
                Double f = this.FrameTimeLength; 
                Double w = this.DurationMS; 
                return w / f; 
            } 
        }

        internal XmlNode Source { get { return this.SoundObject.Source; } }

        public SoundTimeLineNode(MimicSoundObject soundObject, TimeLineView view) {
            this.mView = view;
            this.mSoundObject = soundObject;
            // A missing file (as of a movie sound the movie lacks) gets a fixed
            // 2000 ms length so the clip still shows as a clickable bar.
            if (soundObject.FilePath != null && soundObject.FilePath.DoesFileExist()) {
                SoundFileMetadata md = SoundFileMetadata.Get(soundObject.FilePath);
                this.mDurationMS = md.DurationInMS;
                // Rounds to one decimal using decimal Math.Round, which defaults to ToEven; 2345
                // ms becomes 2.3 s, and 2.25 s becomes 2.2 s.
                Decimal seconds = (decimal)(this.DurationMS / 1000.0);
                Decimal roundedSeconds = System.Math.Round(seconds, 1);
                this.mText = String.Format("Sound ({0}) {1}s", soundObject.DisplayPath, Value.GetStringValue(roundedSeconds));
            } else {
                this.mDurationMS = 2000.0;
                this.mText = String.Format("Missing sound file: {0}", soundObject.DisplayPath);
            }
        }

        public void Invalidate() {
            this.View.InvalidateNode(this.Bounds);
        }

        /// <summary>
        /// Example with Bounds width 600, TimeLength 6000 ms, start 1500 and duration 3000: X is
        /// 150 and Width is 300. X is measured from zero, not from Bounds.X. Inflate trims
        /// InnerMargin pixels from the top and bottom.
        /// </summary>
        public void OnLayout() {
            Font font = mView.Font;
            Int32 im = InnerMargin;
            Rectangle inr = this.Bounds;
            inr.Inflate(0, -im);
            inr.X = (Int32)((Double)this.Bounds.Width * this.StartTimeMS / this.FrameTimeLength);
            inr.Width = (Int32)((Double)this.Bounds.Width * this.DurationMS / this.FrameTimeLength);
            // A negative duration or TimeLength would give a negative width, so it is clamped to
            // zero.
            if (inr.Width < 0) {
                inr.Width = 0;
            }
            mInner = inr;
            // Example when the duration exceeds the frame: width 600, TimeLength 2000, start 500
            // and duration 3000 give X 150 and Width 900. overLength is 450, so the overflow spans
            // X 600 with width 450, past the right edge.
            if (this.DurationMS > this.FrameTimeLength) {
                this.mOverflow = inr;
                Int32 overLength = this.Bounds.Width - inr.X;
                mOverflow.X += overLength;
                mOverflow.Width -= overLength;
            } else {
                this.mOverflow = Rectangle.Empty;
            }
            Rectangle textRect = inr;
            // Centres the text vertically; an inner height of 20 and a font height of 12 put it 4
            // pixels below inr.Y.
            textRect.Y = inr.Y + ((inr.Height / 2) - (font.Height / 2));
            this.mTextRect = textRect;
        }
        /// <summary>
        /// Drag adjustments change mInner and mTextRect only for this paint and are undone in
        /// finally, so layout values stay authoritative; MovingInner keeps the dragged position.
        /// </summary>
        public void OnPaint(TimeLineViewPaintEventArgs lve) {
            Rectangle saveBounds = mInner;
            Rectangle saveTextRect = this.mTextRect;
            try {
                if (this.mView.MovingSound == this) {
                    Int32 nudge = 0;
                    // New left edge is the old left plus the mouse movement since the anchor,
                    // clamped at zero and snapped to the nearest tick. Example: left 100, anchor
                    // 50 and mouse 80 give 130, which snaps to 128 for a nudge of 28. If the right
                    // edge 300 then reaches 328 against a MaxX of 320, the nudge drops to 20.
                    Int32 cx = this.mInner.Left + this.mView.MovingPoint.X - this.mView.AnchorPoint.X;
                    if (cx < 0) {
                        cx = 0;
                    }
                    cx = this.mView.TimeLineBar.GetNearestTick(cx).Pixel;
                    nudge = cx - this.mInner.Left;
                    Int32 r = this.mInner.Right + nudge;
                    if (r > this.mView.MaxX) {
                        nudge -= r - this.mView.MaxX;
                    }
                    this.mInner.X += nudge;
                    this.mMovingInner = this.mInner;
                    this.mTextRect.X += nudge;
                }
                DrawContext cxt = new DrawContext(lve.Inner);
                // Hot bars are dark with bold white text, selected bars are mid-tone with bold
                // black text, and others are light with regular text.
                Boolean hot = this.View.HotSound == this;
                Boolean isSelected = this.View.SelectedSound == this;
                Color textColor = hot ? Color.White : Color.Black;
                FontStyle fs = (hot || isSelected ? FontStyle.Bold : FontStyle.Regular);
                Color c = (hot
                    ? Color.FromArgb(122, 110, 94)
                    : (isSelected ? Color.FromArgb(182, 165, 140) : Color.FromArgb(243, 220, 187)));
                if (this.mInner.Width > 0) {
                    using (Brush b = new SolidBrush(c)) {
                        cxt.FillRectangle(b, this.mInner);
                    }
                }
                // The overflow part is filled only when OnLayout found the duration longer than
                // the frame.
                if (this.mOverflow.Width > 0) {
                    using (Brush cl = new SolidBrush(Color.SandyBrown)) {
                        cxt.FillRectangle(cl, this.mOverflow);
                    }
                }
                using (Brush textBrush = new SolidBrush(textColor))
                using (Font font = new Font(this.mView.Font, fs))
                using (StringFormat format = (StringFormat)StringFormat.GenericDefault.Clone()) {
                    // NoWrap keeps the label on one line inside mTextRect.
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                    cxt.DrawString(this.mText, font, textBrush, mTextRect, format);
                }
                // GDI+ DrawRectangle covers width plus one pixel, so the outline is drawn one
                // pixel narrower to end on the bar's last column.
                Rectangle smallerInner = this.mInner;
                smallerInner.Width -= 1;
                cxt.DrawRectangle(
                    Pens.DarkGray, 
                    smallerInner);
            } finally {
                this.mTextRect = saveTextRect;
                this.mInner = saveBounds;
            }
        }
    }
}
