using System.Windows.Forms;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Open the frame libraries window.
    /// </summary>
    /// 
    [ViewCommandGroup]
    public class ViewOpenLibraryViewerCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title matches the window name in the tooltip.
            get { return @"Frame Libraries"; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip names the window this command opens.
            get { return "Open the Frame Libraries window"; }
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
                // The image is found relative to the Resources type, with a forward slash.
                return this.LoadImage(
                    typeof(Resources),
                        @"Mimic/ViewOpenLibraryViewerCommand.Image");
            }
        }
        /// <summary>
        /// Command label and arguments.
        /// </summary>
        /// 
        public ViewOpenLibraryViewerCommand()
        {
        }

        /// <summary>
        /// Command label and arguments.
        /// </summary>
        public ViewOpenLibraryViewerCommand(IUrl url)
        {
            // The url becomes the default argument; the parameterless constructor leaves
            // DefaultArgument as the base sets it.
            this.DefaultArgument = url;
        }
    }
}
