/*
 * Describes the tools-group command for viewing captured frames, with a menu title, a tooltip and
 * a small icon. Its full getter bodies behave the same as the expression-bodied members elsewhere.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.ObjectModel;

    [ToolsCommandGroup]
    public class RecordViewFramesCommand : Command
    {
        public override string MenuTitle
        {
            get { return "View Frames..."; }
        }

        public override string ToolTipText
        {
            get { return "View captured frames"; }
        }

        public override Image Image
        {
            get { return LoadImage(typeof(Resources), "Mimic\\RecordViewFramesCommand.Image"); }
        }
    }
}
