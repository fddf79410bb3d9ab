/*
 * Paints a seconds ruler docked above the sound view in the editor pane. OnPaint fills the
 * background, then PaintHorizontal draws a bottom line, three passes of ticks (large, small and
 * medium) and second labels. Ticks are spaced by the view's PixelPerSecond and start at the view's
 * display rectangle X. The tick intervals in seconds change with the zoom level. When the
 * control's state is Hot, a pen in the theme's pressed color replaces the black one for that
 * paint.
 */
using System.Windows.Forms;
using TELTATRO.SoundKit;

namespace TELTATRO.SoundEditorKit
{
    using System;
    using System.Drawing;
    using System.Windows.Forms.VisualStyles;
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;

    public class SoundViewTimeLineBar : CustomControl
    {
        #region Public Properties

        public SoundEditor SoundEditor
        {
            get { return CommandRouter.FindEditor(this) as SoundEditor; }
        }

        public SoundEditorPaneView SoundEditorPaneView
        {
            // Reads through Parent, so SoundView and the tick properties need the bar to sit
            // inside a SoundEditorPaneView; OnPaint returns early while Parent is null.
            get { return (SoundEditorPaneView)Parent; }
        }

        public SoundView SoundView
        {
            get { return SoundEditorPaneView.SoundView; }
        }

        public Color CustomBackground
        {
            get
            {
                Color back = ApplicationResources.Shared.ColorTable.RaftingContainerGradientEnd;
                // mDarkBackground starts true, so the dark color replaces the theme color; the
                // constructor sets that color to white.
                if (mDarkBackground)
                {
                    back = DarkBackgroundColor;
                }
                return back;
            }
        }

        public Color DarkBackgroundColor
        {
            get { return mDarkBackgroundColor; }
        }

        /// <summary>
        /// Interval in seconds between labelled ticks: above 25 px per second a label every second
        /// (30 px/s puts them 30 px apart), otherwise every 10 seconds.
        /// </summary>
        public float LargeTick
        {
            get
            {
                Unit EditorUnit = this.Unit;
                if (EditorUnit == Unit.s)
                {
                    // Om upplösningen går hela välen till pixel / secs så
                    // ska flera handelser synas.
                    if (SoundView.PixelPerSecond > 25)
                        return 1;
                    return 10;
                }
                return 10;
            }
        }

        /// <summary>
        /// Below 10 px per second this returns 0, and PaintHorizontal then skips medium ticks
        /// because their spacing is 0. From 10 to 25 px/s it is 5 seconds, and from 25 px/s up it
        /// is half a second.
        /// </summary>
        public float MediumTick
        {
            get
            {
                Unit EditorUnit = this.Unit;
                if (EditorUnit == Unit.s)
                {
                    // Om upplösningen är lägre med ex 9 pixel / sec följde
                    // detta mönster.
                    if (SoundView.PixelPerSecond < 10)
                        return 0;
                    else if (SoundView.PixelPerSecond < 25)
                        return 5;
                    return .5F;
                }
                return 5;
            }
        }

        /// <summary>
        /// Below 25 px per second a small tick marks each second; from 25 px/s up it marks each
        /// tenth of a second, so 40 px/s puts them 4 px apart.
        /// </summary>
        public float SmallTick
        {
            get
            {
                Unit EditorUnit = this.Unit;
                if (EditorUnit == Unit.s)
                {
                    // Om upplösningen går hela välen till pixel / secs så
                    // ska flera handelser synas.
                    if (SoundView.PixelPerSecond < 25)
                        return 1;
                    return .1F;
                }
                return 1;
            }
        }

        public Unit Unit
        {
            get { return Unit.s; }
        }

        public int TimeLength
        {
            get
            {
                if (SoundView.SoundFile == null)
                    return 0;
                // Duration is truncated to whole milliseconds. It is 0 when no file is loaded, and
                // PaintHorizontal then draws only the bottom line.
                return (int)SoundView.SoundFile.DurationInMS;
            }
        }

        public int OrigoX
        {
            // Ticks and labels start at the view's display rectangle X, so they line up with where
            // the view draws its content.
            get { return SoundView.DisplayRectangle.X; }
        }

        #endregion Public Properties

        #region Methods

