/*
 * Builds the Insert menu. After the base setup, PostInit adds a fixed sequence of new command
 * instances to the menu item, each bound to the router's first responder and grouped by
 * separators. An item that is not a ToolStripMenuItem gets no sub-commands.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Windows.Forms;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.ControlsKit;

    [MenuCommandGroup]
    public class MenuInsertMimicCommand : MenuCommand
    {
        public override string MenuTitle => "Insert";

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            // Other item kinds, such as a toolbar button, keep only the base setup and get no
            // sub-commands.
            if (item is ToolStripMenuItem)
            {
                ToolStripMenuItem toolStripMenuItem = item as ToolStripMenuItem;

                // The responder is read once here, so every sub-command below receives the same
                // responder value.
                IResponder responder = Router.FirstResponder;

                // The groups, in order: image and cursor, two capture commands, sound, variable
                // text, three frame inserts, then the shapes. A separator follows each group but
                // the last, and entries appear in the order they are added.
                new EditNewImageCommand().AddTo(responder, toolStripMenuItem);
                new EditNewCursorFromFileCommand().AddTo(responder, toolStripMenuItem);
                Command.AddSeparatorTo(toolStripMenuItem);

                new InsertCaptureRegionCommand().AddTo(responder, toolStripMenuItem);
                new InsertCaptureWindowCommand().AddTo(responder, toolStripMenuItem);
                Command.AddSeparatorTo(toolStripMenuItem);

                new EditNewSoundObjectCommand().AddTo(responder, toolStripMenuItem);
                Command.AddSeparatorTo(toolStripMenuItem);

                new TextInsertVariableCommand().AddTo(responder, toolStripMenuItem);
                Command.AddSeparatorTo(toolStripMenuItem);
               
                new EditFrameInsertBlankCommand().AddTo(responder, toolStripMenuItem);
                new EditFrameInsertSameBitmapCommand().AddTo(responder, toolStripMenuItem);
                new EditFrameInsertFromPowerPointCommand().AddTo(responder, toolStripMenuItem);
                Command.AddSeparatorTo(toolStripMenuItem);

                new EditNewBubbleCommand().AddTo(responder, toolStripMenuItem);
                new EditNewRectangleTextCommand().AddTo(responder, toolStripMenuItem);
                new EditNewArrowCommand().AddTo(responder, toolStripMenuItem);
                new EditNewLoopCommand().AddTo(responder, toolStripMenuItem);
                new InsertNewActionShapeCommand().AddTo(responder, toolStripMenuItem);
                new InsertNewWithEffectCommand().AddTo(responder, toolStripMenuItem);
                new InsertNewBasicCommand().AddTo(responder, toolStripMenuItem);
            }
        }
    }
}
