/*
 * Describes the tools-group command that aborts recording. Its menu title comes from a shared
 * dialog string, and it adds a tooltip and a small icon.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.RibbonKit;

    [ToolsCommandGroup]
    public class RecordAbortCommand : Command
    {
        public override string MenuTitle => SharedStrings.DialogAbort;

        public override string ToolTipText => "Abort recording";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\RecordAbortCommand.Image");
    }
}
