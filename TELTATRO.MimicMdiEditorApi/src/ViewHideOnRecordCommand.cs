/*
 * Declares an edit-group command with the same menu and tooltip text. Both record drop-downs add
 * it after their separator.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;

    [EditCommandGroup]
    public class ViewHideOnRecordCommand : Command
    {
        public override string MenuTitle => "Hide On Record";

        public override string ToolTipText => "Hide On Record";
    }
}
