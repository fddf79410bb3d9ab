/*
 * Describes how a project-group command for viewing the generated movie or collection appears: a
 * small icon from the Resources type, menu and tooltip text, and a shortcut.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.ObjectModel;
    using TELTATRO.MetafileFramework;

    [ProjectCommandGroup]
    public class CurrentViewPrimaryTargetCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectViewPrimaryTargetCommand.Image");

        public override String MenuTitle => "View Generated active Movie/Project";

        /// <summary>
        /// Shift combined with F6, next to the plain F6 of CurrentBuildPrimaryTargetCommand.
        /// </summary>
        public override Keys ShortcutKeys => Keys.F6 | Keys.Shift;

        public override string ToolTipText => "View the Generated Movie/Movie Collection";

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
}
