using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Set to show bottom master frames
    /// </summary>
    [ViewCommandGroup]
    public class ViewShowBottomMasterFrameCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The menu title and tooltip are the same text.
            get { return "Show Bottom Master Frames"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip adds nothing beyond the menu title.
            get { return "Show Bottom Master Frames"; }
        }
    }
}
