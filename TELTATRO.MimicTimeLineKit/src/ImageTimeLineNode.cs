/*
 * A timeline node for a Shape; after the base Init1 runs, it takes its icon from the Image of a
 * new EditNewImageCommand.
 */
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    public class ImageTimeLineNode : TimeLineNode
    {
        public ImageTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewImageCommand().Image;
        }
    }
}