        public SoundViewTimeLineBar()
        {
            this.SuspendLayout();

            this.Height = 22;

            this.Dock = DockStyle.Top;

            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
            this.Cursor = Cursors.Hand;
            this.Font = new Font("Small Fonts", 7);
            this.CaptureOnMouseDown = false;
            this.DisableBaseMouseDown = true;

            mDarkBackgroundColor = Color.White;

            this.ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void Open(SoundFile doc)
        {
            mSoundFile = doc;
        }

        #region Base Class Overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            this.PaintBackground(e);

            Brush tb = Brushes.DarkGray;
            Pen Stift = Pens.Black;

            Pen tillfalligStift = null;

            if (mState == PushButtonState.Hot)
            {
                Color cFocus = ApplicationResources.Shared.ColorTable.ButtonPressedGradientMiddle;
                Stift = new Pen(cFocus);
                tillfalligStift = Stift;
            }
            // Disposing inside using is skipped when the variable is null, so only a pen created
            // for the Hot state is disposed, never the shared Pens.Black.
            using (tillfalligStift)
            {
                this.PaintHorizontal(e, tb, Stift);
            }
        }

        #endregion Base Class Overrides

        #endregion Methods

        #region Painting Methods

        protected void PaintHorizontal(PaintEventArgs e, Brush tb, Pen pen)
        {
            Graphics G = e.Graphics;

            if (SoundView == null)
            {
                return;
            }

            if (SoundView.SoundFile == null)
            {
                return;
            }

            // draw bottom line
            G.DrawLine(pen, 0, Height - 1, Width, Height - 1);

            float x = OrigoX;
            // Large ticks run from the bottom edge up to 2 px below the top (22 px high gives a
            // span of 20). Small ticks are 3 px high and medium ticks 7 px.
            int height = Height - 2;
            int small = 3;

            if (TimeLength == 0)
                return;

            float actTick;

            if (SoundView.PixelPerSecond == 0)
            {
                return;
            }

            float large = LargeTick;
            float small2 = SmallTick;
            float medium = MediumTick;
            
            float pixelPerTick = SoundView.PixelPerSecond;
                

            x = OrigoX;
            actTick = large * pixelPerTick;

            // The spacing must be positive, or x would never grow and the loop would not end.
            if (actTick > 0)
            {
                while (x < Width)
                {
                    G.DrawLine(pen, x, Height, x, Height - height);
                    x += actTick;
                }
            }

            x = OrigoX;
            actTick = small2 * pixelPerTick;

            if (actTick > 0)
            {
                while (x < Width)
                {
                    int tick = small;
                    G.DrawLine(pen, x, Height, x, Height - tick);
                    x += actTick;
                }
            }

            x = OrigoX;
            actTick = medium * pixelPerTick;

            if (actTick > 0)
            {
                while (x < Width)
                {
                    int tick = small + 4;
                    G.DrawLine(pen, x, Height, x, Height - tick);
                    x += actTick;
                }
            }

            // The label value starts at 0 and grows by LargeTick for each large tick, giving
            // labels 0s, 10s, 20s at a 10-second interval. It is printed as an int.
            Value value = new Value(0, Unit.ms);

            string Text;
            x = OrigoX;
            actTick = large * pixelPerTick;
            if (actTick > 0)
            {
                while (x < Width)
                {
                    Text = String.Format("{0}s", (int)value.NumberValue);
                    G.DrawString(Text, this.Font, tb, x, -1);
                    value.NumberValue += this.LargeTick;
                    x += actTick;
                }
            }
        }

        protected void PaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            Rectangle r = this.ClientRectangle;
            // The fill stops at the sound view's right client edge rather than this control's
            // width.
            int width = this.SoundView.ClientRectangle.Right;
            Rectangle back = new Rectangle(0, 0, width, r.Height);

            Color c = CustomBackground;
            Brush b = new SolidBrush(c);
            try
            {
                g.FillRectangle(b, back);
            }
            finally
            {
                // The brush is created for each paint and freed in finally, even when the fill
                // throws.
                if (b != null)
                    ((IDisposable)b).Dispose();
            }
        }

        #endregion

        #region Fields

        private SoundFile mSoundFile;

        // Private members associated with control
        private bool mDarkBackground = true;
        private Color mDarkBackgroundColor;

        #endregion Fields
    }
}
