using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Command to show the Old Version window
    /// </summary>
    [ViewCommandGroup]
    public class ViewOldVersionFrameCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // No tooltip is given, so hover text comes from whatever the base class supplies.
            get { return "View Old Version"; }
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
                        @"Mimic\ViewOldVersionFrameCommand.Image"); 
            }
        }
    }
}
