/*
 * Describes the file-group command that starts the new-collection wizard, with a menu title, a
 * tooltip, a small icon from the Resources type and a large PNG image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.Extensibility.Settings;
    using TELTATRO.ControlsKit.Dialogs;
    using TELTATRO.ControlsKit;

    [FileCommandGroup]
    public class FileNewProjectCommand : Command
    {
        public override string MenuTitle => "New Collection...";

        public override string ToolTipText => "Starts the New Collection Wizard";

        /// <summary>
        /// MenuNewMovieCommand reuses this same small-icon resource.
        /// </summary>
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\FileNewProjectCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/FileNewProjectCommand.LargeImage.png");
    }
}
