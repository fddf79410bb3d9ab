/*
 * Describes a file-group command for customizing a shape's time span, giving only a menu title and
 * a small icon.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class EditShapeTimeSpannedCommand : Command
    {
        public override string MenuTitle => "Customize time span";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\EditShapeTimeSpannedCommand.Image");
    }
}
