/*
 * An ordered group of timeline nodes that the editor acts on together. Capability flags are
 * cached: Compute derives them once from the nodes, and Add, Insert and Remove call Recompute to
 * refresh them. Each flag is true only when every node allows the action; copy, cut, delete and
 * horizontal move also need at least one node, while paste before, paste after and label editing
 * need exactly one. Property reads merge the nodes' values into one result or a shared
 * multiple-value marker, and writes go to every node.
 */
using System;
using System.Collections.Generic;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.CoreKit;
using System.Collections;

namespace TELTATRO.MimicTimeLineKit
{
    public class Selection : IPropertyHolder, IEnumerable
    {
        List<TimeLineNode> mNodes = new List<TimeLineNode>();
        /// <summary>
        /// Makes Compute run only once; Recompute clears it to force the flags to be derived again.
        /// </summary>
        bool mComputed;
        bool mCanMoveHorizontally;
        bool mCanCopy;
        bool mCanCut;
        bool mCanDelete;
        bool mCanEditLabel;
        bool mCanPasteAfter;
        bool mCanPasteBefore;

        public int Count
        {
            get { return mNodes.Count; }
        }

        /// <summary>
        /// The first node in list order, or null when the selection is empty.
        /// </summary>
        public TimeLineNode PrimaryNode
        {
            get
            {
                if (mNodes.Count == 0)
                    return null;

                return mNodes[0];
            }
        }

        /// <summary>
        /// Besides the cached flag, each read checks LockedInEditor live, so a node locked after
        /// the flags were computed still blocks moving.
        /// </summary>
        public bool CanMoveHorizontally
        {
            get 
            {
                foreach (TimeLineNode n in mNodes)
                {
                    if (n.LockedInEditor)
                        return false;
                }
                return mCanMoveHorizontally; 
            }
        }
        public bool CanCopy
        {
            get { return mCanCopy; }
        }
        public bool CanCut
        {
            get { return mCanCut; }
        }
        public bool CanDelete
        {
            get { return mCanDelete; }
        }
        public bool CanEditLabel
        {
            get { return mCanEditLabel; }
        }
        public bool CanPasteAfter
        {
            get { return mCanPasteAfter; }
        }
        public bool CanPasteBefore
        {
            get { return mCanPasteBefore; }
        }

        /// <summary>
        /// Not cached: worked out on every read, false for an empty selection, otherwise true only
        /// if every node allows it.
        /// </summary>
        public bool CanRunProperties
        {
            get
            {
                if (mNodes.Count <= 0)
                    return false;

                foreach (TimeLineNode n in mNodes)
                {
                    if (!n.CanRunProperties)
                        return false;
                }

                return true;
            }
        }

        public Selection()
        {
        }

        /// <summary>
        /// Rebuilds the nodes from stored indexes into the view's ShapeNodes, in the stored order;
        /// an index outside the collection throws from the list indexer.
        /// </summary>
        public Selection(TimeLineView view, PersistentSelection other)
        {
            foreach (int index in other.Items)
            {
                TimeLineNode node = view.ShapeNodes[index];
                mNodes.Add(node);
            }
            Compute();
        }

        /// <summary>
        /// Copies the node references into a new list, so later Add or Remove on either selection
        /// leaves the other alone while both share the same node objects.
        /// </summary>
        public Selection(Selection other)
        {
            foreach (TimeLineNode n in other)
            {
                mNodes.Add(n);
            }
            Compute();
        }
        public Selection(TimeLineNode p)
        {
            mNodes.Add(p);
            Compute();
        }

        public Selection Duplicate()
        {
            return new Selection(this);
        }

        /// <summary>
        /// Setting a slot replaces the node without recomputing the cached flags.
        /// </summary>
        public TimeLineNode this[int index]
        {
            get { return mNodes[index]; }
            set { mNodes[index] = value; }
        }
        public void Add(TimeLineNode node)
        {
            mNodes.Add(node);
            Recompute();
        }
        /// <summary>
        /// Each flag starts from a count rule and is cleared by the first node that refuses it,
        /// e.g. two nodes that both allow copying give CanCopy true but CanPasteAfter false because
        /// the count is not one; an empty selection leaves every flag false.
        /// </summary>
        protected void Compute()
        {
            if (mComputed)
                return;

            mComputed = true;

            mCanMoveHorizontally = (mNodes.Count > 0);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanMoveHorizontally)
                {
                    mCanMoveHorizontally = false;
                    break;
                }
            }

