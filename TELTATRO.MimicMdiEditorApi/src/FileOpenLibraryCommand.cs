/*
 * Describes a file-group command shown as a combo box with a label and a width of 150, for opening
 * a library.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    [FileCommandGroup]
    public class FileOpenLibraryCommand : Command
    {
        public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;

        public override string Label => "Library: ";

        public override string MenuTitle => "Open library";

        public override string ToolTipText => "Open selected library";

        public override int Width => 150;
    }
}
