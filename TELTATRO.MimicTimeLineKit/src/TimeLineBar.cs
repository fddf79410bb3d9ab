/*
 * Draws the time ruler docked above the timeline: a background sized to the movie, bands for
 * selected or moving shape nodes and the sound, then ticks and second labels on top. All geometry
 * comes from the TimeLineView reached through Parent, so painting needs a TimeLinePaneView parent.
 * Tick intervals are picked in seconds from PixelPerSecond and scaled to pixels, and
 * GetNearestTick snaps to the same smallest-interval grid.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicTimeLineKit
{
	public class TimeLineBar: CustomControl
	{
		Color mDarkBackgroundColor;
		bool mDarkBackground = true;

		public MimicTimeLineEditor MimicTimeLineEditor
		{
			get {
				return CommandRouter.FindEditor(this) as MimicTimeLineEditor;
			}
		}

		public TimeLinePaneView TimeLinePaneView
		{
			get {
				return (TimeLinePaneView)Parent;
			}
		}

		public TimeLineView TimeLineView
		{
			get {
				return TimeLinePaneView.TimeLineView;
			}
		}

		#region Colors
		public Color CustomBackground
		{
			get {
				// mDarkBackground starts true and nothing in this class changes it, so this yields
				// DarkBackgroundColor, which the constructor sets to white.
				Color color = ApplicationResources.Shared.ColorTable.RaftingContainerGradientEnd;
				if (mDarkBackground) {
					color = DarkBackgroundColor;
				}
				return color;
			}
		}

		public Color DarkBackgroundColor
		{
			get {
				return mDarkBackgroundColor;
			}
		}
		#endregion

		#region Ticks
		/// <summary>
		/// Labelled interval in seconds: 1 above 25 pixels per second, otherwise 10.
		/// </summary>
		public decimal LargeTick
		{
			get {
				// in seconds
				switch (Unit) {
					case Unit.Second:
						if (TimeLineView.PixelPerSecond > 25) {
							return 1;
						} else {
							return 10;
						}
					default:
						return 10;
				}
			}
		}

		/// <summary>
		/// Zero below 25 px/s turns medium ticks off. From 25 to 50 inclusive it is 5 s, so at 40
		/// px/s every fifth 1 s small tick is drawn taller.
		/// </summary>
		public decimal MediumTick
		{
			get {
				switch (Unit) {
					case Unit.Second:
						if (TimeLineView.PixelPerSecond < 25) {
							return 0;
						} else if (TimeLineView.PixelPerSecond > 50) {
							return .5M;
						} else {
							return 5;
						}
					default:
						return 5;
				}
			}
		}

		/// <summary>
		/// Also the snapping step: zero below 25 px/s, where GetNearestTick falls back to
		/// LargeTick; 0.1 s above 40; otherwise 1 s.
		/// </summary>
		public decimal SmallTick
		{
			get {
				switch (Unit) {
					case Unit.Second:
						if (TimeLineView.PixelPerSecond < 25) {
							return 0;
						} else if (TimeLineView.PixelPerSecond > 40) {
							return .1M;
						} else {
							return 1;
						}
					default:
						return 1;
				}
			}
		}
		#endregion

		public Unit Unit
		{
			get {
				return Unit.Second;
			}
		}

		public int TimeLength
		{
			get {
				return TimeLineView.TimeLength;
			}
		}

		public TimeLineBar()
		{
			SuspendLayout();

			Height = 22;
			Dock = DockStyle.Top;
			ResizeRedraw = true;
			DoubleBuffered = true;
			Font = new Font("Small Fonts", 7);
			mDarkBackgroundColor = Color.White;

			ResumeLayout();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Walks the tick positions rightward from the scroll origin until one lies within half a
		/// spacing of x. Example: at 30 px/s the spacing is 30; with origin 0 and x = 44, i = 1
		/// gives |30 − 44| = 14 ≤ 15, so Pixel is 30 and Millisecond is 1000.
		/// </summary>
		internal TimeLineBarTick GetNearestTick(int x)
		{
			TimeLineBarTick nearestTick = new TimeLineBarTick();

			if (x < 0) {
				return nearestTick;
			}

			int pixelSeconds = TimeLineView.PixelPerSecond;

			// A zero scale would make the spacing zero and the search endless, so this throws
			// instead.
			if (pixelSeconds == 0) {
				throw new Exception();
			}

			decimal smallestTic = SmallTick != 0 ? SmallTick : LargeTick;

			decimal spacing = smallestTic * pixelSeconds;

			if (spacing <= 0) {
				throw new Exception();
			}

			decimal pixels = TimeLineView.AutoScrollPosition.X;

			int i = 0;

			while (true) {
				decimal iPixel = pixels + i * spacing;

				if (Math.Abs(iPixel - x) <= spacing / 2) {
					// close enough! 
					nearestTick.Pixel = (int)Math.Ceiling(iPixel);

					decimal millisecondsPerSpacing = 1000 * smallestTic;
					nearestTick.Millisecond = (int)Math.Ceiling(millisecondsPerSpacing * i);

					return nearestTick;
				}
				i++;
			}
		}

		/// <summary>
		/// Draws the background first, then the bands, then the ruler over them. While a node or
		/// the sound is being moved, its moving rectangle takes the place of the selection band.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// don't paint at all if we are already gone!
			if (Parent == null) {
				return;
			}
			PaintBackground(e);

			if (TimeLineView.MovingNode != null) {
				DrawNode(e.Graphics, TimeLineView.MovingNode.MovingInner);
			} else {
				foreach (TimeLineNode node in TimeLineView.ShapeNodes) {
					if (TimeLineView.Selection.Contains(node)) {
						DrawNode(e.Graphics, node.Inner);
					}
				}
			}
			if (TimeLineView.MovingSound != null) {
				DrawNode(e.Graphics, TimeLineView.MovingSound.MovingInner);
			} else if (TimeLineView.SelectedSound != null) {
				DrawNode(e.Graphics, TimeLineView.SelectedSound.Inner);
			}

			PaintHorizontal(e, Brushes.Black, Pens.Black);
		}

		/// <summary>
		/// Tick heights from the bottom are 3 px for small, 7 for medium and 9 for large. Intervals
		/// become pixel spacings through PixelPerSecond, so 60 px/s gives 60, 30 and 6 px.
		/// </summary>
		protected void PaintHorizontal(PaintEventArgs e, Brush tb, Pen pen)
		{
			Graphics g = e.Graphics;

			g.DrawLine(pen, 0, Height - 1, Width, Height - 1);

			decimal r = TimeLineView.AutoScrollPosition.X;

			int h0 = 3;
			int hm = h0 + 4;
			int hl = hm + 2;

			if (TimeLength == 0) {
				return;
			}

			decimal testX;
			int pixelSeconds = TimeLineView.PixelPerSecond;
			if (pixelSeconds == 0) {
				return;
			}
			decimal largeTick = LargeTick;
			decimal smallTick = SmallTick;
			decimal mediumTick = MediumTick;

			testX = r;

			largeTick *= pixelSeconds;
			smallTick *= pixelSeconds;
			mediumTick *= pixelSeconds;

			while (testX < Width) {
				if (testX > 0) { // no black mark at the very beginning
					g.DrawLine(pen, (float)testX, Height, (float)testX, Height - hl);
				}
				testX += largeTick;
			}

			testX = r;
			decimal testL = 0;
			int h;
			// Skipped when SmallTick is 0. testL counts pixels from the origin, and decimal keeps
			// the modulus exact, so at 60 px/s the steps at 30, 60 and onward are drawn at medium
			// height.
			if (smallTick > 0) {
				while (testX < Width) {
					h = h0;
					if (mediumTick > 0 && testL % mediumTick == 0) {
						h = hm;
					}
					if (testX > 0) { // no black mark at the very beginning
						g.DrawLine(pen, (float)testX, Height, (float)testX, Height - h);
					}
					testX += smallTick;
					testL += smallTick;
				}
			}

			// Numbers
			decimal s = 0;
			testX = r;

			// Seconds count by the unscaled LargeTick while x steps by the scaled one. Each label
			// sits 4 px left of its tick unless that would cross zero, and the origin gets a label
			// though it gets no tick.
			while (testX < Width) {
				string text = string.Format("{0}s", (int)s);
				if (testX >= 0) {
					decimal coordenada = testX - 4;
					if (coordenada < 0) {
						coordenada = testX;
					}
					g.DrawString(text, Font, tb, (float)coordenada, -1);
				}
				s += LargeTick;
				testX += largeTick;
			}
		}

		/// <summary>
		/// Without a movie the whole bar gets the out-of-bounds colour. With one, CustomBackground
		/// fills up to MaxX and the out-of-bounds colour fills the rest to the right.
		/// </summary>
		protected void PaintBackground(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle outer = ClientRectangle;
			if (TimeLineView.Movie == null) {
				using (Brush bb = new SolidBrush(TimeLineView.OutOfBoundsBackgroundColor)) {
					e.Graphics.FillRectangle(bb, outer);
				}
			} else {
				// pintar un fondo en el timelinebar que coincida con el timeline
				int limit = TimeLineView.MaxX;
				Rectangle mark = new Rectangle(0, 0, limit, outer.Height);
				using (Brush bb = new SolidBrush(CustomBackground)) {
					g.FillRectangle(bb, mark);
				}
				using (Brush bb = new SolidBrush(TimeLineView.OutOfBoundsBackgroundColor)) {
					e.Graphics.FillRectangle(bb, new Rectangle(limit, 0, outer.Width + outer.X - limit, outer.Height));
				}
			}
		}

		/// <summary>
		/// Node rectangles are in content coordinates; adding the scroll offset maps them into the
		/// bar, and the band spans the bar's full height. A width of zero or less draws nothing.
		/// </summary>
		public void DrawNode(Graphics graphics, Rectangle nodeInnerRectangle)
		{
			DrawContext g = new DrawContext(graphics);
			if (nodeInnerRectangle.Width > 0) {
				Rectangle r = nodeInnerRectangle;
				r.X += TimeLineView.AutoScrollPosition.X;
				r.Y = Top;
				r.Height = Height;
				using (Brush b = new SolidBrush(TimeLineView.SelectedColor)) {
					g.FillRectangle(b, r);
				}
			}
		}
	}

	internal struct TimeLineBarTick
	{
		public int Pixel;
		public int Millisecond;
	}
}
