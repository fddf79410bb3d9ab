/*
 * Lists the shapes of the current capture editor view in a grid and keeps the grid's selection in
 * step with the editor's selection in both directions. InitiateUpdate compares the remembered view
 * and its ChangeCount. When nothing changed it mirrors only the selection; otherwise
 * InitiateUpdate1 rebuilds every row. The counter mInSet is raised while the pane changes rows or
 * selection itself, so the grid's event handlers ignore those changes and do not echo them back to
 * the editor. Checkbox edits, double-clicks, delete and other commands act on the remembered view,
 * LastView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
  /// <summary>
  /// A summary of all the declared shapes in the front file.
  /// </summary>
  public class ShapeLayersPaneView : TELTATRO.AppKit.PaneView, IUIUpdateConsumer
  {
    /// <summary>
    /// Each row's Tag holds the Shape that the row shows; selection matching compares these tags by
    /// reference.
    /// </summary>
    private ResponderCustomDataGridView mTable;
    private bool mInOperation;
    /// <summary>
    /// Nesting depth of pane-driven changes. Above zero, the handlers return early. It is always
    /// paired as ++ in try and -- in finally, so an exception cannot leave it raised.
    /// </summary>
    private int mInSet;
    /// <summary>
    /// The view's ChangeCount at the last rebuild, or -1 when there was no view.
    /// </summary>
    private int mLastCount;
    /// <summary>
    /// The editor selection last mirrored into the grid. The fast path in InitiateUpdate compares
    /// it with the view's Selection using !=.
    /// </summary>
    private Selection mLastSelection;
    
    //--------------------------------------------------------------------------
    public CaptureEditorPaneView CurrentView
    {
      get
      {
        return (CaptureEditorPaneView) TELTATRO.CaptureEditorApi.CapturePaletteInterchange.CurrentEditorView;
      }
    }
    

    //--------------------------------------------------------------------------
    private CaptureEditorPaneView mLastView;
    public CaptureEditorPaneView LastView
    {
      // Forgets the remembered view once its CaptureEditor is null, so callers get null rather
      // than a view whose editor is gone.
      get
      {
        if (mLastView != null && mLastView.CaptureEditor == null)
        {
          mLastView = null;
        }
        return mLastView;
      }
      set
      {
        mLastView = value;
      }
    }


    //--------------------------------------------------------------------------
    public Shape SelectedShape
    {
      get
      {
        // Returns the first entry of SelectedRows, or null when nothing is selected or that row's
        // Tag is not a Shape.
        if (mTable.SelectedRows.Count == 0)
        {
          return null;
        }

        return mTable.SelectedRows[0].Tag as Shape;
      }
    }


    //--------------------------------------------------------------------------
    public IEnumerable<Shape> SelectedShapes
    {
      get
      {
        // Yields lazily and skips rows whose Tag is not a Shape.
        foreach (DataGridViewRow row in mTable.SelectedRows)
        {
          if (row.Tag is Shape)
          {
            yield return (Shape) row.Tag;
          }
        }
      }
      set
      {
        try
        {
          // Raised so that the SelectionChanged events caused by ClearSelection and row.Selected
          // are not pushed back into the editor.
          mInSet++;

          // Check the content of the tables selected rows
          // to see if anything changed
          bool changed = false;
          // The two loops check containment both ways. Example: selected {A,B} and value {A}; the
          // first loop finds A, the second finds B missing, so the selection changes. Value {A,A}
          // against selected {A} counts as unchanged.
          foreach (Shape shape in value)
          {
            bool match = false;
            foreach (DataGridViewRow row in mTable.SelectedRows)
            {
              if (shape == row.Tag)
              {
                match = true;
                break;
              }
            }

            if (!match)
            {
              changed = true;
              break;
            }
          }
          if (!changed)
          {
            foreach (DataGridViewRow row in mTable.SelectedRows)
            {
              bool match = false;
              foreach (Shape shape in value)
              {
                if (shape == row.Tag)
                {
                  match = true;
                  break;
                }
              }
              
              if (!match)
              {
                changed = true;
                break;
              }
            }
          }
          if (!changed)
          {
            // Returning early when the sets match avoids clearing and reselecting the same rows.
            return;
          }

          // Rows did change content, set the new set
          mTable.ClearSelection();

          if (value != null)
          {
            // Each row is checked against every given shape, so the cost grows with rows times
            // shapes.
            foreach (DataGridViewRow row in mTable.Rows)
            {
              foreach (Shape shape in value)
              {
                if (shape == row.Tag)
                {
                  row.Selected = true;
                  break;
                }
              }
            }
          }
        }
        finally
        {
          mInSet--;
        }
      }
    }


    //--------------------------------------------------------------------------
    public override ContextMenuStrip ContextMenuStrip
    {
      get
      {
        // The editor view's context menu is borrowed only for a single selected row while a view
        // is remembered.
        if (mTable.SelectedRows.Count != 1)
        {
          return null;
        }

        if (LastView == null)
        {
          return null;
        }

        return LastView.ContextMenuStrip;
      }
    }


    //--------------------------------------------------------------------------
    private bool SelectedShapesAreSelectableInMainView
    {
      get
      {
        // An empty selection also yields true, because the loop never runs.
        foreach (Shape shape in SelectedShapes)
        {
          if (!shape.IsSelectable)
          {
            return false;
          }
        }
        return true;
      }
    }
    

    //--------------------------------------------------------------------------
    public ShapeLayersPaneView()
    {
      HelpSystemCSHID = "Object_Layers_Window";
      EnableInfoBar = true;

      SuspendLayout();

      MinimumSize = new Size(150, 150);
      
      mTable = new ResponderCustomDataGridView();
      mTable.Dock = DockStyle.Fill;
      mTable.AutoCommitCheckBoxes = true;
      mTable.HandleClipboardCommands = false;
      mTable.UpdateSelectedCheckBoxesInBulk = true;
      mTable.SelectedCheckBoxValuesChanged += new DataGridViewColumnEventHandler(mTable_SelectedCheckBoxValuesChanged);
      mTable.CellDoubleClick += new DataGridViewCellEventHandler(mTable_CellDoubleClick);
      mTable.SelectionChanged += new EventHandler(mTable_SelectionChanged);
      // Reassigns the grid's menu from this pane's ContextMenuStrip property, so the menu follows
      // the current selection and view.
      mTable.RenewContextMenu += delegate(object o, EventArgs a)
        {
          mTable.ContextMenuStrip = this.ContextMenuStrip;
        };
      
      mTable.AllowUserToAddRows = false;
      mTable.AllowUserToDeleteRows = false;
      mTable.AllowUserToOrderColumns = false;
      mTable.AllowUserToResizeColumns = true;
      mTable.AllowUserToResizeRows = false;
      mTable.MultiSelect = true;
      mTable.RowHeadersVisible = false;
      mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      
      // As narrow as it goes: .NET takes 0 as MinimumWidth, Mono refuses it.
      DataGridViewColumn dummy = mTable.AddStandardTextColumn("Dummy", "");
      dummy.Width = dummy.MinimumWidth;
      mTable.AddStandardCheckboxColumn("Hide", "Hide", false).Width = 40;
      mTable.AddStandardCheckboxColumn("Lock", "Lock", false).Width = 40;
      mTable.AddStandardTextColumn("Type", "Type");
      mTable.AddStandardTextColumn("Text", "Text");
      mTable.AddStandardTextColumn("Conditions", "Conditions");
      mTable.AddStandardTextColumn("Anchors", "Anchors");
      mTable.AddStandardTextColumn("Profile", "Profile");
      // The filler column goes after all content columns.
      mTable.AddFillerColumn();
      Controls.Add(mTable);

      mToolstrip = new CustomToolStrip();
      mToolstrip.SetupStandardToolstrip();
      Controls.Add(mToolstrip);
      BuildToolStripItems(mToolstrip);

      ResumeLayout();
    }

    //--------------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    //--------------------------------------------------------------------------
    private void BringLastViewToFront()
    {
      // Does nothing without a view. It is called before actions so that the editor being changed
      // is in front.
      if (LastView != null)
      {
        LastView.CaptureEditor.BringEditorToFront();
      }
    }
    #region Initialization
    
    
    //--------------------------------------------------------------------------
    #region InitInfoBar
    protected override void InitInfoBar()
    {
      InfoBar.InfoText = "This view displays the shapes in the current editor";
    }
    #endregion /* InitInfoBar */
    
    
    //--------------------------------------------------------------------------
    #region PerformClose
    public override bool PerformClose()
    {
      return base.PerformClose();
    }
    #endregion /* PerformClose */
    
    
    //--------------------------------------------------------------------------
    public override void SelectPrimary()
    {
      // A disabled grid cannot take focus, so the pane itself is focused instead.
      if (mTable.Enabled)
      {
        mTable.Select();
      }
      else
      {
        Focus();
      }
    }

    
    #endregion /* Initialization */
    #region Updates
    
    
    //--------------------------------------------------------------------------
    #region InitiateUpdate
    public void InitiateUpdate()
    {
      // The toolstrip is refreshed on every call, even when nothing else changed.
      mToolstrip.UpdateUI();

      // Fast path: same non-null view with an unchanged ChangeCount, so only the selection is
      // mirrored. The SelectedShapes setter raises mInSet itself.
      if (LastView == CurrentView && 
          LastView != null && 
          LastView.ChangeCount == mLastCount)
      {
        if (mLastSelection != LastView.Selection)
        {
          mLastSelection = LastView.Selection;
          SelectedShapes = LastView.Selection;
        }
        return;
      }

      // Otherwise the grid is rebuilt with mInSet raised, so clearing and adding rows does not
      // push the selection back.
      try
      {
        mInSet++;
        InitiateUpdate1();
      }
      finally
      {
        mInSet--;
      }
    }
    #endregion /* InitiateUpdate */

    
    //--------------------------------------------------------------------------
    #region InitiateUpdate
    public void InitiateUpdate1()
    {
      // Save what's currently selected
      LastView = CurrentView;
      mLastCount = -1;

      if (LastView != null)
      {
        mLastCount = LastView.ChangeCount;
        mLastSelection = LastView.Selection;
      }

      // The old selection is captured before the rows are cleared, so it can be restored by
      // reference afterwards.
      List<Shape> oldSelection = new List<Shape>(mTable.RowCount);
      foreach (DataGridViewRow row in mTable.SelectedRows)
      {
        Shape shape = row.Tag as Shape;
        if (shape != null)
        {
          oldSelection.Add(shape);
        }
      }

      // Repopulat the layers table
      mTable.UpdateSelectedCheckBoxesInBulk = false;
      mTable.Rows.Clear();
      if (LastView != null)
      {
        // Walks the shapes from the last index down. Example: shapes [S0, S1, S2] give rows S2,
        // S1, S0.
        for (int i = LastView.Shapes.Count - 1; i >= 0; i--)
        {
          Shape shape = LastView.Shapes[i];

          mTable.Rows.Add();
          // With more than one shape, the selection the grid may give the first row added to an
          // empty grid is cleared. A lone shape's row is left as the grid set it.
          if (LastView.Shapes.Count > 1 && mTable.RowCount == 1)
          {
            mTable.Rows[0].Selected = false;
          }

          DataGridViewRow row = mTable.Rows[mTable.Rows.Count - 1];

          // Old row selection is restored only when the view reports no SelectedShape.
          if (LastView.SelectedShape == null && oldSelection.Contains(shape))
          {
            row.Selected = true;
          }

          row.Tag = shape;

          row.Cells["Hide"].Value = shape.HiddenInEditor;
          row.Cells["Lock"].Value = shape.LockedInEditor;
          row.Cells["Type"].Value = shape.PrettyName;
          row.Cells["Text"].Value = shape.PlainTextToEdit;
          // Anchors and Conditions come from the shape's source attributes, with null as the
          // fallback.
          row.Cells["Anchors"].Value = shape.GetSourceAttributeString("Anchors", null);
          row.Cells["Conditions"].Value = shape.GetSourceAttributeString("Conditions", null);
          row.Cells["Profile"].Value = shape.Profile.NameWithoutExtension;
        }
      }
      mTable.UpdateSelectedCheckBoxesInBulk = true;
      
      // Set note if empty, or reset it
      if (mTable.Rows.Count == 0)
      {
        SetEmptyNote("(there are no objects in the current file)");
      }
      else
      {
        ResetEmptyNote();
      }
    }
    #endregion InitiateUpdate1
    

    //--------------------------------------------------------------------------
    #region mTable_SelectedCheckBoxValuesChanged
    private void mTable_SelectedCheckBoxValuesChanged(object sender, DataGridViewColumnEventArgs e)
    {
      // Ignored during the pane's own updates and when no view is remembered.
      if (mInSet > 0)
      {
        return;
      }

      if (LastView == null)
      {
        return;
      }

      if (e.Column == mTable.Columns["Hide"])
      {
        // Handle change of hidden in editor
        bool hide = false;
        Selection selection = new Selection();
        foreach (DataGridViewRow row in mTable.SelectedRows)
        {
          Shape shape = row.Tag as Shape;
          if (shape != null)
          {
            selection.Add(shape);
            // The value comes from the last selected row with a Shape in SelectedRows order and is
            // applied to the whole selection. Example: two rows whose last row is checked hide
            // both shapes.
            hide = (bool) row.Cells["Hide"].Value;
          }
        }

        if (selection.Count == 0)
        {
          return;
        }
        string operation = null;
        if (hide)
        {
          operation = "Hide Shape";
        }
        else
        {
          operation = "Reveal Shape";
        }

        BringLastViewToFront();
        // The flag is set on every collected shape as one named operation, then the view refreshes
        // its selection.
        LastView.RunShapeSelectionOperation(selection, "HiddenInEditor", Value.GetStringValue(hide), operation);
        
        LastView.UpdateSelection();
      }
      else if (e.Column == mTable.Columns["Lock"])
      {
        // Handle change of locked in editor
        bool shouldLock = false;
        Selection selection = new Selection();
        foreach (DataGridViewRow row in mTable.SelectedRows)
        {
          Shape shape = row.Tag as Shape;
          if (shape != null)
          {
            selection.Add(shape);
            // Same rule as Hide: the last selected row's Lock value decides for the whole
            // selection.
            shouldLock = (bool) row.Cells["Lock"].Value;
          }
        }
        
        if (selection.Count == 0)
        {
          return;
        }
        string operation = null;
        if (shouldLock)
        {
          operation = "Lock Shape";
        }
        else
        {
          operation = "Unlock Shape";
        }

        BringLastViewToFront();
        LastView.RunShapeSelectionOperation(selection, "LockedInEditor", Value.GetStringValue(shouldLock), operation);
        
        LastView.UpdateSelection();
      }
    }


    //--------------------------------------------------------------------------
    private void mTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // Clicks on headers (negative indices) are ignored, and only a single selected row opens the
      // dialog.
      if (e.RowIndex < 0)
      {
        return;
      }

      if (e.ColumnIndex < 0)
      {
        return;
      }

      if (mInSet > 0)
      {
        return;
      }

      if (LastView == null)
      {
        return;
      }

      if (mTable.SelectedRows.Count == 1)
      {
        Shape shape = SelectedShape;
        if (shape == null)
        {
          return;
        }

        BringLastViewToFront();

        using (PropertiesDialog pd = new PropertiesDialog())
        {
          pd.InitLocalizedStrings();
          pd.Text = "Object Properties";
          pd.HelpSystemCSHID = "Object_Properties_Dialog";

          Selection selection = new Selection(shape);
          // The property bag is set before LoadPropertiesDialog fills the dialog for this
          // selection.
          pd.PropertyBag = new LazyPropertyBag(selection);
          LastView.LoadPropertiesDialog(pd, selection);

          // The language page is added only for shapes that support text.
          if (shape.SupportsText)
          {
            // Add a page for editing language specific attributes
            pd.AddPage(new TELTATRO.CommonDialogsKit.CommonXmlLanguageDialogPage());
          }

          // With a single known shape type, the title becomes "<PrettyName> Properties"; otherwise
          // it stays "Object Properties".
          if (!(selection.ShapeType is MultiplePropertyValue) &&
            selection.ShapeType != null)
          {
            // Change the dialog title
            string title = string.Format("{0} Properties", selection.PrimaryShape.PrettyName);
            pd.Text = title;
          }

          // Run the dialog
          LastView.DialogSelection = selection;
          pd.Run(LastView);
        }
      }
    }


    //--------------------------------------------------------------------------
    private void mTable_SelectionChanged(object sender, EventArgs e)
    {
      if (mInSet > 0)
      {
        return;
      }

      if (LastView == null)
      {
        return;
      }

      mToolstrip.UpdateUI();

      // The grid selection is pushed into the editor only when it is non-empty and every shape is
      // selectable there. mInSet stops any resulting grid update from re-entering this handler.
      if (mTable.SelectedRows.Count > 0 && 
          SelectedShapesAreSelectableInMainView)
      {
        // Full selection, change the current selection in the
        // editor view.
        try
        {
          mInSet++;
          BringLastViewToFront();
          LastView.SetSelection(SelectedShapes);
        }
        finally
        {
          mInSet--;
        }
      }
    }


    #endregion /* mTable_SelectedCheckBoxValuesChanged */
    
    
    #endregion /* Updates */


    //--------------------------------------------------------------------------
    protected override void OnLayout(LayoutEventArgs e)
    {
      // The minimum size follows orientation: a wide pane gets 320×160, a tall or square one
      // 160×320. This replaces the constructor's 150×150 on each layout.
      if (Width > Height)
      {
        this.MinimumSize = new Size(320, 160);
      }
      else
      {
        this.MinimumSize = new Size(160, 320);
      }

      base.OnLayout(e);
    }


    //--------------------------------------------------------------------------
    protected void BuildToolStripItems(ToolStrip strip)
    {
      new EditPropertiesCommand().AddTo(this, strip);
      Command.AddSeparatorTo(strip);
      new TELTATRO.CaptureEditorApi.EditDepthSinkCommand().AddTo(this, strip);
      new TELTATRO.CaptureEditorApi.EditDepthFloatCommand().AddTo(this, strip);
      new TELTATRO.CaptureEditorApi.EditDepthSinkToBottomCommand().AddTo(this, strip);
      new TELTATRO.CaptureEditorApi.EditDepthFloatToTopCommand().AddTo(this, strip);
    }


    //--------------------------------------------------------------------------
    public override bool OnCommand(CommandContext cc)
    {
      // Delete is tried here first. This implementation returns true on every path, so delete
      // reaches LastView only if an override returns false.
      if (cc.Command is EditDeleteCommand)
      {
        bool handled = OnEditDeleteCommand(cc);
        if (handled)
        {
          return true;
        }
      }

      if(LastView != null)
      {
        // Other commands go to LastView marked as non-UI calls; the caller's NonUICall flag is
        // restored afterwards.
        bool oldNonUI = cc.NonUICall;
        cc.NonUICall = true;
        bool handled = LastView.OnCommand(cc);
        cc.NonUICall = oldNonUI;

        if(handled)
        {
          return true;
        }
      }

      return base.OnCommand(cc);
    }


    //--------------------------------------------------------------------------
    protected virtual bool OnEditDeleteCommand(CommandContext cc)
    {
      // In the update pass it only sets Enabled and claims the command. In the run pass it fails
      // without a view or selection, otherwise it deletes all selected shapes through the view.
      if (cc.InUpdate)
      {
        cc.Enabled = LastView != null && mTable.SelectedRows.Count > 0;
        return true;
      }
      else
      {
        if (LastView == null || mTable.SelectedRows.Count <= 0)
        {
          cc.Failed = true;
          return true;
        }

        Selection s = new Selection();
        foreach (Shape shape in SelectedShapes)
        {
          s.Add(shape);
        }

        LastView.Delete(s);
      }
      return true;
    }

    /// <summary>
    /// Created and filled in the constructor, then refreshed by InitiateUpdate and
    /// mTable_SelectionChanged.
    /// </summary>
    private CustomToolStrip mToolstrip;
  }
}
