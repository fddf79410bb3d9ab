/*
 * Wraps a Shape in a timeline node; when the base Init1 is done, the node's icon becomes the Image
 * of a freshly made EditNewPolygonCommand.
 */
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    //A Timeline node for Polygon
    public class PolygonTimeLineNode : TimeLineNode
    {
        public PolygonTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
            Image = new EditNewPolygonCommand().Image;
        }
    }
}
