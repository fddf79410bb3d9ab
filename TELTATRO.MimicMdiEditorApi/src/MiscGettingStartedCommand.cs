/*
 * Describes the misc-group command that starts the getting-started wizard, with a large PNG image,
 * a menu title, a tooltip and a small icon resolved against the Resources type.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.ControlsKit.Dialogs;
    using TELTATRO.CoreKit.Extensibility;
    using TELTATRO.WindowsKit;

    [MiscCommandGroup]
    public class MiscGettingStartedCommand : Command
    {
        public override BitmapSource LargeImage => LoadImage("Mimic/MiscGettingStartedCommand.LargeImage.png");

        public override string MenuTitle => "Getting Started Wizard...";

        public override string ToolTipText => "Starts the Getting Started Wizard";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\MiscGettingStartedCommand.Image");
    }
}
