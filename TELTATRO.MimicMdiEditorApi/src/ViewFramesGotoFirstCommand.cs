/*
 * Describes the file-group command that goes to the first frame, with a menu title, a shorter
 * ribbon title, a tooltip, a small icon from the Resources type and a large PNG image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class ViewFramesGotoFirstCommand : Command
    {
        public override string MenuTitle => "First Frame";

        public override string RibbonTitle => "First";

        public override string ToolTipText => "Go to the first frame";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ViewFramesGotoFirstCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/ViewFramesGotoFirstCommand.LargeImage.png");
    }
}
