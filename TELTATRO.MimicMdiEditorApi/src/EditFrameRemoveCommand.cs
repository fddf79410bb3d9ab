/*
 * Describes the file-group command for removing the selected frame, with a menu title, a shorter
 * ribbon title, tooltip text, a small icon resolved against the Resources type and a large PNG
 * image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.ControlsKit;
    using TELTATRO.ControlsKit.Dialogs;
    using TELTATRO.CoreKit.Utilities;

    [FileCommandGroup]
    public class EditFrameRemoveCommand : Command
    {
        public override string MenuTitle => "Remove Frame";

        public override string RibbonTitle => "Remove";

        public override string ToolTipText => "Remove selected frame";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\EditFrameRemoveCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/EditFrameRemoveCommand.LargeImage.png");
    }
}
