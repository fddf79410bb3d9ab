/*
 * Sets up a Shape's timeline node; once the base Init1 has run, the node's icon is copied from the
 * Image of a fresh EditNewBubbleCommand.
 */
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    //A Timeline node for Bubble
    public class BubbleTimeLineNode : TimeLineNode
    {
        public BubbleTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewBubbleCommand().Image;
        }
    }
}
