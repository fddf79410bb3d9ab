/*
 * Describes the file-group command for editing frame properties, with a menu title, a tooltip, a
 * small icon from the Resources type and a large PNG image, but no ribbon title of its own.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class EditFramePropertiesCommand : Command
    {
        public override string MenuTitle => "Properties";
        
        public override string ToolTipText => "Edit frame properties";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\EditFramePropertiesCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/EditFramePropertiesCommand.LargeImage.png");
    }
}
