/*
 * Describes the file-group command for copying the selected frame: a full menu title, a shorter
 * ribbon title, a tooltip, a small icon resolved against the Resources type and a large PNG image.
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
    public class EditFrameCopyCommand : Command
    {
        public override string MenuTitle => "Copy Frame";

        public override string RibbonTitle => "Copy";

        public override string ToolTipText => "Copy selected frame";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\EditFrameCopyCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/EditFrameCopyCommand.LargeImage.png");
    }
}
