/*
 * Keeps an ordered list of FrameNode objects tied to one FrameListView. Add, both Insert overloads
 * and the indexer setter throw when the node is already held at another position. Otherwise each
 * one stores the node, points it at the view, calls its Init and then asks the view to refresh
 * with PerformUpdate. Clear and Remove also refresh the view, and enumeration walks the underlying
 * list in order.
 */
using System;

using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;


namespace TELTATRO.MimicMovieExplorerKit
{
	/// <summary> a collection of nodes</summary>
	public class FrameNodeCollection : System.Collections.IEnumerable
	{
		public int Count { get { return mNodes.Count; } }


		#region private - instance variables

		/// <summary>
		/// List order is the frame order that the view shows; position 0 is the first frame.
		/// </summary>
		private System.Collections.Generic.List<FrameNode> mNodes = new System.Collections.Generic.List<FrameNode>();
		/// <summary>
		/// The view given to the constructor; every node stored here is attached to it, and every
		/// change refreshes it.
		/// </summary>
		private FrameListView mView;

		#endregion private -


		#region public - instance methods
		
		public
		FrameNodeCollection
		(
			FrameListView view
		)
		{
			mView = view;
		}
		
		public FrameNode 
		this[ int index ]
		{ 
			get { return mNodes[index]; }
			set
			{
				int existing = IndexOf( value );
				// Storing a node at the index it already holds is allowed; only a node found at a
				// different position throws.
				if	( existing >= 0 && existing != index )	{ throw new Exception("Set: Node already in sequence"); }

				mNodes[index] = value;
				// The node gets its view before Init runs, so Init can use it.
				value.FrameListView = mView;
				value.Init();
				mView.PerformUpdate();
			}
		}

		public void
		Add
		( 
			FrameNode node
		)
		{
			// The duplicate check compares against the whole list, so each node appears at most
			// once.
			if	( IndexOf(node) >= 0 )	{ throw new Exception("Add: Node already in sequence"); }

			mNodes.Add( node );
			node.FrameListView = mView;
			node.Init();
            mView.PerformUpdate();
		}

		public void
		Clear()
		{
			mNodes.Clear();
            mView.PerformUpdate();
		}

		public int
		IndexOf
		( 
			FrameNode node
		)
		{
			return( mNodes.IndexOf( node ) );
		}

		public void
		Insert
		( 
			int	index, 
			FrameNode node
		)
		{
			if	( IndexOf(node) >= 0 )	{ throw new Exception("Insert: Node already in sequence"); }

			mNodes.Insert( index, node );

			node.FrameListView = mView;
			node.Init();
            mView.PerformUpdate();
		}

		public void
		Insert
		( 
			FrameNode target,
			InsertWhere	where, 
			FrameNode node
		)
		{
			// A null target means append, handled by Add with its own duplicate check.
			if (target == null)
			{
				Add(node);
				return;
			}
			
			if	( IndexOf(node) >= 0 )	{ throw new Exception("Insert: Node already in sequence"); }
			
			// The position comes from target.ChildIndex rather than from a search of this list.
			int index = target.ChildIndex;
			
			switch (where)
			{
			case InsertWhere.Before :
				mNodes.Insert( index, node );
				node.FrameListView = mView;
				node.Init();

				(mView).PerformUpdate();
				break;
			case InsertWhere.After :
				// After means the slot that follows the target, so a target at 2 puts the new node
				// at 3.
				mNodes.Insert( index+1, node );
				node.FrameListView = mView;
				node.Init();

				(mView).PerformUpdate();
				break;
			default :
				throw new System.ArgumentException("Unsupported insert: " + where.ToString());
			}
		}

		public void
		Remove
		( 
			FrameNode node
		)
		{
			// List.Remove ignores a node it does not hold, but the view is still refreshed.
			mNodes.Remove( node );
            mView.PerformUpdate();
		}

		public System.Collections.IEnumerator 
		GetEnumerator()
		{
			return( mNodes.GetEnumerator() );
		}

		#endregion
    }
}
