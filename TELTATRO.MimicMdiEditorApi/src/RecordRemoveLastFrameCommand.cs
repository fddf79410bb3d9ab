using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Remove the last frame in the movie.
    /// </summary>
    [ToolsCommandGroup]
    public class RecordRemoveLastFrameCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title is shortened; the tooltip names the frame.
            get { return @"Remove Last"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip repeats the menu title with the word frame added.
            get { return @"Remove last frame"; }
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
                // The image is found relative to the Resources type; the verbatim string keeps the
                // backslash literal.
                return this.LoadImage(
                    typeof(Resources), 
                        @"Mimic\RecordRemoveLastFrameCommand.Image"); 
            }
        }
    }
}
