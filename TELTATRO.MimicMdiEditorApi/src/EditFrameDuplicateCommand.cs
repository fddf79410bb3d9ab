using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit.Storage;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Duplicate the selected frame.
    /// </summary>
    [FileCommandGroup]
    public class EditFrameDuplicateCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // No RibbonTitle is given here, so the ribbon takes whatever the base class supplies.
            get { return "Duplicate Frame"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip speaks of the selected frame, so the command works on the selection
            // rather than on every frame.
            get { return "Duplicate selected frame"; }
        }

        /// <summary>
        /// Nice graphical image to represent the menu item, 
        /// toolbar button, or whatever.
        /// </summary>
        /// 
        public override Image Image
        {
            get
            {
                // The image is found relative to the Resources type; the name carries no file
                // extension, unlike the LargeImage paths.
                return this.LoadImage(
                    typeof(Resources),
                        "Mimic\\EditFrameDuplicateCommand.Image");
            }
        }
    }
}
