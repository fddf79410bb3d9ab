/*
 * A timeline node for a Shape; after the base Init1 runs, it takes its icon from the Image of a
 * new EditNewAnimationCommand.
 */
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    public class AnimationTimeLineNode : TimeLineNode
    {
        public AnimationTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewAnimationCommand().Image;
        }
    }
}
