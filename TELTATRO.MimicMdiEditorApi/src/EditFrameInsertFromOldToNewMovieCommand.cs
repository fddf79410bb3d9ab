using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Copy selected frame from old movie to new.
    /// </summary>
    [EditCommandGroup]
    public class EditFrameInsertFromOldToNewMovieCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The title names only the new movie; the copy goes from the old movie into it.
            get { return "Insert into New Movie"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip says the selected frame is used, so a selection is expected when this
            // runs.
            get { return "Insert the selected frame into the new movie"; }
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
                // The image is found relative to the Resources type under the Mimic folder name.
                return this.LoadImage(
                    typeof(Resources),
                        "Mimic\\EditFrameInsertFromOldToNewMovieCommand.Image");
            }
        }
    }
}
