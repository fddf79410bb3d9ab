/*
 * Defines the "Add Gradient" menu command by supplying a fixed title, tooltip and icon, and
 * carries the FileCommandGroup attribute; it holds no state and overrides no behaviour beyond
 * these display properties.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    [FileCommandGroup]
    public class EditAddPaletteEntryCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Add Gradient";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Add a gradient to this palette";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                // The icon is fetched by a path-style key resolved against the Resources type, and
                // the getter calls LoadImage on each access.
                return LoadImage(typeof(Resources), "GradientEditor/EditAddPaletteEntryCommand.Image");
            }
        }
    }
}
