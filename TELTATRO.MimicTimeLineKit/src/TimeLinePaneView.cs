/*
 * A pane that hosts a TimeLineView, a TimeLineBar and a HeaderColumnControl as child controls, all
 * created once in the constructor. Open loads a movie file into the timeline view and then
 * repaints the bar and header. SelectPrimary gives the timeline view focus, and the editor is
 * looked up through CommandRouter each time it is read, so it is null when none is found or it is
 * not a MimicTimeLineEditor.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicTimeLineKit
{
    public class TimeLinePaneView : PaneView
    {
        readonly TimeLineView mTimeLine;

        readonly TimeLineBar mBar;
        public TimeLineBar TimeLineBar
        {
            get { return mBar; }
        }

        readonly HeaderColumnControl mHeader;
        internal HeaderColumnControl HeaderColumn
        {
            get { return mHeader; }
        }

        public TimeLineView TimeLineView
        {
            get { return mTimeLine; }
        }

        public MimicTimeLineEditor MimicTimeLineEditor
        {
            get { return CommandRouter.FindEditor(this) as MimicTimeLineEditor; }
        }

        public TimeLinePaneView()
        {
            // Layout is suspended so all three controls are added before one layout pass runs.
            SuspendLayout();
            {
                mTimeLine = new TimeLineView();
                Controls.Add(mTimeLine);

                mBar = new TimeLineBar();
                Controls.Add(mBar);

                mHeader = new HeaderColumnControl();
                Controls.Add(mHeader);
            }
            ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void Open(MimicMovieFile doc)
        {
            mTimeLine.Open(doc);
            mBar.Invalidate();
            mHeader.Invalidate();
        }

        public override void SelectPrimary()
        {
            mTimeLine.Focus();
        }
    }
}
