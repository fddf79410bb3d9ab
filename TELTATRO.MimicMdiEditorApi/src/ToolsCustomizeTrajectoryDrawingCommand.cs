using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;

using System.Windows.Media.Imaging;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Change TrajectoryDrawing
    /// </summary>
    [ToolsCommandGroup]
    public class ToolsCustomizeTrajectoryDrawingCommand : Command
    {
        #region Methods

        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The ellipsis shows that a dialog opens, as the tooltip also says.
            get { return "Customize Trajectory Drawing..."; }
        }

        /// <summary>
        /// User-friendly name of the item on the ribbon toolbar
        /// </summary>
        public override string RibbonTitle
        {
            // The ribbon drops "Customize" and the ellipsis from the menu title.
            get { return "Trajectory Drawing"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip names the dialog that runs.
            get { return @"Run the Customize Trajectory Drawing dialog"; }
        }

        #endregion

        #region Resources

        /// <summary>
        /// Nice graphical image to represent the menu item, 
        /// toolbar button, or whatever.
        /// </summary>
        /// 
        public override Image Image
        {
            get
            {
                // The small icon comes from the Resources type, and the large icon from a file
                // path.
                return this.LoadImage(
                    typeof(Resources),
                        @"Mimic\ToolsCustomizeTrajectoryDrawingCommand.Image");
            }
        }

        /// <summary>
        /// High resolution BMP image.  About 72 DPI for best use
        /// on ribbon bar.
        /// </summary>
        public override BitmapSource LargeImage
        {
            get
            {
                // The large icon path uses backslashes and a .png extension.
                return this.LoadImage(
                    @"Mimic\ToolsCustomizeTrajectoryDrawingCommand.LargeImage.png");
            }
        }
        #endregion
    }
}
