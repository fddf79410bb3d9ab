/*
 * Describes a tools-group command for moving a chosen window into a rectangle, with text only and
 * no image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using TELTATRO.AppKit;

    [ToolsCommandGroup]
    public class RecordSnapWindowToRectangleCommand : Command
    {
        public override string MenuTitle => "Move Window Into Rectangle...";

        public override string ToolTipText => "Select a window and move into rectangle";
    }
}
