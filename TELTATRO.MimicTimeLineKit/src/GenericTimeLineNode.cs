/*
 * A timeline node for a Shape that keeps the base Init1, so it sets no icon, and replaces InitText
 * with an empty body so the base text setup is skipped.
 */
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
    public class GenericTimeLineNode : TimeLineNode
    {
        public GenericTimeLineNode(Shape s)
            : base(s)
        {
        }

        public override void Init1()
        {
            base.Init1();
        }

        public override void InitText()
        {
        }
    }
}
