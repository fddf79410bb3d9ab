using TELTATRO.AppKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class MoveMimicMovieSyncExplorerChange : MimicMovieSyncExplorerChange
	{
		FrameNode mNode;
		FrameNode mTargetNode;
		InsertWhere mWhere;
		int mInsertIndex;
		int mInsertSourceIndex;

		public MoveMimicMovieSyncExplorerChange(FrameNode src, FrameNode target, InsertWhere where)
		{
			mNode = src;
			mTargetNode = target;
			mWhere = where;
		}

		public override void Do()
		{
			var frameListView = FrameListView;
			// Insert throws if the node is still in the collection, so it is taken out first; its
			// place is kept for Undo, and a node moved next to itself goes back there.
			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			if (mTargetNode == mNode)
				frameListView.Nodes.Insert(mInsertIndex, mNode);
			else
				frameListView.Nodes.Insert(mTargetNode, mWhere, mNode);
			Operation.SelectionAfterDo = new Selection(mNode);
			
		}

		public override void Undo()
		{
			var frameListView = Operation.Originator as FrameListView;
			var tool = frameListView.MimicMovieSyncExplorer as MimicMovieSyncExplorer;
			mNode.Remove();
			frameListView.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
