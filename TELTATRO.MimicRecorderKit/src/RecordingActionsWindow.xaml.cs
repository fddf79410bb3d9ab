/*
 * Code-behind for the small window shown during recording. Its stop, pause and cancel buttons send
 * recorder commands through CommandRouter to the responder given at construction. Show places the
 * window beside the recorded area, within the screen that contains that area.
 */
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.MimicMdiEditorApi;

namespace TELTATRO.MimicRecorderKit
{
    public partial class RecordingActionsWindow
    {
        private readonly IResponder mResponder;

        private IResponder Responder
        {
            get { return mResponder; }
        }

        /// <summary>
        /// Mirrors the pause toggle, where null is the toggle's indeterminate state.
        /// </summary>
        public bool? IsPaused
        {
            get { return PauseButton.IsChecked; }
            set { PauseButton.IsChecked = value; }
        }

        public RecordingActionsWindow(IResponder responder)
        {
            mResponder = responder;

            InitializeComponent();
        }

        public void Show(Rectangle recordArea)
        {
            // Each showing starts unpaused.
            PauseButton.IsChecked = false;

            Rectangle screenRectangle = ScreenRegionForm.GetContainingScreenBounds(recordArea);

            const int margin = 5;

            // The first choice is centred under the area with a 5-pixel gap; for example, an area
            // at X 100 and 400 wide with a window 200 wide gives Left 100 + (400 - 200) / 2 = 200.
            System.Windows.Rect location = new System.Windows.Rect((recordArea.Width - Width) / 2 + recordArea.X, recordArea.Bottom + margin, Width, Height);
            if (location.Bottom > screenRectangle.Bottom)
            {
                // If that runs off the bottom of the screen, the window goes above the area. If
                // that also runs off the top, it goes to the right, centred vertically, and then
                // to the left if the right edge overflows.
                location.Y = recordArea.Y - Height - margin;
                if (location.Top < screenRectangle.Top)
                {
                    location = new System.Windows.Rect(recordArea.Right + margin, (recordArea.Height - Height) / 2 + recordArea.Y, Width, Height);
                    if (location.Right > screenRectangle.Right)
                    {
                        location.X = recordArea.X - Width - margin;
                    }
                }
            }

            Left = location.Left;
            Top = location.Top;

            Show();
        }

        private void HandleStopButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TryInvoke(new RecordStartCommand());
        }
        private void HandlePauseButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TryInvoke(new RecordPauseCommand());
        }
        private void HandleCancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TryInvoke(new RecordAbortCommand());
        }

        private void TryInvoke(Command command)
        {
            CommandRouter.TryInvoke(Responder, this, command);
        }
    }
}
