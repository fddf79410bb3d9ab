/*
 * Holds a selection as node positions rather than node references, so it can be kept and later
 * rebuilt into a Selection over a view's node list. The copy constructor and Duplicate copy the
 * index list, and Sort orders it ascending.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using TELTATRO.MoviePlayerKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.Help;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CapturePaletteViewerKit
{		
	public class PersistentSelection
	{
		#region Fields

		private List<int>			mItems = new List<int>();
		#endregion
		#region Ctors

		public PersistentSelection() 
		{
		}
	    
		public PersistentSelection(PersistentSelection other) 
		{
			mItems.AddRange(other.Items);
		}
		
		public PersistentSelection(ShapeNode p) 
		{
			// This stores the node's position at this moment. If the node list changes afterwards,
			// the index may name a different node.
			mItems.Add(p.ChildIndex);
		}
		#endregion
		#region Methods

		public PersistentSelection Duplicate()
		{
			return new PersistentSelection(this);
		}
    
		public void Sort()
		{
			mItems.Sort();
		}
		#endregion
		#region Properties

		public IList<int> Items
		{
			get {return mItems;}
		}

		#endregion
	}
}
