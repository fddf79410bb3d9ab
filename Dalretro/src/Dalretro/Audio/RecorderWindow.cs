/*
 * Receives waveform-input notification messages through a hidden native window and republishes
 * them as events. The constructor creates the window handle at once, WndProc maps the open, close
 * and data messages to the Open, Close and Data events, and Dispose destroys the handle. For Data,
 * the message LParam is passed on as the header pointer. Handlers run on the thread that pumps
 * messages for this window.
 */
using System;

namespace Dalretro.Audio
{
    internal class RecorderWindow : System.Windows.Forms.NativeWindow, IDisposable
    {
        #region Event Open
        public event System.EventHandler Open;
        protected virtual void OnOpen()
        {
            if (Open != null)
                Open(this, EventArgs.Empty);
        }
        #endregion

        #region Event Close
        public event System.EventHandler Close;
        protected virtual void OnClose()
        {
            if (Close != null)
                Close(this, EventArgs.Empty);
        }
        #endregion

        #region Event Data
        public event WinApi.HeaderEventHandler Data;
        protected virtual void OnData(IntPtr headerPtr)
        {
            if (Data != null)
                Data(this, headerPtr);
        }
        #endregion

        internal RecorderWindow()
        {
            System.Windows.Forms.CreateParams CP = new System.Windows.Forms.CreateParams();
            CP.Caption = ""; // Mono's window driver needs a caption
            CreateHandle(CP);
        }
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WinApi.MM_WIM_OPEN:
                    OnOpen();
                    break;
                case WinApi.MM_WIM_CLOSE:
                    OnClose();
                    break;
                case WinApi.MM_WIM_DATA:
                    OnData(m.LParam);
                    break;
            }
            // Every message, whether or not it raised an event, still goes on to default
            // processing.
            base.WndProc(ref m);
        }
        public void Dispose()
        {
            // Checking the handle first makes a second Dispose call do nothing.
            if (this.Handle != IntPtr.Zero)
                DestroyHandle();
        }
    }
}
