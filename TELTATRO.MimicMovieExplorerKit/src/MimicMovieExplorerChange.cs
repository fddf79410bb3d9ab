using System.Collections.Generic;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class MimicMovieExplorerChange : Change
	{
		public FrameListView FrameListView
		{
			get {
					// Null if the operation did not come from a FrameListView.
					return Operation.Originator as FrameListView;
				}
		}
	}

	public class InsertMimicMovieExplorerChange : MimicMovieExplorerChange
	{
		List<FrameNode> mFragment;
		FrameNode mTargetNode;
		InsertWhere mWhere;

		public InsertMimicMovieExplorerChange(List<FrameNode> fragment, FrameNode target, InsertWhere where)
		{
			mFragment = fragment;
			mTargetNode = target;
			mWhere = where;
		}

		public override void Do()
		{
			FrameListView view = FrameListView;
			// The selection is saved before Do so that Undo can restore it. The fragment goes in at
			// the target in its own order, and the loop leaves the last fragment node selected.
			Operation.SelectionAfterUndo = view.Selection.Duplicate();
			FrameNode target = mTargetNode;
			InsertWhere where = mWhere;
			foreach (FrameNode node in mFragment)
			{
				view.Nodes.Insert(target, where, node);
				target = node;
				where = InsertWhere.After;
				Operation.SelectionAfterDo = new Selection(node);
			}
		}

		public override void Undo()
		{
			foreach (FrameNode node in mFragment)
			{
				node.Remove();
			}
		}
	}

	public class MoveMimicMovieExplorerChange : MimicMovieExplorerChange
	{
		FrameNode mNode;
		FrameNode mTargetNode;
		InsertWhere mWhere;
		int mInsertIndex;

		public MoveMimicMovieExplorerChange(FrameNode src, FrameNode target, InsertWhere where)
		{
			mNode = src;
			mTargetNode = target;
			mWhere = where;
		}

		public override void Do()
		{
			FrameListView view = FrameListView;
			// The old index is saved and the node taken out before Insert (which refuses a node
			// still in the list), because Undo puts the node back there.
			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			view.Nodes.Insert(mTargetNode, mWhere, mNode);
			Operation.SelectionAfterDo = new Selection(mNode);
		}

		public override void Undo()
		{
			FrameListView view = Operation.Originator as FrameListView;
			MimicMovieExplorer mxe = view.MimicMovieExplorer;
			mNode.Remove();
			view.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}

	public class RemoveMimicMovieExplorerChange : MimicMovieExplorerChange
	{
		FrameNode mNode;
		int mInsertIndex;

		public RemoveMimicMovieExplorerChange(FrameNode src)
		{
			mNode = src;
		}

		public override void Do()
		{
			FrameListView view = FrameListView;
			// Picks the neighbour before removal, since NextNode and PrevNode read the list. The
			// next node is preferred, then the previous one.
			FrameNode nextNode = mNode.NextNode;
			if (nextNode == null)
			{
				nextNode = mNode.PrevNode;
			}
			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			if (nextNode != null)
			{
				Operation.SelectionAfterDo = new Selection(nextNode);
			}
			else
			{
				Operation.SelectionAfterDo = new Selection();
			}
		}

		public override void Undo()
		{
			FrameListView view = Operation.Originator as FrameListView;
			MimicMovieExplorer mxe = view.MimicMovieExplorer;
			view.Nodes.Insert(mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
