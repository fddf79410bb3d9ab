/*
 * Undoable removal of one tile. Do records the node's position before removing it and selects the
 * neighbour that takes its place. Undo reinserts the node at that recorded position, which holds
 * only if the list is as Do left it.
 */
using TELTATRO;
using TELTATRO.XmlKit; using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicProjectExplorerKit
{
	public class RemoveMimicProjectExplorerChange : MimicProjectExplorerChange
	{
		private MovieNode mNode;

		private int mInsertIndex;

		public RemoveMimicProjectExplorerChange(MovieNode src)
		{
			mNode = src;
		}
		public override void Do()
		{
			MovieListView me = MovieListView;
			// The next node is preferred. Example: removing C from A, B, C selects B, and removing
			// the only node leaves an empty selection.
			MovieNode sel = mNode.NextNode;
			if (sel == null)
			{
				sel = mNode.PrevNode;
			}
			// The index must be read before Remove, which makes ChildIndex -1.
			mInsertIndex = mNode.ChildIndex;
			mNode.Remove();
			if (sel != null)
			{
				Operation.SelectionAfterDo = new Selection(sel);
			}
			else
			{
				Operation.SelectionAfterDo = new Selection();
			}
		}
		public override void Undo()
		{
			MovieListView me = Operation.Originator as MovieListView;
			MimicProjectExplorer editor = me.MimicProjectExplorer;
			me.Nodes.Insert (mInsertIndex, mNode);
			Operation.SelectionAfterUndo = new Selection(mNode);
		}
	}
} // end namespace TELTATRO.MimicProjectExplorerKit
