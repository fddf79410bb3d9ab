using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureControllerKit
{
	/// <summary>
	/// Takes screen captures for an editor: hides the editor's window while capturing (the
	/// Capture/HideOnCapture setting), lets the user pick a region or a window, and copies the
	/// screen pixels with Graphics.CopyFromScreen (under X, from the virtual screen).
	/// </summary>
	public class CaptureController
	{
		readonly Editor mEditor;

		public CaptureController(Editor editor)
		{
			mEditor = editor;
		}

		/// <summary>Whether the recorder shows its magnifier while picking regions (Capture/ShowMagnifier).</summary>
		public static bool ShowMagnifier
		{
			get { using (Registry r = CaptureRegistry()) return r.GetBool("ShowMagnifier", false); }
			set { using (Registry r = CaptureRegistry()) r.Set("ShowMagnifier", value); }
		}

		/// <summary>The pixels of the screen rectangle; null for an empty rectangle.</summary>
		public static Bitmap CaptureScreenRectangle(Rectangle r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return null;
			Bitmap bitmap = new Bitmap(r.Width, r.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.CopyFromScreen(r.X, r.Y, 0, 0, r.Size);
			return bitmap;
		}

		static Registry CaptureRegistry()
		{
			return new Registry(Registry.Shared, "Capture");
		}

		static bool HidesOnCapture
		{
			get { using (Registry r = CaptureRegistry()) return r.GetBool("HideOnCapture", true); }
		}

		public void HideOnCapture()
		{
			if (!HidesOnCapture || mEditor == null)
				return;
			mEditor.RootEditor.MinimizeWindow();
			// The window must be gone from the screen before the pixels are read.
			System.Windows.Forms.Application.DoEvents();
			Thread.Sleep(300);
		}

		public void UnhideAfterCapture()
		{
			if (HidesOnCapture && mEditor != null)
				mEditor.RootEditor.SetWindowState(FormWindowState.Normal);
		}

		public Rectangle RestoreRectangle()
		{
			using (Registry r = CaptureRegistry())
			{
				string s = r.GetString("LastCapture", null);
				return s == null ? Rectangle.Empty : GraphicsHelper.ParseRectangle(s);
			}
		}

		public void StoreRectangle(Rectangle rect)
		{
			using (Registry r = CaptureRegistry())
				r.Set("LastCapture", GraphicsHelper.FormatRectangle(rect));
		}

		/// <summary>Captures the rectangle with the editor hidden.</summary>
		public Bitmap CaptureRectangle(Rectangle r)
		{
			HideOnCapture();
			try
			{
				return CaptureScreenRectangle(r);
			}
			finally
			{
				UnhideAfterCapture();
			}
		}

		/// <summary>Lets the user pick a screen region (starting from the last one) and captures it; null when cancelled.</summary>
		public Capture CaptureRegionForInsert()
		{
			HideOnCapture();
			try
			{
				Rectangle r;
				using (ScreenRegionForm f = new ScreenRegionForm())
				{
					if (!f.Pick(RestoreRectangle()))
						return null;
					r = f.Rectangle;
				}
				StoreRectangle(r);
				Bitmap bitmap = CaptureScreenRectangle(r);
				if (bitmap == null)
					return null;
				Capture c = new Capture(bitmap);
				c.ScreenRectangle = r;
				return c;
			}
			finally
			{
				UnhideAfterCapture();
			}
		}

		/// <summary>Lets the user pick a window, brings it forward and captures it; null when cancelled.</summary>
		public Capture CaptureWindowForInsert()
		{
			WindowProxy proxy;
			using (SelectTopLevelWindowsDialog dialog = new SelectTopLevelWindowsDialog())
			{
				dialog.Message = "Select a window to capture";
				if (dialog.Run(mEditor) == DialogResult.Cancel || dialog.SelectedWindow == null)
					return null;
				proxy = dialog.SelectedWindow;
			}
			HideOnCapture();
			try
			{
				proxy.Show();
				proxy.Activate();
				System.Windows.Forms.Application.DoEvents();
				Rectangle r = proxy.GetRectangle();
				Bitmap bitmap = CaptureScreenRectangle(r);
				if (bitmap == null)
					return null;
				Capture c = new Capture(bitmap);
				c.ScreenRectangle = r;
				c.WindowCaption = proxy.Caption;
				return c;
			}
			finally
			{
				UnhideAfterCapture();
			}
		}
	}
}
