/*
 * Describes the file-group record command and builds its drop-down. CreateToolStripItem picks the
 * control kind for the host strip. PostInit then fills any drop-down it gets with four
 * record-source commands, a separator and two recording options, all bound to the router's first
 * responder.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;

    using TELTATRO.AppControls;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    public class MenuNewRecordMovieCommand : Command
    {
        public override string MenuTitle => "Record Movie";

        public override string ToolTipText => "Create a new movie";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\MenuNewMovieCommand.Image");

        /// <summary>
        /// A menu bar or drop-down menu gets a plain menu item. Any other strip, such as a toolbar,
        /// gets a drop-down button, so both kinds can carry a drop-down for PostInit.
        /// </summary>
        protected override ToolStripItem CreateToolStripItem(ToolStrip menu)
        {
            if (menu is MenuStrip || menu is ToolStripDropDownMenu)
            {
                return new ToolStripMenuItem();
            }

            ToolStripDropDownButton result = new ToolStripDropDownButton();

            return result;
        }

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            ToolStripDropDown dropDown = GetDropDown(item);

            if (dropDown != null)
            {
                new FileNewRecordApplicationCommand().AddTo(Router.FirstResponder, dropDown);
                new FileNewRecordWindowCommand().AddTo(Router.FirstResponder, dropDown);
                new FileNewRecordRegionCommand().AddTo(Router.FirstResponder, dropDown);
                new FileNewRecordFullScreenCommand().AddTo(Router.FirstResponder, dropDown);
                Command.AddSeparatorTo(dropDown);
                new ViewHideOnRecordCommand().AddTo(Router.FirstResponder, dropDown);
                new RecordOptionsCommand().AddTo(Router.FirstResponder, dropDown);
            }
        }
    }
}
