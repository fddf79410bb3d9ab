/*
 * Creates a timeline node that wraps a Shape; after the base Init1 has run, the icon is taken from
 * the Image of a new EditNewOvalCommand.
 */
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    //A Timeline node for Oval
    public class OvalTimeLineNode : TimeLineNode
    {
        public OvalTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewOvalCommand().Image;
        }
    }
}
