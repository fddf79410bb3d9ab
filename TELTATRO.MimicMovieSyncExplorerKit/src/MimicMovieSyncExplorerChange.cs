/*
 * Undoable removal of one frame node, built on a base change that finds its FrameListView as the
 * operation's originator. Do records the node's index, removes it, then selects its next neighbor,
 * else the previous one, else nothing. Undo reinserts the node at the recorded index and selects
 * it.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class MimicMovieSyncExplorerChange : Change
	{
		public FrameListView FrameListView
		{
			get
			{
				var frameListView = Operation.Originator as FrameListView;
				return frameListView;
			}
		}
	}

	public class RemoveMimicMovieSyncExplorerChange : MimicMovieSyncExplorerChange
	{
		FrameNode mNode;
		int mInsertIndex;
		int mInsertSourceIndex;

		public RemoveMimicMovieSyncExplorerChange(FrameNode src)
		{
			mNode = src;
		}

		public override void Do()
		{
			var frameListView = FrameListView;
			// The neighbor is found before Remove, because ChildIndex no longer finds the node
			// afterward.
			FrameNode sel = mNode.NextNode;
			if (sel == null)
				sel = mNode.PrevNode;

			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			if (sel != null)
				Operation.SelectionAfterDo = new Selection(sel);
			else
				Operation.SelectionAfterDo = new Selection();
		}

		public override void Undo()
		{
			var frameListView = Operation.Originator as FrameListView;
			var tool = frameListView.MimicMovieSyncExplorer as MimicMovieSyncExplorer;
			frameListView.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
