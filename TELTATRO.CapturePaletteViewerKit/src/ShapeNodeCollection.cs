/*
 * Ordered list of the shape nodes shown by one palette view, kept alongside the XML Shapes element
 * of the view's palette file. Adding, inserting or assigning a node attaches it to the view,
 * initialises it and asks the view to refresh. The insert and remove paths also edit the XML, so
 * document order and list order stay in step. A node may appear only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELTATRO.XmlKit;

namespace TELTATRO.CapturePaletteViewerKit
{
    public class ShapeNodeCollection : IEnumerable
    {
        List<ShapeNode> mNodes = new List<ShapeNode>();
        PaletteView mView;

        public int Count
        {
            get { return mNodes.Count; }
        }

        public ShapeNodeCollection(PaletteView view)
        {
            mView = view;
        }

        public ShapeNode this[int index]
        {
            get { return mNodes[index]; }
            set
            {
                int existing = IndexOf(value);
                // Assigning a node to the index it already holds is allowed; putting it at a
                // second index throws.
                if (existing >= 0 && existing != index)
                    throw new Exception("Set: Node already in sequence");

                // Only the list slot changes here; the XML tree is left as it is.
                mNodes[index] = value;
                value.PaletteView = mView;
                value.Init();
                mView.PerformUpdate();
            }
        }

        public void Add(ShapeNode node)
        {
            if (IndexOf(node) >= 0)
                throw new Exception("Add: Node already in sequence");

            mNodes.Add(node);
            node.PaletteView = mView;
            node.Init();
            mView.PerformUpdate();
        }

        public void Clear()
        {
            // Empties the list only; the shape elements stay in the palette file's XML.
            mNodes.Clear();
            mView.PerformUpdate();
        }

        public int IndexOf(ShapeNode node)
        {
            return mNodes.IndexOf(node);
        }

        public void Insert(ShapeNode target, InsertWhere where, ShapeNode node)
        {
            // A missing target, or one whose XML has no parent, falls back to appending at the
            // end, both in the list and under the file's Shapes element.
            if (target == null || target.XmlSource.ParentNode == null)
            {
                Add(node);
                mView.PaletteFile.Shapes.AppendChild(node.XmlSource);
                return;
            }
            if (IndexOf(node) >= 0)
                throw new Exception("Insert: Node already in sequence");

            // The target's child index is used for both the XML parent and the list, so the two
            // must share one order; for index 2, Before inserts at 2 and After at 3.
            int i = target.ChildIndex;
            if (where == InsertWhere.Before)
            {
                target.XmlSource.ParentNode.InsertChildAt(i, node.XmlSource);
                mNodes.Insert(i, node);
                node.PaletteView = mView;
                node.Init();
                mView.PerformUpdate();
            }
            else if (where == InsertWhere.After)
            {
                target.XmlSource.ParentNode.InsertChildAt(i+1, node.XmlSource);
                mNodes.Insert(i+1, node);
                node.PaletteView = mView;
                node.Init();
                mView.PerformUpdate();
            }
            else
                throw new ArgumentException("Unsupported insert: " + where);
        }

        public void Insert(int index, ShapeNode node)
        {
            if (IndexOf(node) >= 0)
                throw new Exception("Insert: Node already in sequence");

            mView.PaletteFile.Shapes.InsertChildAt(index, node.XmlSource);
            mNodes.Insert(index, node);
            node.PaletteView = mView;
            node.Init();
            mView.PerformUpdate();
        }

        public void Remove(ShapeNode node)
        {
            // The node's XML must still have a parent; it is unlinked from the document before it
            // leaves the list.
            node.XmlSource.ParentNode.RemoveChild(node.XmlSource);
            mNodes.Remove(node);
            mView.PerformUpdate();
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return mNodes.GetEnumerator();
        }

        #endregion
    }
}