            mCanCopy = (mNodes.Count > 0);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanCopy)
                {
                    mCanCopy = false;
                    break;
                }
            }

            mCanDelete = (mNodes.Count > 0);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanDelete)
                {
                    mCanDelete = false;
                    break;
                }
            }

            mCanCut = (mNodes.Count > 0);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanCut)
                {
                    mCanCut = false;
                    break;
                }
            }

            mCanPasteBefore = (mNodes.Count == 1);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanPasteBefore)
                {
                    mCanPasteBefore = false;
                    break;
                }
            }

            mCanPasteAfter = (mNodes.Count == 1);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanPasteAfter)
                {
                    mCanPasteAfter = false;
                    break;
                }
            }

            mCanEditLabel = (mNodes.Count == 1);
            foreach (TimeLineNode n in mNodes)
            {
                if (!n.CanEditLabel)
                {
                    mCanEditLabel = false;
                    break;
                }
            }
        }
        public bool Contains(TimeLineNode node)
        {
            return mNodes.Contains(node);
        }
        /// <summary>
        /// Order matters: the same nodes in a different order compare unequal, and a null argument
        /// gives false.
        /// </summary>
        public bool EqualTo(Selection sel)
        {
            if (sel == null)
                return false;
            int cnt = sel.Count;
            if (cnt != Count)
                return false;
            for (int index = 0; index < cnt; index++)
            {
                if (this[index] != sel[index])
                    return false;
            }
            return true;
        }
        public void Insert(int index, TimeLineNode node)
        {
            mNodes.Insert(index, node);
            Recompute();
        }
        public void Invalidate()
        {
            foreach (TimeLineNode n in mNodes)
            {
                n.Invalidate();
            }
        }
        protected void Recompute()
        {
            mComputed = false;
            Compute();
        }
        public void Remove(TimeLineNode node)
        {
            mNodes.Remove(node);
            Recompute();
        }
        public void Reverse()
        {
            mNodes.Reverse();
        }
        public void SortOnChildIndex()
        {
            mNodes.Sort();
        }

        public IEnumerator GetEnumerator()
        {
            return mNodes.GetEnumerator();
        }

        /**
        * Properties
        **/
        public void SetProperty(PropertyPath path, object value)
        {
            // The same value goes to each node in turn; an empty selection changes nothing.
            foreach (TimeLineNode n in mNodes) {
                n.SetProperty(path, value);
            }
        }

        /// <summary>
        /// The path prop/PrimaryShapeOuterXml is answered from the first node's source XML, or an
        /// empty string when the selection is empty. Other paths are read from each node with a
        /// null default: values 5 and 5 give 5, values 5 and 7 give MultiplePropertyValue.Shared,
        /// and an empty selection or a null result gives defaultValue.
        /// </summary>
        public object TryGetProperty(PropertyPath path, object defaultValue)
        {
            if (path.TryGetAt(0) == "prop")
            {
                string prop = path.TryGetAt(1);
                if (prop == "PrimaryShapeOuterXml") {
                    if (PrimaryNode == null)
                        return "";
                    return PrimaryNode.Source.OuterXml;
                }
            }

            object prev = null;
            int index = 0;
            foreach (TimeLineNode n in mNodes)
            {
                object ret = n.TryGetProperty(path, null);
                // Values are compared by value, so differing values give the shared multiple-value
                // marker.
                if (index > 0 && !object.Equals(prev, ret)) {
                    return MultiplePropertyValue.Shared;
                }
                prev = ret;
                index++;
            }
            if (prev == null)
                return defaultValue;

            return prev;
        }

        /// <summary>
        /// Reads attribute/prop across all nodes with a null default, so null means the value is
        /// unset or the selection is empty.
        /// </summary>
        public object LookupAttribute(string prop)
        {
            PropertyPath path = new PropertyPath("attribute", prop);
            return TryGetProperty(path, null);
        }
    }
}
