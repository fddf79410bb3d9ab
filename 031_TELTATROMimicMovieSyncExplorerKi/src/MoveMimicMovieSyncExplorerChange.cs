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
			// This Insert throws if the node is still in the collection, so the node must already
			// have been removed.
			frameListView.Nodes.Insert(mTargetNode, mWhere, mNode);
			Operation.SelectionAfterDo = new Selection(mNode);
			
		}

		public override void Undo()
		{
			var frameListView = Operation.Originator as FrameListView;
			var tool = frameListView.MimicMovieSyncExplorer as MimicMovieSyncExplorer;
			mNode.Remove();
			// Undo reinserts at mInsertIndex, which Do never sets, so the node returns to position
			// 0.
			frameListView.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
