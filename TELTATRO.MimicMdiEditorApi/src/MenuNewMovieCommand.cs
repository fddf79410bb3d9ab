/*
 * Describes the file-group "New" command, with menu and tooltip text, a large PNG image, and a
 * small icon that reuses the resource of the new-collection command.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class MenuNewMovieCommand : Command
    {
        public override string MenuTitle => "New";

        public override string ToolTipText => "New";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\FileNewProjectCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/MenuNewMovieCommand.LargeImage.png");
    }
}
