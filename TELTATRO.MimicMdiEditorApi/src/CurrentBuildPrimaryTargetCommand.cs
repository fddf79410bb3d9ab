/*
 * Describes how a project-group command for building the active movie or collection appears: a
 * small icon from the Resources type, menu and tooltip text, and F6 as its shortcut. No build
 * logic runs here.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.ObjectModel;
    using TELTATRO.CoreKit.Utilities;

    [ProjectCommandGroup]
    public class CurrentBuildPrimaryTargetCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectBuildPrimaryTargetCommand.Image");

        public override string MenuTitle => "Build the active Movie/Collection";

        public override Keys ShortcutKeys => Keys.F6;

        public override string ToolTipText => "Build the active Movie/Collection";

        /// <summary>
        /// Adds nothing past the base class's setup of the created item.
        /// </summary>
        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
}
