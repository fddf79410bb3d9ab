/*
 * Keeps an ordered list of movie nodes and lets them be handled as one property holder and one set
 * of permissions. Property writes go to every node, while reads give the shared value or a
 * multiple-value marker. The permission flags are worked out once by Compute when a selection is
 * built, and Add and Remove recompute them. The default constructor skips Compute, so all flags
 * read false until the first Add.
 */
using TELTATRO.CoreKit;
using System.Collections;
using System.Collections.Generic;

namespace TELTATRO.MimicProjectExplorerKit
{
    public class Selection : IPropertyHolder, IEnumerable
    {
        private List<MovieNode> mNodes = new List<MovieNode>();

        /// <summary>
        /// Lets Compute run only once; Recompute clears it to force a fresh pass.
        /// </summary>
        private bool mComputed;

        /// <summary>
        /// Cached by Compute; each stays false until Compute has run.
        /// </summary>
        private bool mCanCopy;
        private bool mCanCut;
        private bool mCanDelete;
        private bool mCanEditLabel;
        private bool mCanPasteAfter;
        private bool mCanPasteBefore;
        private bool mCanRunProperties;

        /// <summary>
        /// Writes the same value to each node in list order; an empty selection does nothing.
        /// </summary>
        public void SetProperty( PropertyPath path, object value )
        {
            foreach ( MovieNode p in mNodes )
            {
                p.SetProperty( path, value );
            }
        }

        /// <summary>
        /// Each node is asked with a null default, so a node lacking the property counts as null.
        /// Example: values 3 and 3 return 3; 3 and 4 return the marker when the second node is
        /// read; 3 and null also return the marker.
        /// </summary>
        public object TryGetProperty( PropertyPath path, object defaultValue )
        {
            object retval = null;
            int count = 0;

            foreach ( MovieNode p in mNodes )
            {
                object v = p.TryGetProperty( path, null );
                // Values are compared with Equals, so equal but separately boxed values count as the
                // same; differing values yield the shared multiple-value marker.
                if ( count > 0 && !object.Equals( retval, v ) )
                {
                    return MultiplePropertyValue.Shared;
                }
                retval = v;
                count++;
            }

            // Reached when the selection is empty or every node gave null.
            if ( retval == null )
            {
                return defaultValue;
            }
            else
            {
                return retval;
            }
        }

        public int Count
        {
            get { return mNodes.Count; }
        }

        /// <summary>
        /// The first node in list order, so Reverse or SortOnChildIndex can change it.
        /// </summary>
        public MovieNode PrimaryNode
        {
            get
            {
                if ( mNodes.Count == 0 )
                {
                    return null;
                }
                else
                {
                    return mNodes[ 0 ];
                }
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

        public bool CanRunProperties
        {
            get { return mCanRunProperties; }
        }

        public Selection()
        {
        }

        /// <summary>
        /// Rebuilds the nodes from stored indexes into the view's node list, keeping the order of
        /// other.Items.
        /// </summary>
        public Selection( MovieListView view, PersistentSelection other )
        {
            foreach ( int index in other.Items )
            {
                MovieNode node = view.Nodes[ index ];
                mNodes.Add( node );
            }

            Compute();
        }

        /// <summary>
        /// Builds a new list over the same nodes, so a later Add or Remove on the copy leaves the
        /// original alone.
        /// </summary>
        public Selection( Selection other )
        {
            foreach ( MovieNode n in other )
            {
                mNodes.Add( n );
            }

            Compute();
        }

        public Selection( MovieNode p )
        {
            mNodes.Add( p );

            Compute();
        }

        public Selection Duplicate()
        {
            return new Selection( this );
        }

        public MovieNode this[ int index ]
        {
            get
            {
                return mNodes[ index ];
            }
            set
            {
                mNodes[ index ] = value;
            }
        }

        public void Add( MovieNode node )
        {
            mNodes.Add( node );

            Recompute();
        }

        /// <summary>
        /// Each flag is an AND over all nodes. Copy, cut, delete and properties need at least one
        /// node; paste before, paste after and label editing need exactly one. Example: two nodes
        /// that both allow copy and label editing give CanCopy true but CanEditLabel false.
        /// </summary>
        protected void Compute()
        {
            if ( mComputed )
            {
                return;
            }

            mComputed = true;

            mCanRunProperties = mNodes.Count > 0;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanRunProperties )
                {
                    mCanRunProperties = false;
                    break;
                }
            }

            mCanCopy = mNodes.Count > 0;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanCopy )
                {
                    mCanCopy = false;
                    break;
                }
            }

            mCanDelete = mNodes.Count > 0;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanDelete )
                {
                    mCanDelete = false;
                    break;
                }
            }

            mCanCut = mNodes.Count > 0;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanCut )
                {
                    mCanCut = false;
                    break;
                }
            }

            mCanPasteBefore = mNodes.Count == 1;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanPasteBefore )
                {
                    mCanPasteBefore = false;
                    break;
                }
            }

            mCanPasteAfter = mNodes.Count == 1;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanPasteAfter )
                {
                    mCanPasteAfter = false;
                    break;
                }
            }

            mCanEditLabel = mNodes.Count == 1;
            foreach ( MovieNode p in mNodes )
            {
                if ( !p.CanEditLabel )
                {
                    mCanEditLabel = false;
                    break;
                }
            }
        }

        public bool Contains( MovieNode node )
        {
            return mNodes.Contains( node );
        }

        /// <summary>
        /// Order-sensitive: the same nodes in a different order compare as not equal, and a null
        /// argument gives false.
        /// </summary>
        public bool EqualTo( Selection sel )
        {
            if ( sel == null )
            {
                return false;
            }

            int count = sel.Count;

            if ( count != this.Count )
            {
                return false;
            }

            for ( int i = 0; i < count; ++i )
            {
                if ( this[ i ] != sel[ i ] )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only forwards to the nodes; the cached flags are left as they are.
        /// </summary>
        public void Invalidate()
        {
            foreach ( MovieNode node in mNodes )
            {
                node.Invalidate();
            }
        }

        /// <summary>
        /// mComputed must be cleared first, or Compute would return at once and keep the old flags.
        /// </summary>
        protected void Recompute()
        {
            mComputed = false;

            Compute();
        }

        /// <summary>
        /// List.Remove drops only the first match; the flags are recomputed even when the node was
        /// absent.
        /// </summary>
        public void Remove( MovieNode node )
        {
            mNodes.Remove( node );

            Recompute();
        }

        /// <summary>
        /// Flags do not depend on order, so no recompute is needed, but PrimaryNode changes.
        /// </summary>
        public void Reverse()
        {
            mNodes.Reverse();
        }

        /// <summary>
        /// Uses the default comparer for MovieNode, so the order comes from MovieNode's own
        /// comparison.
        /// </summary>
        public void SortOnChildIndex()
        {
            mNodes.Sort();
        }

        /// <summary>
        /// Walks the live list, so calling Add or Remove during the loop makes the list enumerator
        /// throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mNodes.GetEnumerator();
        }
    }
}
