/*
 * Builds a timeline node around a Shape; when the base Init1 finishes, its icon comes from the
 * Image of a new EditNewInputSuccessCaptionCommand.
 */
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    public class InputSuccessCaptionTimeLineNode : TimeLineNode
    {
        public InputSuccessCaptionTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewInputSuccessCaptionCommand().Image;
        }
    }
}
