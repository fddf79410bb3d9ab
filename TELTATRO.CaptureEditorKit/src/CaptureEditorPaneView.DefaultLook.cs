/*
 * Implements the shape-appearance commands of the capture editor pane and the change classes that
 * apply edits to a capture editor document. Each command handler is called twice by the command
 * system: with cc.InUpdate set it only decides whether the command is enabled, and otherwise it
 * asks the user, then either aborts the context or builds an Operation. Appearance is copied
 * attribute by attribute. For every property name from Shape.GetProperties, the "Pressed" and
 * "Hover" prefixed attributes are handled as well, except in DistributeProperties. Default looks
 * are stored in a Registry obtained per shape source and disposed after use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Xml.XPath;

using System.Windows.Forms;
using System.Text;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;
using Media=System.Windows.Media;

namespace TELTATRO.CaptureEditorKit
{
  /// <summary>
  /// <see cref="TELTATRO.AppKit.PaneView"/> class for all shape editing controls.
  /// </summary>
  public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable,
    ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable,
    IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView
  {
    #region OnEditShapePickStyle
    /// <summary>
    /// Replaces the selected shape's look with a style picked in SelectShapeDialog, which is preset
    /// with the shape's current "Type" attribute, or "Rectangle" when it has none.
    /// </summary>
    protected bool OnEditShapePickStyleCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.Enabled = mMode != MouseMode.Type && Selection.CanCopy && Selection.CanSetAppearance
            && Selection.Count == 1 && SelectedShape != null;
      }
      else
      {

        using (SelectShapeDialog d = new SelectShapeDialog())
        {
          // SelectedShape is non-null here because the update pass only enables the command with
          // exactly one selected shape.
          d.ShapeType = SelectedShape.GetSourceAttributeString("Type", "Rectangle");
          DialogResult result = d.Run(this);
          if (result == DialogResult.Cancel)
          {
            cc.Aborted = true;
          }
          else
          {
            Shape shape = SelectedShape;
            Shape sel = d.SelectedShape;
            // A dialog that returns without Cancel but has no shape picked is reported through
            // UserAssistent, and nothing is changed.
            if (sel == null)
            {
              UserAssistent ua = new UserAssistent();
              ua.ReportException("Shape style was not selected.");
            }
            else
            {
              Operation op = StartOperation(cc.Command.OperationName);
              // The property list comes from the shape being edited, not from the picked style, so
              // attributes that exist only on the picked style are not copied.
              IEnumerable<string> props = Shape.GetProperties(shape.XmlSource);
              foreach (string prop in props)
              {
                string s = shape.GetSourceAttributeString(prop, null);
                string t = sel.GetSourceAttributeString(prop, null);
                // Only differing attributes produce a change. t may be null when the picked style
                // lacks the attribute, and that null is written into the bag as the new value.
                if (t != s)
                {
                  PropertyBag newBag = new PropertyBag();
                  newBag[new PropertyPath("attribute", prop)] = t;
                  PropertyChange atc = new PropertyChange(shape, newBag);
                  op.AddChange(atc);
                }

                // For a property named X, the same comparison is repeated for "PressedX" and then
                // "HoverX", each yielding its own PropertyChange.
                string p = "Pressed" + prop;
                string pressedShapeS = shape.GetSourceAttributeString(p, null);
                string pressedShape = sel.GetSourceAttributeString(p, null);
                if (pressedShape != pressedShapeS)
                {
                  PropertyBag pBag = new PropertyBag();
                  pBag[new PropertyPath("attribute", p)] = pressedShape;
                  PropertyChange pc = new PropertyChange(shape, pBag);
                  op.AddChange(pc);
                }

                string h = "Hover" + prop;
                string hoverShapeS = shape.GetSourceAttributeString(h, null);
                string hoverShape = sel.GetSourceAttributeString(h, null);
                if (hoverShape != hoverShapeS)
                {
                  PropertyBag hBag = new PropertyBag();
                  hBag[new PropertyPath("attribute", h)] = hoverShape;
                  PropertyChange hc = new PropertyChange(shape, hBag);
                  op.AddChange(hc);
                }
              }
              // Every change collected in the loop goes into the single Operation started above
              // and is applied by this one Run call.
              op.Run();
            }
          }
        }
      }
      return true;
    }
    #endregion OnEditShapePickStyle

    #region OnEditShapeMakeAllLookTheSame
    /// <summary>
    /// Copies the selected shape's properties to every other shape with the same "Type" attribute,
    /// after a yes/no confirmation that uses the shape's PrettyName.
    /// </summary>
    protected bool OnEditShapeMakeAllLookTheSameCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.Enabled = mMode != MouseMode.Type
          &&
            Selection.CanSetAppearance && SelectedShape != null && Selection.Count == 1;
      }
      else
      {
        string stype = SelectedShape.PrettyName;
        UA.Format("Do you want to make all {0} objects look the same as the selected {0} object?", stype);

        bool result = UA.ConfirmYesNo();
        if (!result)
        {
          cc.Aborted = true;
        }
        else
        {
          Operation op = StartOperation(cc.Command.OperationName);
          IEnumerable<string> props = Shape.GetProperties(SelectedShape.XmlSource);
          DistributeProperties(SelectedShape, op, props);

          op.Run();
        }
      }
      return true;
    }

    /// <summary>
    /// Adds a PropertyChange to op for each shape in Shapes whose "Type" equals shape's "Type" (two
    /// nulls also match), skipping shape itself. Only the names in props are compared, without the
    /// Pressed/Hover variants, and only differing values are added. Nothing is applied until the
    /// caller runs op.
    /// </summary>
    public virtual void DistributeProperties(Shape shape, Operation op, IEnumerable<string> props)
    {
      string stype = shape.GetSourceAttributeString("Type", null);
      foreach (Shape s in Shapes)
      {
        string tt = s.GetSourceAttributeString("Type", null);
        if (stype == tt)
        {
          if (s != shape)
          {
            foreach (string prop in props)
            {
              string p = shape.GetSourceAttributeString(prop, null);
              string pS = s.GetSourceAttributeString(prop, null);
              if (p != pS)
              {
                PropertyBag newBag = new PropertyBag();
                newBag[new PropertyPath("attribute", prop)] = p;
                PropertyChange prc = new PropertyChange(s, newBag);
                op.AddChange(prc);
              }
            }
          }
        }
      }
    }
    #endregion OnEditShapeMakeAllLookTheSame

    #region OnEditShapeSetDefaultLook
    /// <summary>
    /// Stores the selected shape's attributes as the defaults for its source. Unlike the other
    /// commands, this one creates no Operation and adds no PropertyChange.
    /// </summary>
    protected bool OnEditShapeSetDefaultLookCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.Enabled = mMode != MouseMode.Type && SelectedShape != null && Selection.Count ==1
          && Selection.CanSetAppearance;
      }
      else
      {
        string stype = SelectedShape.PrettyName;
        UA.Format("Do you want new {0} shapes to look like the selected {0} shape?", stype);

        bool result = UA.ConfirmYesNo();
        if (!result)
        {
          cc.Aborted = true;
        }
        else
        {
          // The registry is disposed in the finally block, including after the early return inside
          // try or an exception from Set.
          Registry registry = Shape.GetDefaultsRegistry(SelectedShape.XmlSource);
          try
          {
            IEnumerable<string> props = Shape.GetProperties(SelectedShape.XmlSource);
            foreach (string prop in props)
            {
              // Each property and its "Pressed" and "Hover" variants are written even when null,
              // so missing attributes are stored as null as well.
              string o = SelectedShape.GetSourceAttributeString(prop, null);
              registry.Set(prop, o);
              string p = "Pressed" + prop;
              o = SelectedShape.GetSourceAttributeString(p, null);
              registry.Set(p, o);
              string h = "Hover" + prop;
              o = SelectedShape.GetSourceAttributeString(h, null);
              registry.Set(h, o);
            }
            return true;
          }
          finally
          {
            if (registry!=null)
              registry.Dispose();
          }
        }
      }
      return true;
    }
    #endregion OnEditShapeSetDefaultLook

    #region OnEditShapeUseDefaultLook
    private static int WM_CHAR = 258;
    private static int WM_CONTEXTMENU = 123;
    /// <summary>
    /// Resets the shapes in the selection to the stored defaults. This command is enabled for any
    /// selection size as long as SelectedShape is non-null.
    /// </summary>
    protected bool OnEditShapeUseDefaultLookCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.Enabled = mMode != MouseMode.Type && SelectedShape != null
          &&
            Selection.CanSetAppearance;
      }
      else
      {
        UA.Format("Do you want the selected object(s) to use the default look?");

        bool result = UA.ConfirmYesNo();
        if (!result)
        {
          cc.Aborted = true;
        }
        else
        {
          Operation op = StartOperation(cc.Command.OperationName);
          foreach (Shape shape in Selection)
          {
            // The registry and property list are taken from SelectedShape's XML source on every
            // pass through the loop, and a fresh registry is disposed at the end of each pass.
            Registry registry = Shape.GetDefaultsRegistry(SelectedShape.XmlSource);
            try
            {
                IEnumerable<string> props = Shape.GetProperties(SelectedShape.XmlSource);
              // A single bag per shape holds every property together with its Pressed and Hover
              // variants, so each selected shape gets exactly one PropertyChange. Values missing
              // from the registry are put in the bag as null.
              PropertyBag newBag = new PropertyBag();
              foreach (string prop in props)
              {
                PropertyPath path = new PropertyPath("attribute", prop);
                string s = registry.GetString(prop, null);
                newBag[path] = s;
                string p = "Pressed" + prop;
                path = new PropertyPath("attribute", p);
                s = registry.GetString(p, null);
                newBag[path] = s;
                string h = "Hover" + prop;
                path = new PropertyPath("attribute", h);
                s = registry.GetString(h, null);
                newBag[path] = s;
              }
              PropertyChange prc = new PropertyChange(shape, newBag);
              op.AddChange(prc);
            }
            finally
            {
              if (registry!=null)
                registry.Dispose();
            }
          }
          op.Run();
        }
      }
      return true;
    }
    #endregion OnEditShapeUseDefaultLook
  }

  /// <summary>
  /// Base for changes running in a capture editor document, resolving the pane view, its shapes and
  /// its document from the operation that owns the change.
  /// </summary>
  public class CaptureEditorChange : Change
  {
    #region additions to AppKit Change
    // These properties are here purely to make running Changes in a CaptureEditor document easy.

    private bool mIsResourceChange = false;
    public bool IsResourceChange
    {
      get { return mIsResourceChange; }
      set { mIsResourceChange = value; }
    }

    /// <summary>
    /// Returns the pane's CurrentResourceCollection when IsResourceChange is set, and its Shapes
    /// otherwise.
    /// </summary>
    public ShapeCollection CurrentShapes
    {
      get
      {
        if (mIsResourceChange)
          return CaptureEditorPaneView.CurrentResourceCollection;
        else
          return CaptureEditorPaneView.Shapes;
      }
    }
    public CaptureEditorPaneView CaptureEditorPaneView
    {
      get
      {
        // The "as" cast gives null when the originator is not a CaptureEditorPaneView, and
        // CaptureEditor and CurrentShapes then throw NullReferenceException.
        return Operation.Originator as CaptureEditorPaneView;
      }
    }

    public CaptureEditor CaptureEditor
    {
      get { return CaptureEditorPaneView.CaptureEditor; }
    }
    #endregion additions to AppKit Change
  }

  /// <summary>
  /// A change for a <see cref="CaptureEditorPaneView"/> that changes the state of the capture by 
  /// replaces its CaptureEditor's ScreenRectangle and background image.
  /// </summary>
  public class RecaptureCaptureEditorChange : CaptureEditorChange
  {
    private Image mOld;
    private Rectangle mOldRectangle;

    private Image mNew;
    private Rectangle mNewRectangle;

    /// <summary>
    /// Holds the pane's OwnsImage value captured by Do so that Undo can restore it. It is set only
    /// in Do, so Undo relies on Do having run first.
    /// </summary>
    private bool mOwned;

    /// <summary>
    /// Create a new instance.
    /// </summary>
    /// <param name="old">the old Image of <see cref="CaptureEditorPaneView"/></param>
    /// <param name="oldRect">the old ScreenRectangle of the <see cref="CaptureEditor"/> of the <see cref="TELTATRO.CaptureEditorKit.CaptureEditorPaneView"/>.</param>
    /// <param name="newBm">The new Image of the <see cref="TELTATRO.CaptureEditorKit.CaptureEditorPaneView"/></param>
    /// <param name="newRect">The new ScreenRectangle of the <see cref="CaptureEditor"/></param>
    public RecaptureCaptureEditorChange(Image old, Rectangle oldRect, Image newBm, Rectangle newRect)
    {
      mOld = old;
      mOldRectangle = oldRect;
      mNew = newBm;
      mNewRectangle = newRect;
    }
    /// <summary>
    /// Writes the new rectangle into the overlay's "ScreenRectangle" attribute, clears OwnsImage
    /// before swapping in the new image, and sizes the image from the rectangle. For example, a new
    /// rectangle of 800×600 gives an ImageSize of 800×600.
    /// </summary>
    public override void Do()
    {
      CaptureEditorPaneView view = CaptureEditorPaneView;
      CaptureEditor doc = CaptureEditor;
      mOwned = view.OwnsImage;
      XmlNodeWrapper.SetAttribute(doc.Overlay, "ScreenRectangle", GraphicsHelper.FormatRectangle(mNewRectangle));
      view.OwnsImage = false;
      view.Image = mNew;
      view.ImageSize = mNewRectangle.Size;
      // Do increments and Undo decrements this counter, so each Do/Undo pair leaves it unchanged.
      view.NewOriginalImageCount++;
      view.Invalidate();
    }

    public override void Undo()
    {
      CaptureEditorPaneView view = CaptureEditorPaneView;
      CaptureEditor doc = CaptureEditor;
      XmlNodeWrapper.SetAttribute(doc.Overlay, "ScreenRectangle", GraphicsHelper.FormatRectangle(mOldRectangle));
      // The old image is put back before OwnsImage is restored to the value recorded by Do.
      view.Image = mOld;
      view.ImageSize = mOldRectangle.Size;
      view.OwnsImage = mOwned;
      view.NewOriginalImageCount--;
      view.Invalidate();
    }
  }
}
