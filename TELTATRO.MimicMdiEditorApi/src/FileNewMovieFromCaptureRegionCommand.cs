using System.Windows.Forms;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditor.Model;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Create a new movie from captured region
    /// </summary>
    [FileCommandGroup]
    public class FileNewMovieFromCaptureRegionCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title names only the capture; the tooltip adds that a new movie is created
            // from it.
            get { return @"Capture Region"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip says a new movie is made from the captured region, not a frame in the
            // current movie.
            get { return @"Capture a region and create a new movie"; }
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
                // This uses the FileNewRecordRegionCommand image, so both commands show the same
                // icon and changing that resource changes both.
                return this.LoadImage(
                    typeof(Resources),
                        @"Mimic/FileNewRecordRegionCommand.Image");
            }
        }


    }
}
