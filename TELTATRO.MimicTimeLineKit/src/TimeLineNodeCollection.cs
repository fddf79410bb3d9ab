/*
 * Holds the ordered timeline nodes of one TimeLineView and keeps each node attached to it. Add,
 * both Insert overloads and the indexer setter first reject a node the list already holds
 * elsewhere, then store it, set its TimeLineView to the owning view, call its Init and ask the
 * view to PerformUpdate. Remove and Clear also call PerformUpdate. Enumeration walks the list in
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicTimeLineKit
{
	public class TimeLineNodeCollection : IEnumerable<TimeLineNode>
	{
		TimeLineView mView;
		List<TimeLineNode> mNodes = new List<TimeLineNode>();

		public int Count
		{
			get { return mNodes.Count; }
		}

		public TimeLineNodeCollection(TimeLineView view)
		{
			mView = view;
		}
		
		public TimeLineNode this[int index]
		{
			get { return mNodes[index]; }
			// Storing a node again at its own index is allowed and runs Init again.
			set
			{
				int existing = IndexOf(value);
				if (existing >= 0 && existing != index)
				{
					throw new System.Exception("Set: Node already in sequence");
				}
				mNodes[index] = value;

				value.TimeLineView = mView;
				value.Init();

				mView.PerformUpdate();
			}
		}

		public void Add(TimeLineNode node)
		{
			if (IndexOf(node) >= 0)
			{
                throw new System.Exception("Add: Node already in sequence");
            }
			mNodes.Add(node);

	        node.TimeLineView = mView;
			node.Init();

			mView.PerformUpdate();
		}

		public void Clear()
		{
			mNodes.Clear();
			
			mView.PerformUpdate();
		}

		/// <summary>
		/// Matches by reference on Source and returns the first match, or null when none matches.
		/// </summary>
		public TimeLineNode FindSource(XmlNode xmlNode)
		{
			foreach (TimeLineNode n in this)
			{
				if (n.Source == xmlNode)
					return n;
			}
			return null;
		}

		public int IndexOf(TimeLineNode node)
		{
			return mNodes.IndexOf(node);
		}

		/// <summary>
		/// A null target appends. Otherwise the target's ChildIndex picks the slot, e.g. a target
		/// at 2 puts the node at 2 for Before, pushing the target to 3, or at 3 for After; any
		/// other InsertWhere throws ArgumentException.
		/// </summary>
		public void Insert(TimeLineNode target, InsertWhere where, TimeLineNode node)
		{
			if (target == null)
			{
				Add(node);
				return;
			}
			if (IndexOf(node) >= 0)
			{
                throw new System.Exception("Insert: Node already in sequence");
            }

            int targetIndex = target.ChildIndex;
			if (where == InsertWhere.Before)
			{
				mNodes.Insert(targetIndex, node);

	            node.TimeLineView = mView;
				node.Init();

				mView.PerformUpdate();
			}
			else if (where == InsertWhere.After)
			{
				mNodes.Insert(targetIndex + 1, node);

	            node.TimeLineView = mView;
				node.Init();
				
				mView.PerformUpdate();
			}
			else
			{
                throw new System.ArgumentException("Unsupported insert: " + where.ToString());
            }
		}
		
		public void Insert(int index, TimeLineNode node)
		{
			if (IndexOf(node) >= 0)
			{
                throw new System.Exception("Insert: Node already in sequence");
            }
			mNodes.Insert(index, node);

	        node.TimeLineView = mView;
			node.Init();

			mView.PerformUpdate();
		}
		
		/// <summary>
		/// A node not in the list is ignored by List.Remove, but the view is still updated.
		/// </summary>
		public void Remove(TimeLineNode node)
		{
			mNodes.Remove(node);

			mView.PerformUpdate();
		}

		#region IEnumerable<TimeLineNode> Members

		public IEnumerator<TimeLineNode> GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

        #endregion
	}
}
