using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A small owner-drawn control (a handle over a canvas, a ruler): it knows whether the mouse
	/// is over it (mState, AltHotState), polls that with a timer while shown, and has a tool tip.
	/// </summary>
	public class CustomControl : Control
	{
		protected PushButtonState mState = PushButtonState.Normal;
		private Timer mTimer;
		private ToolTip mToolTip;
		private bool mCaptureOnMouseDown = true;

		public CustomControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>The control is drawn in the alternative colors while the mouse is over it.</summary>
		public bool UseAltHotState { get; set; }

		public bool AltHotState
		{
			get { return UseAltHotState && mState == PushButtonState.Hot; }
		}

		public bool CaptureOnMouseDown
		{
			get { return mCaptureOnMouseDown; }
			set { mCaptureOnMouseDown = value; }
		}

		/// <summary>When set, mouse downs don't reach MouseDown handlers (the control handles them itself).</summary>
		public bool DisableBaseMouseDown { get; set; }

		public void SetToolTip(string text)
		{
			if (mToolTip == null)
				mToolTip = new ToolTip();
			mToolTip.SetToolTip(this, text);
		}

		/// <summary>Starts following the mouse (a MouseLeave over a canvas is easily missed).</summary>
		public void StartTimer()
		{
			if (mTimer == null)
			{
				mTimer = new Timer();
				mTimer.Interval = 200;
				mTimer.Tick += delegate { UpdateState(); };
			}
			mTimer.Start();
		}

		public void StopTimer()
		{
			if (mTimer != null)
				mTimer.Stop();
			SetState(PushButtonState.Normal);
		}

		private void UpdateState()
		{
			if (mState == PushButtonState.Pressed || !Visible || !IsHandleCreated)
				return;
			SetState(ClientRectangle.Contains(PointToClient(MousePosition)) ? PushButtonState.Hot : PushButtonState.Normal);
		}

		private void SetState(PushButtonState state)
		{
			if (mState == state)
				return;
			mState = state;
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			SetState(PushButtonState.Hot);
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			SetState(PushButtonState.Normal);
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			SetState(PushButtonState.Pressed);
			if (mCaptureOnMouseDown)
				Capture = true;
			if (!DisableBaseMouseDown)
				base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Capture = false;
			SetState(ClientRectangle.Contains(e.Location) ? PushButtonState.Hot : PushButtonState.Normal);
			base.OnMouseUp(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mTimer != null)
					mTimer.Dispose();
				if (mToolTip != null)
					mToolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A value control made of other controls; RaiseValueChangedEvent tells its dialog the user changed it.</summary>
	public class CustomControlBase : UserControl
	{
		protected void RaiseValueChangedEvent()
		{
			Dialog dialog = CommandRouter.FindDialog(this);
			if (dialog != null)
				dialog.NotifyValueChanged(this);
		}
	}

	/// <summary>A list box of the dialogs and panes (owner lists such as the libraries list).</summary>
	public class CustomListBox : ListBox
	{
		public CustomListBox()
		{
			IntegralHeight = false;
		}
	}

	/// <summary>A yes/no combo box; its items, with "(default)" and "(as is)" when enabled, come from the designer.</summary>
	public class BooleanComboBox : ComboBox, System.ComponentModel.ISupportInitialize
	{
		public BooleanComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		// The designer code brackets its settings with these.
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public bool EnableAsIsItem { get; set; }

		public bool EnableDefaultItem { get; set; }

		/// <summary>Whether the items read True/False rather than Yes/No.</summary>
		public bool UseTrueFalse { get; set; }
	}

	/// <summary>A track bar that, with ConvertToPercent, stands for a factor 0 … 1 shown as 0 … 100.</summary>
	public class CustomTrackBar : TrackBar
	{
		public bool ConvertToPercent { get; set; }

		internal object ControlValue
		{
			get { return ConvertToPercent ? (object)(Value / 100m) : Value; }
			set
			{
				double d = TELTATRO.CoreKit.Value.GetDoubleValue(value, ConvertToPercent ? Value / 100.0 : Value);
				int v = (int)Math.Round(ConvertToPercent ? d * 100 : d);
				Value = Math.Max(Minimum, Math.Min(Maximum, v));
			}
		}
	}
}
