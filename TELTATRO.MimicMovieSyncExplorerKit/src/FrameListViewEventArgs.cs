/*
 * Event arguments that carry one FrameNode, set after construction through Node.
 */
using System;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class FrameListViewEventArgs : EventArgs
	{
		private FrameNode mNode;

		public FrameNode Node
		{
			get { return mNode; }
			set { mNode = value; }
		}

		public FrameListViewEventArgs()
		{
		}

	}

}
