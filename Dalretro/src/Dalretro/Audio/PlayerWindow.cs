using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Receives the waveOut callback messages (CALLBACK_WINDOW) for PlayerEx, as RecorderWindow does
	/// for recording.
	/// </summary>
	internal class PlayerWindow : System.Windows.Forms.NativeWindow, IDisposable
	{
		/// <summary>
		/// Done's argument is m.LParam, the WaveHdr pointer of the buffer the device has finished
		/// with.
		/// </summary>
		public event EventHandler Open;
		public event EventHandler Close;
		public event WinApi.HeaderEventHandler Done;

		internal PlayerWindow()
		{
			System.Windows.Forms.CreateParams cp = new System.Windows.Forms.CreateParams();
			cp.Caption = "";
			CreateHandle(cp);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				case WinApi.MM_WOM_OPEN:
					if (Open != null)
						Open(this, EventArgs.Empty);
					break;
				case WinApi.MM_WOM_CLOSE:
					if (Close != null)
						Close(this, EventArgs.Empty);
					break;
				case WinApi.MM_WOM_DONE:
					if (Done != null)
						Done(this, m.LParam);
					break;
			}
			// This runs for every message, the three wave messages included, so default handling
			// is never skipped.
			base.WndProc(ref m);
		}

		public void Dispose()
		{
			if (Handle != IntPtr.Zero)
				DestroyHandle();
		}
	}
}
