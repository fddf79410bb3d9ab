using System.Windows.Forms;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlText;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Paste frame's background
    /// </summary>
    [FileCommandGroup]
    public class EditFramePasteBackgroundCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title keeps the word Frame, which the ribbon title drops.
            get { return @"Paste Frame Background"; }
        }

        /// <summary>
        /// User-friendly name of the item on the ribbon toolbar
        /// </summary>
        public override string RibbonTitle
        {
            // The ribbon shows this shorter title instead of the menu title.
            get { return "Paste Background"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip repeats the menu title in sentence case.
            get { return @"Paste frame background"; }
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
                // The verbatim string keeps the backslash as written, so the resource name carries
                // a literal backslash.
                return this.LoadImage(
                    typeof(Resources),
                        @"Mimic\EditFramePasteBackgroundCommand.Image");
            }
        }
    }
}
