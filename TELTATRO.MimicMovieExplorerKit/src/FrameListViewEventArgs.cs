/*
 * Event data that carries the one frame node an event concerns.
 */
using System;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class FrameListViewEventArgs : EventArgs
	{
		FrameNode mNode;
		public FrameNode Node
		{
			get { return mNode; }
			set { mNode = value; }
		}
	}
}
