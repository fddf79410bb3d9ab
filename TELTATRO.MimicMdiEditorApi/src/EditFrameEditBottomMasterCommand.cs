using System.Windows;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Edit the bottom layer master frame of the current frame.
    /// </summary>
    [EditCommandGroup]
    public class EditFrameEditBottomMasterCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // This command has no image, so the menu and ribbon show it as text only.
            get { return "Edit Bottom Layer Master Frame"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip names the current frame as the one whose bottom master is edited.
            get { return "Edit the bottom layer master frame of the current frame"; }
        }
    }
}
