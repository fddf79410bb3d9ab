using System;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.DesignPatterns;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Change the Old version
    /// </summary>
    [ViewCommandGroup]
    public class FileChangeOldVersionCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // This command has no image, so it shows as text only wherever it is placed.
            get { return @"Change Old Version"; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip says a different movie is picked to act as the old version, so the
            // current old version is replaced rather than added to.
            get { return @"Select a different movie to be the old version."; }
        }
    }
}
