using System.Windows.Forms;
using System.Windows.Media.Imaging;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditor.Model;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Screenshot record command 
    /// </summary>
    [FileCommandGroup]
    public class EditFrameCaptureNewCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The trailing ellipsis follows the menu convention that choosing this item opens
            // further UI before anything happens.
            get { return @"Capture New Frame..."; }
        }
        /// <summary>
        /// User-friendly name of the item on the ribbon toolbar
        /// </summary>
        public override string RibbonTitle
        {
            // The ribbon shows this shorter title in place of the menu title.
            get { return @"Screenshot"; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip promises the captured frame goes after the current frame, so the insert
            // position must stay in step with this text.
            get { return "Capture a new frame and insert after current frame"; }
        }

        /// <summary>
        /// Large icon to visually represent the command.
        /// </summary>
        public override BitmapSource LargeImage
        {
            get
            {
                // This large icon is loaded by a forward-slash path with a .png extension, not
                // through the Resources type as the small icons are.
                return this.LoadImage(@"Mimic/EditFrameCaptureNewCommand.LargeImage.png");
            }
        }
    }
}
