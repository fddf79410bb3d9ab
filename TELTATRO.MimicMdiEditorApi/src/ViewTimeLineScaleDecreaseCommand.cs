using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Decrease Timeline view scale
    /// </summary>
    [ViewCommandGroup]
    public class ViewTimeLineScaleDecreaseCommand : Command
    {
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        public override string ToolTipText
        {
            // The tooltip and menu title are the same text, as the MenuTitle summary says.
            get { return "Decrease Timeline Scale"; }
        }

        /// <summary>
        /// Same as ToolTipText
        /// </summary>
        public override string MenuTitle
        {
            // If one of these two strings changes, the other must change with it to keep them the
            // same.
            get { return "Decrease Timeline Scale"; }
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
                // The image is found relative to the Editor type, with no Mimic folder prefix,
                // unlike the other commands here.
                return this.LoadImage(
                    typeof(Editor),
                    @"ViewScaleDecreaseCommand.Image");
            }
        }

        /// <summary>
        /// Short-cut short hand keys.
        /// </summary>
        /// 
        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return Keys.LButton | Keys.MButton | Keys.Back |
                    Keys.ShiftKey | Keys.Space | Keys.F17 | Keys.Control;
            }
        }
    }
}
