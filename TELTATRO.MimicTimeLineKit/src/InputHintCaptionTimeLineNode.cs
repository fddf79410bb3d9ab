/*
 * A timeline node for a Shape; after the base Init1 runs, it takes its icon from the Image of a
 * new EditNewInputHintCaptionCommand.
 */
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    public class InputHintCaptionTimeLineNode : TimeLineNode
    {
        public InputHintCaptionTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewInputHintCaptionCommand().Image;
        }
    }
}
