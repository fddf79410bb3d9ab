/*
 * Defines the "Delete Palette..." command by overriding its title, tooltip and icon, and is tagged
 * with the FileCommandGroup attribute; the text is obtained through S.Get rather than returned as
 * literals.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    [FileCommandGroup]
    public class FileDeletePaletteCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                // S.Get receives a numeric key together with an English default, and the title and
                // tooltip each pass a different key.
                return S.Get(10, "Delete Palette...");
            }
        }

        public override string ToolTipText
        {
            get
            {
                return S.Get(11, "Delete this palette");
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "GradientEditor/FileDeletePaletteCommand.Image");
            }
        }
    }
}
