using System.Windows.Forms;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditor.Model;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Screenshot record command 
    /// </summary>
    [FileCommandGroup]
    public class FileNewRecordRegionCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title and tooltip are the same text.
            get { return @"Record Region"; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip adds nothing beyond the menu title.
            get { return "Record Region"; }
        }
        /// <summary>
        /// Accelerator.
        /// </summary>
        /// 
        public override Keys ShortcutKeys
        {
            // Ctrl+Shift+R; any other command given the same combination would clash with this
            // one.
            get { return (Keys.Control | Keys.Shift | Keys.R); }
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
                // This image resource is also loaded by FileNewMovieFromCaptureRegionCommand.
                return this.LoadImage(
                    typeof(Resources),
                        @"Mimic/FileNewRecordRegionCommand.Image");
            }
        }
    }
}
