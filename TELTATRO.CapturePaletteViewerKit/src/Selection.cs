/*
 * Holds an ordered list of palette nodes and derives, from each node's own flags, which commands
 * the whole group allows. A command is enabled only when every node allows it. Copy, cut, delete
 * and properties need at least one node, while paste before, paste after and label editing need
 * exactly one. The flags are computed in the node-taking constructors and again after Add or
 * Remove. The indexer setter, Reverse and SortOnChildIndex reorder or replace nodes without
 * recomputing. Property reads and writes fan out to all nodes, and disagreeing values come back as
 * a shared multiple-value marker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using TELTATRO.AppKit;
using TELTATRO.AppKit.Help;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

using CAPService = TELTATRO.MoviePlayerKit.Services;

namespace TELTATRO.CapturePaletteViewerKit
{		
	public class Selection : IEnumerable, IPropertyHolder
	{
		#region Fields

		/// <summary>
		/// Order matters: PrimaryNode, EqualTo and the indexer all follow list order.
		/// </summary>
		private List<ShapeNode>		mNodes = new List<ShapeNode>();
		/// <summary>
		/// This guards Compute so its pass runs once. Recompute clears it to force a fresh pass.
		/// </summary>
		private bool				mComputed;
		private bool				mCanCopy;
		private bool				mCanCut;
		private bool				mCanDelete;
		private bool				mCanEditLabel;		
		private bool				mCanPasteAfter;
		private bool				mCanPasteBefore;
		private bool				mCanRunProperties;
		
		#endregion
		#region IPropertyHolder

		/// <summary>
		/// Each node receives the value in turn. A base ShapeNode throws for any path, which stops
		/// the loop with earlier nodes already changed.
		/// </summary>
		public void SetProperty(PropertyPath path, object value)
		{
			foreach(ShapeNode node in mNodes)
			{
				node.SetProperty(path, value);
			}
		}
		
		/// <summary>
		/// Returns the common value when all nodes agree. For example, values 5 and 5 give 5, while
		/// 5 then 6 return MultiplePropertyValue.Shared as soon as the second node is read. An
		/// empty selection, or nodes that all report null, yield defaultValue.
		/// </summary>
		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			object val = null;
			int i = 0;
			
			foreach(ShapeNode node in mNodes)
			{
				object test = node.TryGetProperty(path, null);
				// Values are compared by value, so two boxed values or strings that are equal
				// but distinct objects count as the same.
				if(i > 0 && !object.Equals(val, test))
				{
					return MultiplePropertyValue.Shared;
				}
				val = test;
				i++;
			}

			if(val == null)
			{
				return defaultValue;
			}
			else
			{
				return val;
			}
		}
		
		#endregion
    
		#region Properties
		
        public int Count
        {
            get
            {
				return mNodes.Count;
            }
        }
		
		public ShapeNode PrimaryNode
		{
			get
			{
				// This is the first node in list order, which is insertion order unless Reverse or
				// SortOnChildIndex has run.
				if(mNodes.Count == 0)
				{
					return null;
				}
				return mNodes[0];
			}
		}
		
		public bool CanCopy
		{
			get
			{
				return mCanCopy;
			}
		}    
		
		public bool CanCut
		{
			get
			{
				return mCanCut;
			}
		}
		
		public bool CanDelete
		{
			get
			{
				return mCanDelete;
			}
		}
		
		public bool CanEditLabel
		{
			get
			{
				return mCanEditLabel;
			}
		}
		
		public bool CanPasteAfter
		{
			get
			{
				return mCanPasteAfter;
			}
		}
		
		public bool CanPasteBefore
		{
			get
			{
				return mCanPasteBefore;
			}
		}
		
		public bool CanRunProperties
		{
			get
			{
				return mCanRunProperties;
			}
		}
		
		#endregion
		#region Ctors

		public Selection() 
		{
		}
		
	    /// <summary>
	    /// Each stored index is resolved against the view's current node list, so every index must
	    /// still be in range. The nodes keep the order of the stored indexes.
	    /// </summary>
	    public Selection(PaletteView view, PersistentSelection other) 
		{
			foreach(int idx in other.Items)
			{
				ShapeNode node = view.Nodes[idx];
				mNodes.Add(node);
			}
			Compute();
		}
	    
		public Selection(Selection other) 
		{
			foreach(ShapeNode node in other)
			{
				mNodes.Add(node);
			}
			Compute();
		}
		
		public Selection(ShapeNode p) 
		{
			mNodes.Add(p);
			Compute();
		}
		
		public Selection Duplicate()
		{
			return new Selection(this);
		}
		
		#endregion
		#region Indexers
		
		public ShapeNode this[int index]
		{
			get {return mNodes[index];}
			set {mNodes[index] = value;}
		}
		
		#endregion
		#region Methods

		/// <summary>
		/// Duplicates are not checked, so a node added twice is held twice.
		/// </summary>
		public void Add(ShapeNode node)
		{
			mNodes.Add(node);
			Recompute();
		}
		
		protected void Compute()
		{
			if(mComputed)
			{
				return;
			}
			
			mComputed = true;
			
			mCanRunProperties = mNodes.Count > 0;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanRunProperties)
				{
					mCanRunProperties = false;
					break;
				}
			}
			
			mCanCopy = mNodes.Count > 0;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanCopy)
				{
					mCanCopy = false;
					break;
				}
			}

			mCanDelete = mNodes.Count > 0;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanDelete)
				{
					mCanDelete = false;
					break;
				}
			}

			mCanCut = mNodes.Count > 0;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanCut)
				{
					mCanCut = false;
					break;
				}
			}			

			// This starts true only for exactly one node, so an empty or multi-node selection can
			// never paste or rename, whatever the nodes allow.
			mCanPasteBefore = mNodes.Count == 1;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanPasteBefore)
				{
					mCanPasteBefore = false;
					break;
				}			
			}

			mCanPasteAfter = mNodes.Count == 1;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanPasteAfter)
				{
					mCanPasteAfter = false;
					break;
				}
			}

			mCanEditLabel = mNodes.Count == 1;
			foreach(ShapeNode node in mNodes)
			{
				if(!node.CanEditLabel)
				{
					mCanEditLabel = false;
					break;
				}
			}
		}
		
		public bool Contains(ShapeNode node)
		{
			return mNodes.Contains(node);
		}
		
		public bool EqualTo(Selection sel)
		{
			if(sel == null)
			{
				return false;
			}
			
			int count = sel.Count;
			
			if(count != Count)
			{
				return false;
			}

			// Two selections are equal if the same items are in the selection, AND THEY
			// ARE IN THE SAME ORDER.
			
			for(int i = 0; i < count; i++)
			{
				// Nodes are compared by reference, since ShapeNode defines no equality operator.
				if(this[i] != sel[i])
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Each node repaints its whole bounds, which needs every node to have a view.
		/// </summary>
		public void Invalidate()
		{
			foreach(ShapeNode node in mNodes)
			{
				node.Invalidate();
			}
		}
		
		protected void Recompute()
		{
			mComputed = false;
			Compute();
		}
		
		public void Remove(ShapeNode node)
		{
			mNodes.Remove(node);
			Recompute();
		}
		
		public void Reverse()
		{
			mNodes.Reverse();
		}

		/// <summary>
		/// List.Sort uses ShapeNode.CompareTo, which orders nodes by their live position in the
		/// view.
		/// </summary>
		public void SortOnChildIndex()
		{
			mNodes.Sort();
		}
		
		#endregion
		#region IEnumerable - Methods

        public IEnumerator GetEnumerator()
        {
            return mNodes.GetEnumerator();
        }

		#endregion
	}
}
