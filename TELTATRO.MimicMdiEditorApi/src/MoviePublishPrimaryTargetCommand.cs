using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Publish output
    /// </summary>
    [ProjectCommandGroup]
    public class MoviePublishPrimaryTargetCommand : Command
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
                // The small icon is the ProjectPublishPrimaryTargetCommand image, so it is shared
                // with the project publish command.
                return this.LoadImage(
                    typeof(Resources), 
                        @"Mimic\ProjectPublishPrimaryTargetCommand.Image");
            }
        }

        /// <summary>
        /// Higher resolution large image.
        /// </summary>
        /// 
        public override BitmapSource LargeImage
        {
            get
            {
                // The large icon uses backslashes and a ".Png" extension, while the other large
                // icon paths use ".png".
                return this.LoadImage(
                    @"Mimic\MoviePublishPrimaryTargetCommand.LargeImage.Png");
            }
        }

        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title is just "Publish"; the tooltip adds that it is the generated movie
            // that is published.
            get { return "Publish"; }
        }
        
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            get { return "Publish the Generated Movie"; }
        }

        /// <summary>
        /// Keyboard shortcut.
        /// </summary>
        /// 
        public override Keys ShortcutKeys
        {
            // Ctrl+F6; any other command given the same combination would clash with this one.
            get { return (Keys.Control | Keys.F6); }
        }
    }
}
