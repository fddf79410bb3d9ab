/*
 * Describes a menu-group "Record" command that can take a caption. Its menu item gets a drop-down
 * with four record-source commands, a separator, then hide-on-record and record options.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Windows.Forms;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;

    [MenuCommandGroup]
    public class MenuRecordNewCommand : Command
    {
        public MenuRecordNewCommand()
        {
        }

        /// <summary>
        /// Stores the caller's text in the base Caption; the fixed MenuTitle is kept.
        /// </summary>
        public MenuRecordNewCommand(string caption)
        {
            Caption = caption;
        }

        public override string MenuTitle => "Record";

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            // Non-menu items get no sub-commands. Unlike MenuNewRecordMovieCommand, this class
            // never creates a drop-down button, and it reads Router.FirstResponder anew for each
            // command it adds.
            if (item is ToolStripMenuItem)
            {
                ToolStripMenuItem toolStripMenuItem = item as ToolStripMenuItem;
                new FileNewRecordApplicationCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
                new FileNewRecordWindowCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
                new FileNewRecordRegionCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
                new FileNewRecordFullScreenCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
                Command.AddSeparatorTo(toolStripMenuItem.DropDown);
                new ViewHideOnRecordCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
                new RecordOptionsCommand().AddTo(Router.FirstResponder, toolStripMenuItem.DropDown);
            }
        }
    }
}
