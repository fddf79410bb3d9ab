/*
 * Describes a file-group command displayed as a label for the movie length; PostInit sizes and
 * aligns that label.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class MovieShowLengthCommand : Command
    {
        public override string MenuTitle => "(movie length)";

        public override string ToolTipText => "Shows the length of the movie";

        public override CommandControlType PrimaryControlType => CommandControlType.Label;

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            // Any other item type is left as the base class built it. A label gets a width of 100,
            // with its text at the middle left.
            if (item is ToolStripLabel)
            {
                ToolStripLabel toolStripLabel = item as ToolStripLabel;
                toolStripLabel.Width = 100;
                toolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
            }
        }
    }
}
