namespace TELTATRO.MimicLinkBrowserKit
{
	using System;

	/// <summary>
	/// Summary description for LinkViewEventArgs.
	/// </summary>
	public class LinkViewEventArgs : EventArgs
	{
        /// <summary>
        /// Node the link view event refers to; null unless a handler or raiser sets it.
        /// </summary>
        FrameNode mNode;

        public FrameNode Node
        {
            get { return mNode; }
            set { mNode = value; }
        }
	}
}
