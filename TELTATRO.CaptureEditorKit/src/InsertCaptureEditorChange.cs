/*
 * Inserts a list of shapes next to or under a target shape, both in the XML document and in the
 * shape collection, as a change that can be undone. Do saves the current selection, inserts each
 * fragment in turn and then notifies the view. Undo detaches each stored shape and its XML node,
 * then notifies the view.
 */
using System.Collections.Generic;
using System.Xml;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorKit
{
    public class InsertCaptureEditorChange : CaptureEditorChange
    {
        private List<Shape> mFragment;
        private Shape mTargetNode;
        private InsertWhere mWhere;

        public InsertCaptureEditorChange(List<Shape> fragment, Shape target, InsertWhere where)
        {
            mFragment = fragment;
            mTargetNode = target;
            mWhere = where;
        }

        public override void Do()
        {
            CaptureEditorPaneView view = CaptureEditorPaneView;

            // Saved before anything is inserted, so undo can restore the selection as it was.
            Operation.SelectionAfterUndo = view.Selection.Duplicate();

            // Insert each of the fragments; after a target, each goes after the one before it,
            // so they keep their order.
            Shape target = mTargetNode;
            for (int i = 0; i < mFragment.Count; i++)
            {
                Shape fragment = mFragment[i];

                if (target == null) {
                    XmlNode targetXmlNode = CurrentShapes.XmlSource;
                    XmlNodeWrapper.Insert(targetXmlNode, InsertWhere.AppendUnder, fragment.XmlSource);
                }
                else
                {
                    XmlNode targetXmlNode = target.XmlSource;
                    XmlNodeWrapper.Insert(targetXmlNode, mWhere, fragment.XmlSource);
                }

                // A disposed fragment is rebuilt from its XML node and stored back in mFragment,
                // so Undo works on the live shape.
                Shape shape = fragment.Disposed ? Shape.CreateShape(fragment.XmlSource) : fragment;
                mFragment[i] = shape;

                CurrentShapes.Insert(target, mWhere, shape);
                // Chaining the target keeps the order: fragments A and B after T give T, A, B.
                if (mWhere == InsertWhere.After)
                    target = shape;

                if (!IsResourceChange)
                {
                    // This is overwritten on each pass, so the last inserted shape ends up
                    // selected.
                    Operation.SelectionAfterDo = new Selection(shape);
                }
            }

            view.OnShapeCollectionChanged(this);
        }

        public override void Undo()
        {
            CaptureEditorPaneView view = CaptureEditorPaneView;

            foreach (Shape shape in mFragment)
            {
                XmlNode node = shape.XmlSource;

                // Remove from collection(s)
                shape.Remove();
                // The node was read before Remove; detaching it from its parent reverses the
                // XmlNodeWrapper.Insert done in Do.
                node.ParentNode.RemoveChild(node);
            }

            view.OnShapeCollectionChanged(this);
        }
    }
}
