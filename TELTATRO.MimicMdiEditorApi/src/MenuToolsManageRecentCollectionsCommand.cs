using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.DesignPatterns;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Manage recent Collections.
    /// </summary>
    [MenuCommandGroup]
    public class MenuToolsManageRecentCollectionsCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The ampersand marks M as the menu access key, and the ellipsis shows that a dialog
            // follows.
            get { return @"&Manage Recent Collections..."; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip describes managing the list itself, not opening a collection.
            get { return "Manage list of recent collections"; }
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
                        @"Mimic/MenuToolsManageRecentCollectionsCommand.Image");
            }
        }
    }
}
