/*
 * Describes the project-group command that opens the collection properties editor, with a menu
 * title, a tooltip, a small icon from the Resources type and a large PNG image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.ObjectModel;

    [ProjectCommandGroup]
    public class ProjectPropertiesCommand : Command
    {
        public override string MenuTitle => "Properties";

        public override string ToolTipText => "Open the Collection Properties editor";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectPropertiesCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/ProjectPropertiesCommand.LargeImage.png");
    }
}
