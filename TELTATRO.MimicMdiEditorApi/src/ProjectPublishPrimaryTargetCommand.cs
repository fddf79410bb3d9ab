/*
 * Describes the project-group command for publishing the generated movie collection. It has a
 * small icon named after this class, menu and tooltip text, and a large image whose resource name
 * uses Movie rather than Project.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using System.Windows.Forms;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.ObjectModel;
    using TELTATRO.CoreKit;
    using TELTATRO.MetafileFramework;

    [ProjectCommandGroup]
    public class ProjectPublishPrimaryTargetCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectPublishPrimaryTargetCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic\\MoviePublishPrimaryTargetCommand.LargeImage.Png");

        public override string MenuTitle => "Publish";

        public override string ToolTipText => "Publish the Generated Movie Collection";
    }
}
