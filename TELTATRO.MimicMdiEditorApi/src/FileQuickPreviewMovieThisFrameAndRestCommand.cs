using System.Drawing;

using TELTATRO.AppKit;
using System.Windows.Forms;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Change the point in the movie
    /// to begin the output.
    /// </summary>
    /// 
    [ProjectCommandGroup]
	public class FileQuickPreviewMovieThisFrameAndRestCommand : Command
    {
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
                        @"Mimic\FileQuickPreviewMovieThisFrameAndRestCommand.Image");
            }
        }
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title speaks of a start point; the tooltip adds that the rest of the movie
            // plays after this frame.
            get { return "Start at this Frame"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The preview covers this frame through the end of the movie, unlike the commands that
            // stop after five or ten more frames.
            get { return "Quick-preview this frame and the rest of the movie"; }
        }

        /// <summary>
        /// Initialize the menu item.
        /// </summary>
        /// <param name="item"> </param>
        public override void PostInit(ToolStripItem item)
        {
            // This override adds nothing beyond the base initialization of the menu item.
            base.PostInit(item);
        }
    }
}
