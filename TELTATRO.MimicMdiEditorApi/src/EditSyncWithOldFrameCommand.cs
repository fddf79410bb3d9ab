/*
 * Describes an edit-group command that applies properties and shapes to the selected frame, giving
 * only its menu title and a small icon.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using TELTATRO.AppKit;

    [EditCommandGroup]
    public class EditSyncWithOldFrameCommand : Command
    {
        public override string MenuTitle => "Apply properties and shapes to the currently selected frame";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\EditSyncWithOldFrameCommand.Image");
    }
}
