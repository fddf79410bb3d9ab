/*
 * Base class for timeline edit changes; its TimeLineView property casts the operation's
 * Originator, giving null when the originator is not a TimeLineView.
 */
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using System.Windows.Forms;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicTimeLineKit
{
    public class MimicTimeLineEditorChange : Change
    {
        public TimeLineView TimeLineView
        {
            get
            {
                TimeLineView tlv = Operation.Originator as TimeLineView;
                return tlv;
            }
        }
    }
}
