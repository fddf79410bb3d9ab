/*
 * Describes the project-group command for viewing the generated movie collection. It shares its
 * small icon with the two other view commands and its large image with
 * MovieViewPrimaryTargetCommand, and it overrides no shortcut key.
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
    public class ProjectViewPrimaryTargetCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectViewPrimaryTargetCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic\\MovieViewPrimaryTargetCommand.LargeImage.Png");

        public override string MenuTitle => "View";

        public override string ToolTipText => "View the Generated Movie Collection";

        /// <summary>
        /// Adds nothing past the base setup of the item.
        /// </summary>
        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
}
