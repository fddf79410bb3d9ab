/*
 * Event data that carries one TimeLineNode, which handlers can read and replace.
 */
using System;

namespace TELTATRO.MimicTimeLineKit
{
    public class TimeLineViewEventArgs : EventArgs
    {
        TimeLineNode mNode;
        public TimeLineNode Node
        {
            get { return mNode; }
            set { mNode = value; }
        }
    }
}
