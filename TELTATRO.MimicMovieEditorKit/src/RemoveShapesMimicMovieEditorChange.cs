/*
 * Removes a shape's XML node from its parent. When the editor is still on the frame where the
 * change was first done, it also removes the matching Shape from the pane's list, selects a
 * neighbour and notifies the pane. Frame, parent, list index and XML child index are each recorded
 * only while still unset, so a redo reuses the positions from the first Do. Undo reinserts the XML
 * node at the saved source index, and restores the Shape in the pane only if the current frame is
 * the recorded one.
 */
using System.Windows.Forms;
using System.Xml;

using TELTATRO;

using TELTATRO.XmlKit;
using TELTATRO.SoundKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using Selection = TELTATRO.MoviePlayerKit.Selection;

namespace TELTATRO.MimicMovieEditorKit
{
  /// <summary>
  /// Undoable change that removes a shape from the current frame
  /// </summary>
  public class RemoveShapesMimicMovieEditorChange : MimicMovieEditorChange
  {
    /// <summary>
    /// Only the shape is stored here; the positions are captured on the first Do.
    /// </summary>
    public RemoveShapesMimicMovieEditorChange(Shape src)
    {
      this.mNode = src;
    }

    public override void Do()
    {
      MimicMovieEditorPaneView pane = this.Operation.Originator as MimicMovieEditorPaneView;
      MimicFrameFile frame = pane.Movie.CurrentFrameElement;

      XmlNode node = mNode.XmlSource;
      
      // Save stuff
      if (mFrame == null)
      {
        mFrame = frame;
      }

      if (mParent == null)
      {
        mParent = node.ParentNode;
      }

      // int.MinValue marks "not yet captured", so after an undo and redo the original positions
      // are kept.
      if (mInsertIndex == int.MinValue)
      {
        mInsertIndex = mNode.ChildIndex;
      }

      if (mInsertSourceIndex == int.MinValue)
      {
        mInsertSourceIndex = XmlNodeWrapper.GetChildIndex(node);
      }

      // Remove shape and make sure everything is upto date
      mParent.RemoveChild(node);

      // On a different frame, only the XML is changed and the selection is cleared.
      if (frame == mFrame)
      {
        // Make sure mNode is upto date
        Shape replaceNode = pane.Shapes.GetNode(node);
        if (mNode != replaceNode)
        {
          mNode.Dispose();
          mNode = replaceNode;
          mInsertIndex = mNode.ChildIndex;
        } 

        // The neighbour is taken before Remove. The next shape is preferred, then the previous
        // one; if there is neither, the selection is left empty.
        Shape nextNode = mNode.NextNode ?? mNode.PrevNode;

        mNode.Remove();

        // New selection
        if (nextNode != null)
        {
          this.Operation.SelectionAfterDo = new Selection(nextNode);
        } 
        else
        {
          this.Operation.SelectionAfterDo = new Selection();
        }

        // Notify
        pane.OnShapeCollectionChanged(this);
      }
      else
      {
        this.Operation.SelectionAfterDo = new Selection();
      }
    }
    
    public override void Undo()
    {
      MimicMovieEditorPaneView pane = this.Operation.Originator as MimicMovieEditorPaneView;
      MimicFrameFile frame = pane.Movie.CurrentFrameElement;
      
      // Add shape and make sure everything is upto date
      XmlNodeWrapper.InsertChildAt(mParent, mInsertSourceIndex, mNode.XmlSource);

      if (frame == mFrame)
      {
        mNode.Reinit();
        pane.Shapes.Insert(mInsertIndex, mNode);

        // Notify
        pane.OnShapeCollectionChanged(this);

        this.Operation.SelectionAfterUndo = new Selection(mNode);
      }
      else
      {
        this.Operation.SelectionAfterUndo = new Selection();
      }
    }

    /// <summary>
    /// This can be swapped for the pane's current Shape during Do, so Undo reinserts that instance.
    /// </summary>
    private Shape mNode;
    private MimicFrameFile mFrame;
    private XmlNode mParent;
    private int mInsertIndex = int.MinValue;
    private int mInsertSourceIndex = int.MinValue;
  }
}
