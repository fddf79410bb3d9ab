/*
 * Builds the Frames tool strip, whose buttons are all bound to the responder passed to the
 * constructor. Buttons are added in separator-divided groups, in this order: frame properties;
 * navigation; remove; copy, paste and duplicate; background copy and paste; insert; and record or
 * capture new. The strip's Name, MimicFrames, is the string ViewOpenFramesToolStripCommand passes
 * to its base.
 */
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.RibbonKit;
using TELTATRO.XmlTextApi;

namespace TELTATRO.MimicMdiEditorApi
{
    public class MimicFramesCustomToolStrip : CustomToolStrip
    {
        /// <summary>
        /// Every item is bound to r rather than to Router.FirstResponder, unlike the drop-down
        /// builders in the command files.
        /// </summary>
        public MimicFramesCustomToolStrip(IResponder r)
        {
            Name = "MimicFrames";
            Text = "Frames";
            // Keeps the responder on the strip itself as well as in each command's AddTo binding.
            Tag = r;
            new EditFramePropertiesCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new ViewFramesGotoFirstCommand().AddTo(r, this);
            new ViewFramesGotoPreviousCommand().AddTo(r, this);
            new ViewFramesGotoNextCommand().AddTo(r, this);
            new ViewFramesGotoLastCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new EditFrameRemoveCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new EditFrameCopyCommand().AddTo(r, this);
            new EditFramePasteCommand().AddTo(r, this);
            new EditFrameDuplicateCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new EditFrameCopyBackgroundCommand().AddTo(r, this);
            new EditFramePasteBackgroundCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new EditFrameInsertSameBitmapCommand().AddTo(r, this);
            new EditFrameInsertBlankCommand().AddTo(r, this);
            new EditFrameInsertFromPowerPointCommand().AddTo(r, this); Command.AddSeparatorTo(this);
            new EditFrameRecordNewCommand().AddTo(r, this);
            new EditFrameCaptureNewCommand().AddTo(r, this);
            Stretch = true;
        }
    }
}
