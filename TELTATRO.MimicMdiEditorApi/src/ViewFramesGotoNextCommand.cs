using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Media.Imaging;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Go to the next frame in the selected movie.
    /// </summary>
    [FileCommandGroup]
    public class ViewFramesGotoNextCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title is the longer form; the ribbon shows just "Next".
            get { return "Next Frame"; }
        }

        /// <summary>
        /// User-friendly name of the item on the ribbon toolbar
        /// </summary>
        public override string RibbonTitle
        {
            // The ribbon shows this title in place of the menu title.
            get { return "Next"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip adds nothing beyond the menu title.
            get { return "Go to next frame"; }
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
                // The small icon is found relative to the Resources type.
                return this.LoadImage(
                    typeof(Resources), 
                        @"Mimic\ViewFramesGotoNextCommand.Image"); 
            }
        }

        /// <summary>
        /// High resolution image version of the icon.
        /// </summary>
        /// 
        public override BitmapSource LargeImage
        {
            get
            {
                // The large icon path uses forward slashes, unlike the backslash in the small icon
                // name.
                return this.LoadImage(
                    @"Mimic/ViewFramesGotoNextCommand.LargeImage.png");
            }
        }
    }
}
