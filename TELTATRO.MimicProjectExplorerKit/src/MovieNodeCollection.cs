/*
 * Keeps the ordered list of tiles for one MovieListView. Every add, insert and indexer-set path
 * rejects a node already in the list, attaches the node to the view, runs its Init and calls
 * PerformUpdate. Remove and Clear also call PerformUpdate but leave the node's MovieListView set,
 * so a removed node still reports ChildIndex -1 and can be reinserted.
 */
using System;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing;using System.Drawing.Text;using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

using TELTATRO; using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectExplorerKit
{
	public class MovieNodeCollection : System.Collections.IEnumerable
	{
		private MovieListView mView;
		private List<MovieNode> mNodes = new List<MovieNode>();
		public MovieNodeCollection (MovieListView view)
		{
			mView = view;
		}
		public int Count
		{
			get
			{
				return mNodes.Count;
			}
		}
		public MovieNode this[int index]
		{
			get 
			{
				return mNodes[index];
			}
			set
			{
				// Assigning a node to the slot it already holds is allowed. The node it replaces
				// is dropped without being detached.
				int existing = IndexOf(value);
				if ((existing >= 0) && (existing != index))
				{
					throw new Exception ("Set: Node already in sequence");
				}
				mNodes[index] = value;
				value.MovieListView = mView;
				value.Init();
				mView.PerformUpdate();
			}
		}
		public void Add(MovieNode node)
		{
			if (IndexOf(node) >= 0)
			{
				throw new Exception ("Add: Node already in sequence");
			}
			mNodes.Add(node);
			node.MovieListView = mView;
			node.Init();
			mView.PerformUpdate();
		}
		public void Clear ()
		{
			mNodes.Clear ();
			mView.PerformUpdate();
		}
		public int IndexOf(MovieNode node)
		{
			return mNodes.IndexOf(node);
		}
		/// <summary>
		/// A null target appends. Example: for a target at index 2, Before puts the new node at 2
		/// and shifts the target to 3, while After puts it at 3. Any other InsertWhere value
		/// throws.
		/// </summary>
		public void Insert(MovieNode target, InsertWhere where, MovieNode node)
		{
			if (target == null)
			{
				Add (node);
				return;
			}
			if (IndexOf(node) >= 0)
			{
				throw new Exception ("Insert: Node already in sequence");
			}
			int q = target.ChildIndex;
			if (where == InsertWhere.Before)
			{
				mNodes.Insert(q, node);
				node.MovieListView = mView;
				node.Init();
				mView.PerformUpdate();
			}
			else if (where == InsertWhere.After)
			{
				mNodes.Insert(q+1, node);
				node.MovieListView = mView;
				node.Init();
				mView.PerformUpdate();
			}
			else
			{
				throw new System.ArgumentException ("Unsupported insert: " + where.ToString ());
			}
		}
		/// <summary>
		/// The index must be from 0 to Count, or List.Insert throws ArgumentOutOfRangeException.
		/// </summary>
		public void Insert(int index, MovieNode node)
		{
			if (IndexOf(node) >= 0)
			{
				throw new Exception ("Insert: Node already in sequence");
			}
			mNodes.Insert(index, node);
			node.MovieListView = mView;
			node.Init();
			mView.PerformUpdate();
		}
		public void Remove(MovieNode node)
		{
			// Removing a node that is not in the list changes nothing, but the view is still
			// updated.
			mNodes.Remove(node);
			mView.PerformUpdate();
		}
		public IEnumerator GetEnumerator()
		{
			// The list's enumerator throws if the collection changes during enumeration.
			return mNodes.GetEnumerator();
		}
	} // end class MovieNodeCollection
} // end namespace TELTATRO.MimicProjectExplorerKit
