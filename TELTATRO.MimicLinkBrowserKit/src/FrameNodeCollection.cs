/*
 * Keeps the ordered FrameNodes of one LinkView. Every insertion path (indexer set, Add and both
 * Insert overloads) rejects a node that is already present, attaches the node to the view, calls
 * its Init and then asks the view to update. Remove and Clear only trigger the update; they leave
 * each removed node's LinkView as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicLinkBrowserKit
{
    public class FrameNodeCollection : IEnumerable
    {
		public FrameNodeCollection (LinkView view)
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

		LinkView mView;	
        public FrameNode this [int index]
        {
            get
            {
                return mNodes [index];
            }
            set
            {
                // Storing a node at the index it already occupies is allowed; the same node at any
                // other index throws. The node that gets replaced is not detached.
                int existing = IndexOf (value);
                if (existing >= 0 && existing != index)
                {
                    throw new Exception("Set: Node already in sequence");
                }
                mNodes [index] = value;
                value.LinkView = mView;
                value.Init ();
                mView.PerformUpdate ();
            }
        }
        List <FrameNode> mNodes = new List <FrameNode>();

        public void Add (FrameNode node)
        {
            if (IndexOf (node) >= 0)
            {
                throw new Exception("Add: Node already in sequence");
            }
            mNodes.Add (node);
            node.LinkView = mView;
            node.Init ();
            mView.PerformUpdate ();
        }

        public void Clear ()
        {
            mNodes.Clear ();
            mView.PerformUpdate ();
        }

        public int IndexOf (FrameNode node)
        {
            return mNodes.IndexOf (node);
        }

        public void Insert (int index, FrameNode node)
        {
            if (IndexOf (node) >= 0)
            {
                throw new Exception("Insert: Node already in sequence");
            }
            mNodes.Insert (index, node);
            node.LinkView = mView;
            node.Init ();
            mView.PerformUpdate ();
        }

        /// <summary>
        /// A null target appends. Otherwise the position comes from target.ChildIndex: with the
        /// target at index 2, Before inserts at 2 and After inserts at 3. Any other InsertWhere
        /// value throws.
        /// </summary>
        public void Insert (FrameNode target, InsertWhere where, FrameNode node)
        {
            if (target == null)
            {
                Add (node);
                return;
            }
            if (IndexOf (node) >= 0)
            {
                throw new Exception("Insert: Node already in sequence");
            }
            int i = target.ChildIndex;
            if (where == InsertWhere.Before)
            {
                mNodes.Insert (i, node);
                node.LinkView = mView;
                node.Init ();
                mView.PerformUpdate ();
            }
            else if (where == InsertWhere.After)
            {
                mNodes.Insert (i + 1, node);
                node.LinkView = mView;
                node.Init ();
                mView.PerformUpdate ();
            }
            else
            {
                throw new ArgumentException ("Unsupported insert: " + where);
            }
        }

        /// <summary>
        /// Removing a node that is not present changes nothing but still triggers a view update.
        /// </summary>
        public void Remove (FrameNode node)
        {
            mNodes.Remove (node);
            mView.PerformUpdate ();
        }

        /// <summary>
        /// A non-generic enumerator, so foreach yields object items that are cast to FrameNode at
        /// the loop variable.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
              return mNodes.GetEnumerator();
        }
    }
}
