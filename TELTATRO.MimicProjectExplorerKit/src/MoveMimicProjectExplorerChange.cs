using TELTATRO;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicProjectExplorerKit
{
	/// <summary>
	/// Undoable step that moves a tile next to a target and selects it afterwards.
	/// </summary>
	public class MoveMimicProjectExplorerChange : MimicProjectExplorerChange
	{
		private MovieNode mNode;
		private MovieNode mTargetNode;
		private InsertWhere mWhere;

		private int mInsertIndex;

		public MoveMimicProjectExplorerChange(MovieNode src, MovieNode target, InsertWhere where)
		{
			mNode = src;
			mTargetNode = target;
			mWhere = where;
		}
		public override void Do()
		{
			MovieListView me = MovieListView;
			// Insert throws if the node is still in the list, so it is removed first; its old
			// place is kept for Undo, and a node moved next to itself goes back there.
			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			if (mTargetNode == mNode)
			{
				me.Nodes.Insert(mInsertIndex, mNode);
			}
			else
			{
				me.Nodes.Insert(mTargetNode, mWhere, mNode);
			}
			Operation.SelectionAfterDo = new Selection(mNode);
		}
		public override void Undo()
		{
			MovieListView me = Operation.Originator as MovieListView;
			MimicProjectExplorer editor = me.MimicProjectExplorer;
			// The node is taken out before reinsertion because the collection rejects duplicates.
			mNode.Remove();
			me.Nodes.Insert (mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
}
