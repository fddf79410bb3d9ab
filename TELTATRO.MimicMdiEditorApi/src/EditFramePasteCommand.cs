using System.Windows.Forms;
using System.Drawing;
using System.Windows.Media.Imaging;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlText;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Paste a frame to the current movie.
    /// </summary>
    /// 
    [FileCommandGroup]
    public class EditFramePasteCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title is the longer form; the ribbon uses the shorter "Paste".
            get { return @"Paste Frame"; }
        }

        /// <summary>
        /// User-friendly name of the item on the ribbon toolbar
        /// </summary>
        public override string RibbonTitle
        {
            // The ribbon shows this title in place of the menu title.
            get { return @"Paste"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip text adds nothing beyond the menu title.
            get { return @"Paste frame"; }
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
                // The small icon comes from the Resources type and the large icon from a file
                // path, so the two images are looked up in different ways.
                return this.LoadImage(
                    typeof(Resources), 
                        @"Mimic\EditFramePasteCommand.Image");
            }
        }

        /// <summary>
        /// Large icon to visually represent the command.
        /// </summary>
        /// 
        public override BitmapSource LargeImage
        {
            get 
            { 
                // The large icon path uses forward slashes and a .png extension, unlike the small
                // icon's resource name.
                return this.LoadImage("Mimic/EditFramePasteCommand.LargeImage.png"); 
            }
        }
    }
}
