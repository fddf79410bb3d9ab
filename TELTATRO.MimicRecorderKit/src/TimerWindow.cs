/*
 * Shows a borderless, topmost 96-pixel square centred on a given area and counts down from 3, one
 * step a second. Show(Rectangle) resets the count, places and shows the window, then starts the
 * timer. Each tick lowers the count and repaints, and at zero the timer stops and TimeUp is
 * called, so 0 is never painted. The window stays up after TimeUp until StopAndHide stops the
 * timer and hides it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.MimicRecorderKit
{
	/// <summary>
	/// The countdown before a recording starts: a small window in the middle of the record area
	/// counts 3, 2, 1 a second apart and then calls TimeUp.
	/// </summary>
	internal class TimerWindow : Form
	{
		private const int Seconds = 3;
		private readonly Timer mTimer = new Timer();
		private int mCount;

		public Action TimeUp { get; set; }

		public TimerWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			ClientSize = new Size(96, 96);
			BackColor = Color.Black;
			ForeColor = Color.White;
			Font = new Font(FontFamily.GenericSansSerif, 40, FontStyle.Bold);
			mTimer.Interval = 1000;
			mTimer.Tick += delegate { Count(); };
		}

		public void Show(Rectangle recordArea)
		{
			mCount = Seconds;
			// Centres the square on the area. With X 100, width 800 and the 96-pixel window, Left
			// is 100 + (800 - 96) / 2 = 452. Width equals ClientSize because the form has no
			// border.
			Location = new Point(recordArea.X + (recordArea.Width - Width) / 2, recordArea.Y + (recordArea.Height - Height) / 2);
			Show();
			Invalidate();
			mTimer.Start();
		}

		public void StopAndHide()
		{
			mTimer.Stop();
			Hide();
		}

		private void Count()
		{
			mCount--;
			if (mCount > 0)
			{
				Invalidate();
				return;
			}
			mTimer.Stop();
			if (TimeUp != null)
				TimeUp();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (StringFormat format = new StringFormat())
			using (Brush brush = new SolidBrush(ForeColor))
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				e.Graphics.DrawString(mCount.ToString(), Font, brush, ClientRectangle, format);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
