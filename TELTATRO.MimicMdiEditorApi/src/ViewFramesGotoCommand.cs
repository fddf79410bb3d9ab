/*
 * Describes a file-group command shown as a numeric up-down 100 wide, for going to a frame by
 * number. PostInit adds nothing to the base setup, so no range is set here.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;
    using TELTATRO.ControlsKit;

    [FileCommandGroup]
    public class ViewFramesGotoCommand : Command
    {
        public override string MenuTitle => "Goto";

        public override string ToolTipText => "Goto frame";

        public override CommandControlType PrimaryControlType => CommandControlType.NumericUpDown;

        public override int Width => 100;

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
}
