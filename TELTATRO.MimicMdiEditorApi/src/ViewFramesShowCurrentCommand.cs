/*
 * Describes a file-group command displayed as a label for the current frame, with a placeholder
 * menu title; PostInit fixes the size of the label.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class ViewFramesShowCurrentCommand : Command
    {
        public override String MenuTitle => "<frame>";

        public override string ToolTipText => "The current frame";

        public override CommandControlType PrimaryControlType => CommandControlType.Label;

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            if (item is ToolStripLabel)
            {
                ToolStripLabel toolStripLabel = item as ToolStripLabel;
                toolStripLabel.Width = 65;
                // AutoSize is turned off so the width of 65 holds whatever the text is; the text
                // sits at the middle left.
                toolStripLabel.AutoSize = false;
                toolStripLabel.TextAlign = ContentAlignment.MiddleLeft;
            }
        }
    }
}
