/*
 * Describes the project-group command that quick-previews the current frame, with a small icon, a
 * short menu title and a tooltip. PostInit adds nothing past the base setup of the item.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.ObjectModel;

    [ProjectCommandGroup]
    public class FileQuickPreviewMovieThisFrameCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\FileQuickPreviewMovieThisFrameCommand.Image");

        public override string MenuTitle => "This Frame";

        public override string ToolTipText => "Quick-preview this frame";

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
}
