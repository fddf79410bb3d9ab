using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class InsertMimicMovieSyncExplorerChange : MimicMovieSyncExplorerChange
	{
		List<FrameNode> mFragment;
		FrameNode mTargetNode;
		InsertWhere mWhere;

		public InsertMimicMovieSyncExplorerChange(List<FrameNode> fragment, FrameNode target, InsertWhere where)
		{
			mFragment = fragment;
			mTargetNode = target;
			mWhere = where;
		}

		public override void Do()
		{
			var frameListView = FrameListView;
			// The selection before the insert is kept for Undo; the fragment goes in at the target
			// in its own order, and after Do only the last fragment node stays selected.
			Operation.SelectionAfterUndo = frameListView.Selection.Duplicate();
			var target = mTargetNode;
			var where = mWhere;
			foreach (var n in mFragment)
			{
				frameListView.Nodes.Insert(target, where, n);
				target = n;
				where = InsertWhere.After;
				Operation.SelectionAfterDo = new Selection(n);
			}
		}

		public override void Undo()
		{
			// Undo removes the nodes from the view but never restores the selection.
			foreach (var n in mFragment)
				n.Remove();
		}
	}
}
