// Stand-in: on Windows these classes list and move the top-level windows of every program, a
// service of the Windows host. Here they see only this program's own forms (Application.OpenForms),
// which is all a program can reach without that host; other programs' windows are not listed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.CaptureControllerKit
{
	/// <summary>A top-level window, addressed by its handle.</summary>
	public class WindowProxy
	{
		public WindowProxy(IntPtr hWnd)
		{
			this.hWnd = hWnd;
		}

		public IntPtr hWnd { get; private set; }

		Form Form { get { return Control.FromHandle(hWnd) as Form; } }

		public string Caption { get { return Form != null ? Form.Text : ""; } }

		/// <summary>Restores the window when it is minimized and shows it.</summary>
		public void Show()
		{
			Form f = Form;
			if (f == null)
				return;
			if (f.WindowState == FormWindowState.Minimized)
				f.WindowState = FormWindowState.Normal;
			f.Show();
		}

		public void Activate()
		{
			if (Form != null)
				Form.Activate();
		}

		public Rectangle GetRectangle()
		{
			return Form != null ? Form.Bounds : Rectangle.Empty;
		}

		public void SetRectangle(Rectangle r)
		{
			Form f = Form;
			if (f == null)
				return;
			if (f.WindowState != FormWindowState.Normal)
				f.WindowState = FormWindowState.Normal;
			f.Bounds = r;
		}
	}

	/// <summary>The top-level windows that can be captured, in z-order.</summary>
	public class WindowProxyCollection : List<WindowProxy>
	{
		/// <summary>
		/// The windows of the screen: hidden and minimized ones only when asked for, and this
		/// program's own only when includeOwnWindows.
		/// </summary>
		public WindowProxyCollection(bool includeHidden, bool includeMinimized, bool includeOwnWindows)
		{
			if (!includeOwnWindows)
				return;
			foreach (Form f in System.Windows.Forms.Application.OpenForms)
			{
				if ((f.Visible || includeHidden) && (f.WindowState != FormWindowState.Minimized || includeMinimized) && f.TopLevel)
					Add(new WindowProxy(f.Handle));
			}
		}

		/// <summary>The window with this caption, else the first whose caption starts with it, else null.</summary>
		public WindowProxy FindMatchingWindow(string caption)
		{
			WindowProxy prefix = null;
			foreach (WindowProxy w in this)
			{
				if (w.Caption == caption)
					return w;
				if (prefix == null && w.Caption.Length > 0 && (w.Caption.StartsWith(caption) || caption.StartsWith(w.Caption)))
					prefix = w;
			}
			return prefix;
		}
	}

	public enum SelectTopLevelType
	{
		/// <summary>Any visible window.</summary>
		Any,
		/// <summary>Windows of applications (not tool windows), which can be sized for recording.</summary>
		AssignableTo
	}

	/// <summary>Lists the windows to pick one from (to capture, record or move).</summary>
	public class SelectTopLevelWindowsDialog : Dialog
	{
		readonly Label mMessage = new Label();
		readonly ListBox mList = new ListBox();
		readonly Button mOK = new Button();
		readonly Button mCancel = new Button();
		WindowProxyCollection mWindows;

		public SelectTopLevelWindowsDialog()
		{
			Text = "Select Window";
			ClientSize = new Size(360, 300);
			mMessage.SetBounds(10, 10, 340, 20);
			mList.SetBounds(10, 34, 340, 220);
			mOK.SetBounds(194, 266, 75, 24);
			mOK.Text = "OK";
			mOK.DialogResult = DialogResult.OK;
			mCancel.SetBounds(275, 266, 75, 24);
			mCancel.Text = "Cancel";
			mCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = mOK;
			CancelButton = mCancel;
			mList.DoubleClick += delegate { if (mList.SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };
			Controls.AddRange(new Control[] { mMessage, mList, mOK, mCancel });
			HelpSystemCSHID = "Select_Window";
		}

		public string Message { get { return mMessage.Text; } set { mMessage.Text = value; } }

		public void AssureLocalizedStrings()
		{
			InitLocalizedStrings();
		}
		public SelectTopLevelType RunForType { get; set; }
		public WindowProxy SelectedWindow { get; private set; }

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mWindows = new WindowProxyCollection(false, true, false);
			mList.Items.Clear();
			foreach (WindowProxy w in mWindows)
				if (RunForType == SelectTopLevelType.Any || w.Caption.Length > 0)
					mList.Items.Add(w.Caption);
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
			mOK.Enabled = mList.SelectedIndex >= 0;
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			SelectedWindow = mList.SelectedIndex >= 0 ? mWindows.FindMatchingWindow((string)mList.SelectedItem) : null;
			base.OnAcceptInput(e);
		}
	}
}
