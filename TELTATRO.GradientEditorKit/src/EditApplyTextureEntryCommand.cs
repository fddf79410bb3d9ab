/*
 * Defines the "Apply Texture" menu command, which only supplies its icon, menu title and tooltip
 * and is tagged with the FileCommandGroup attribute; there is no state or execution logic in this
 * class.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    [FileCommandGroup]
    public class EditApplyTextureEntryCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "GradientEditor/EditApplyTextureEntryCommand.Image");
            }
        }

        public override string MenuTitle
        {
            get
            {
                // Title and tooltip are plain string literals here, so they are returned unchanged
                // on every get.
                return "Apply Texture";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Apply the texture on the current selection";
            }
        }
    }
}
