using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;

namespace TELTATRO.CaptureControllerKit
{
	/// <summary>
	/// What a region control window (the WPF window beside a picked region) binds to: the region
	/// and an Options request. Subclasses add their own settings and tell bound views of changes.
	/// </summary>
	public class ScreenRegionControlContext : INotifyPropertyChanged
	{
		public ScreenRegionControlContext(Dispatcher dispatcher, Rectangle rectangle)
		{
			Dispatcher = dispatcher;
			Rectangle = rectangle;
		}

		public Dispatcher Dispatcher { get; private set; }
		public Rectangle Rectangle { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;
		internal event Action OptionsRequested;

		/// <summary>The Options button of the window: the form's OptionsClicked runs.</summary>
		protected virtual void InvokeOptions()
		{
			if (OptionsRequested != null)
				OptionsRequested();
		}

		internal void RequestOptions()
		{
			InvokeOptions();
		}

		/// <summary>Tells bound views that the property changed, on the window's thread.</summary>
		protected void InvokePropertyChanged(string name)
		{
			if (PropertyChanged == null)
				return;
			if (Dispatcher != null && !Dispatcher.CheckAccess())
				Dispatcher.Invoke(new Action(() => InvokePropertyChanged(name)));
			else
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// Lets the user pick a screen region: a see-through form over the whole virtual screen on
	/// which a rectangle is dragged (Enter or a double-click accepts, Escape cancels). A region
	/// control window, when given, stands beside the region; its RecordButton accepts, its
	/// CancelButton cancels and its OptionsButton raises OptionsClicked.
	/// </summary>
	public class ScreenRegionForm : Form
	{
		readonly System.Windows.Window mControlWindow;
		readonly Func<Dispatcher, Rectangle, ScreenRegionControlContext> mContextFactory;
		Rectangle mRectangle;
		Point mDragStart;
		bool mDragging;
		bool mAccepted;

		public ScreenRegionForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			Bounds = SystemInformation.VirtualScreen;
			ShowInTaskbar = false;
			TopMost = true;
			Opacity = 0.35;
			BackColor = Color.Black;
			DoubleBuffered = true;
			Cursor = Cursors.Cross;
			KeyPreview = true;
		}

		public ScreenRegionForm(System.Windows.Window controlWindow, Func<Dispatcher, Rectangle, ScreenRegionControlContext> contextFactory)
			: this()
		{
			mControlWindow = controlWindow;
			mContextFactory = contextFactory;
		}

		/// <summary>The picked region, in screen coordinates.</summary>
		public Rectangle Rectangle { get { return mRectangle; } }

		/// <summary>Whether the control window goes away once the region is accepted.</summary>
		public bool HideButtonOnOk { get; set; }

		public event Action OptionsClicked;

		public static Rectangle GetContainingScreenBounds(Rectangle r)
		{
			return Screen.FromRectangle(r).Bounds;
		}

		public void SetRectangle(Rectangle r)
		{
			mRectangle = r;
			Invalidate();
			PlaceControlWindow();
		}

		/// <summary>Shows the form with the rectangle picked at first; true when the user accepts a region.</summary>
		public bool Pick(Rectangle initial)
		{
			mRectangle = initial;
			mAccepted = false;
			if (mControlWindow != null)
				ShowControlWindow();
			ShowDialog();
			if (mControlWindow != null && (HideButtonOnOk || !mAccepted))
				mControlWindow.Hide();
			// Callers read the screen pixels next: the form must be gone from the screen first.
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(300);
			return mAccepted && mRectangle.Width > 0 && mRectangle.Height > 0;
		}

		void ShowControlWindow()
		{
			ScreenRegionControlContext context = mContextFactory != null ? mContextFactory(mControlWindow.Dispatcher, mRectangle) : null;
			if (context != null)
			{
				context.OptionsRequested += delegate { if (OptionsClicked != null) OptionsClicked(); };
				mControlWindow.DataContext = context;
			}
			Hook("RecordButton", delegate { Accept(); });
			Hook("CancelButton", delegate { Cancel(); });
			Hook("OptionsButton", delegate { if (context != null) context.RequestOptions(); else if (OptionsClicked != null) OptionsClicked(); });
			mControlWindow.Topmost = true;
			PlaceControlWindow();
			mControlWindow.Show();
		}

		void Hook(string name, System.Windows.RoutedEventHandler handler)
		{
			System.Windows.Controls.Primitives.ButtonBase b = mControlWindow.FindName(name) as System.Windows.Controls.Primitives.ButtonBase;
			if (b != null)
				b.Click += handler;
		}

		// Below the region, else above it, inside the screen that holds it.
		void PlaceControlWindow()
		{
			if (mControlWindow == null)
				return;
			Rectangle screen = GetContainingScreenBounds(mRectangle);
			double top = mRectangle.Bottom + 5;
			if (top + mControlWindow.Height > screen.Bottom)
				top = Math.Max(screen.Top, mRectangle.Top - mControlWindow.Height - 5);
			mControlWindow.Left = Math.Max(screen.Left, mRectangle.Left);
			mControlWindow.Top = top;
		}

		void Accept()
		{
			mAccepted = true;
			Close();
		}

		void Cancel()
		{
			mAccepted = false;
			Close();
		}

		Rectangle ToClient(Rectangle r)
		{
			return new Rectangle(r.X - Bounds.X, r.Y - Bounds.Y, r.Width, r.Height);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				Cancel();
			else if (e.KeyCode == Keys.Enter)
				Accept();
			base.OnKeyDown(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			mDragStart = PointToScreen(e.Location);
			mDragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!mDragging)
				return;
			Point p = PointToScreen(e.Location);
			SetRectangle(Rectangle.FromLTRB(Math.Min(p.X, mDragStart.X), Math.Min(p.Y, mDragStart.Y), Math.Max(p.X, mDragStart.X), Math.Max(p.Y, mDragStart.Y)));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			mDragging = false;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			Accept();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mRectangle.Width <= 0 || mRectangle.Height <= 0)
				return;
			Rectangle r = ToClient(mRectangle);
			e.Graphics.FillRectangle(Brushes.White, r);
			using (Pen pen = new Pen(Color.Red, 2))
				e.Graphics.DrawRectangle(pen, r);
			e.Graphics.DrawString(string.Format("{0} x {1}", mRectangle.Width, mRectangle.Height), Font, Brushes.Red, r.X + 4, r.Y + 4);
		}
	}
}
