/*
 * Shows the layers (ShapeCollection objects) of the current capture editor view in a grid and lets
 * the user select, hide, reorder and edit them. The grid has one row per layer, showing name,
 * type, a hide checkbox, conditions and object count. InitiateUpdate rebuilds the rows only when
 * the current view, its change count or its active shape collection differs from the values cached
 * at the last rebuild. The four depth commands and the hide checkbox both write through
 * RunSetLayerPathOperation, which runs a single-change Operation on the cached view. The mInSet
 * counter is raised around every change the pane makes itself, so the grid handlers ignore the
 * events those changes raise.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using TELTATRO.XmlKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.XmlTextApi;
using TELTATRO.MoviePlayerKit;
using TELTATRO.ImageViewerKit;
using System.Reflection.Emit;
using System.Windows.Forms.Design;
using System.Reflection;

namespace TELTATRO.CaptureEditorKit
{
	public class FileLayersPaneView : PaneView, IUIUpdateConsumer
	{
		ResponderCustomDataGridView mTable;
		bool mInOperation;
		/// <summary>
		/// Nesting depth of self-made changes; the selection and cell handlers return while it is
		/// above zero, and try/finally keeps it balanced.
		/// </summary>
		int mInSet;
		/// <summary>
		/// ChangeCount of the view at the last rebuild, or -1 when there was no view.
		/// </summary>
		int mLastCount;
		ShapeCollection mLastCollection;
		CaptureEditorPaneView mLastView;
		CustomToolStrip mToolstrip;

		/// <summary>
		/// The four depth commands are handled here. Any other command goes to LastView first and
		/// reaches base.OnCommand only if the view does not handle it.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is TELTATRO.CaptureEditorApi.EditDepthFloatCommand)
			{
				return OnEditDepthFloatCommand(cc);
			}
			else if (cc.Command is TELTATRO.CaptureEditorApi.EditDepthFloatToTopCommand)
			{
				return OnEditDepthFloatToTopCommand(cc);
			}
			else if (cc.Command is TELTATRO.CaptureEditorApi.EditDepthSinkCommand)
			{
				return OnEditDepthSinkCommand(cc);
			}
			else if (cc.Command is TELTATRO.CaptureEditorApi.EditDepthSinkToBottomCommand)
			{
				return OnEditDepthSinkToBottomCommand(cc);
			}

			//Route to layer functions...
			if (this.LastView != null)
			{
				// NonUICall is forced to true only for the forwarded call and then restored, so
				// base.OnCommand sees the caller's original flag.
				bool lastCheck = cc.NonUICall;
				cc.NonUICall = true;

				bool handled = LastView.OnCommand(cc);

				cc.NonUICall = lastCheck;

				if (handled)
				{
					return true;
				}
			}

			return base.OnCommand(cc);
		}

		protected bool OnEditDepthFloatCommand(CommandContext cc)
		{
			// In the update pass the command is only enabled or disabled. The execute path
			// dereferences SelectedCollection without a null check, so it depends on this enabled
			// state.
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedCollection != null && this.SelectedCollection.NextLayer != null;
				return true;
			}

			// Float writes LayerIndex plus one as prop/zIndex; for example, layer index 2 becomes
			// "3".
			int cIndex = this.SelectedCollection.LayerIndex;
			cIndex++;

			RunSetLayerPathOperation(this.SelectedCollection, "prop/zIndex", cIndex.ToString(), cc.Command.OperationName);

			return true;
		}

		protected bool OnEditDepthFloatToTopCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedCollection != null && this.SelectedCollection.NextLayer != null;
				return true;
			}

			// To-top uses the layer count as the target index; with 4 layers the value written is
			// "4".
			int cIndex = this.SelectedCollection.LayerCollection.Count;

			RunSetLayerPathOperation(this.SelectedCollection, "prop/zIndex", cIndex.ToString(), cc.Command.OperationName);

			return true;
		}

		protected bool OnEditDepthSinkCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedCollection != null && this.SelectedCollection.PreviousLayer != null;
				return true;
			}

			// sink the collection
			int cIndex = this.SelectedCollection.LayerIndex;
			// Sink writes LayerIndex minus one; for example, index 2 becomes "1".
			cIndex--;

			RunSetLayerPathOperation(this.SelectedCollection, "prop/zIndex", cIndex.ToString(), cc.Command.OperationName);

			return true;
		}

		protected bool OnEditDepthSinkToBottomCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedCollection != null && this.SelectedCollection.PreviousLayer != null;
				return true;
			}

			// sink the collection
			int cIndex = 0;

			// To-bottom always writes "0".
			RunSetLayerPathOperation(this.SelectedCollection, "prop/zIndex", cIndex.ToString(), cc.Command.OperationName);

			return true;
		}




		/// <summary>
		/// Starts an undoable Operation on mLastView, which must be set because it is used
		/// directly. It puts path=value into a PropertyBag, adds one PropertyChange for coll and
		/// runs it. Selection returns to coll after both do and undo.
		/// </summary>
		protected void RunSetLayerPathOperation(ShapeCollection coll, string path, object value, string pretty)
		{
			Operation op = this.mLastView.StartOperation(pretty);
			op.SelectionAfterDo = coll;
			op.SelectionAfterUndo = coll;

			PropertyBag bag = new PropertyBag();
			bag[path] = value;

			PropertyChange pc = new PropertyChange(coll, bag);
			op.AddChange(pc);

			op.Run();


		}

		public CaptureEditorPaneView CurrentView
		{
			// The interchange value is cast to CaptureEditorPaneView through object.
			get { return (CaptureEditorPaneView)(object)TELTATRO.CaptureEditorApi.CapturePaletteInterchange.CurrentEditorView; }
		}

		public CaptureEditorPaneView LastView
		{
			get
			{
				// A cached view whose CaptureEditor has become null is dropped, so callers get
				// null instead of a detached view.
				if (mLastView != null && mLastView.CaptureEditor == null)
					mLastView = null;

				return mLastView;
			}
			set
			{
				mLastView = value;
			}
		}

		public ShapeCollection SelectedCollection
		{
			get
			{
				// Returns the first selected row's Tag, or null when nothing is selected or the
				// Tag is not a ShapeCollection.
				if (mTable.SelectedRows.Count == 0)
					return null;

				return mTable.SelectedRows[0].Tag as ShapeCollection;
			}
		}

		public IEnumerable<ShapeCollection> SelectedCollections
		{
			get
			{
				// Lazily yields only the rows whose Tag is a ShapeCollection.
				foreach (DataGridViewRow row in mTable.SelectedRows)
				{
					if (row.Tag is ShapeCollection)
						yield return (ShapeCollection) row.Tag;
				}
			}

			// The grid is touched only when the two sets differ, tested both ways. With {A}
			// selected, setting {A} does nothing, while setting {} fails the second loop and
			// clears the selection. The whole setter runs under mInSet, so SelectionChanged does
			// not push the result back to the view.
			set
			{
				try
				{
					mInSet++;

					// A null value is treated as an empty set, which clears the selection.
					if (value == null)
						value = new ShapeCollection[0];

					// check if change necessary
					bool needsUpdate = false;

					foreach (var coll in value)
					{
						bool found = false;

						foreach (DataGridViewRow row in mTable.SelectedRows)
						{
							if (coll == row.Tag)
							{
								found = true;
								break;
							}
						}

						if (!found)
						{
							needsUpdate = true;
							break;
						}
					}

					if (!needsUpdate)
					{
						foreach (DataGridViewRow row in mTable.SelectedRows)
						{
							bool found = false;

							foreach (var coll in value)
							{
								if (coll == row.Tag)
								{
									found = true;
									break;
								}
							}

							if (!found)
							{
								needsUpdate = true;
								break;
							}
						}
					}

					if (!needsUpdate)
						return;

					// kill the previous state
					mTable.ClearSelection();

					if (value != null)
					{
						foreach (DataGridViewRow row in mTable.Rows)
						{
							foreach (var coll in value)
							{
								if (coll == row.Tag)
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

		public FileLayersPaneView()
		{
			this.HelpSystemCSHID = "CSHIDXXX";

			this.EnableInfoBar = true;
			this.SuspendLayout();

			this.MinimumSize = new Size(150, 150);

			mTable = new ResponderCustomDataGridView();
			mTable.Dock = DockStyle.Fill;
			mTable.AutoCommitCheckBoxes = true;
			mTable.HandleClipboardCommands = false;
			mTable.CellDoubleClick += mTable_CellDoubleClick;
			mTable.CellValueChanged += mTable_CellValueChanged;
			mTable.SelectionChanged += mTable_SelectionChanged;
			// Whenever the grid renews its context menu, it takes the pane's own ContextMenuStrip.
			mTable.RenewContextMenu += delegate
			{
				mTable.ContextMenuStrip = this.ContextMenuStrip;
			};

			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToOrderColumns = false;
			mTable.AllowUserToResizeColumns = true;
			mTable.AllowUserToResizeRows = false;
			// With single selection, SelectedCollection and SelectedCollections refer to the same
			// row.
			mTable.MultiSelect = false;
			mTable.RowHeadersVisible = false;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			mTable.AddStandardTextColumn("Name", "Name");
			mTable.AddStandardTextColumn("Type", "Type");
			mTable.AddStandardCheckboxColumn("Hide", "Hide", false).Width = 40;
			mTable.AddStandardTextColumn("Conditions", "Conditions");
			mTable.AddStandardTextColumn("ObjectCount", "Object Count");

			mTable.AddFillerColumn();
			Controls.Add(mTable);

			mToolstrip = new CustomToolStrip();
			mToolstrip.Dock = DockStyle.Top;
			// The tool strip is added after the fill-docked grid, so it takes the top edge and the
			// grid fills the rest.
			Controls.Add(mToolstrip);

			this.BuildToolStripItems(mToolstrip);
			this.BuildContextMenu();

			this.ResumeLayout();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		void BringLastViewToFront()
		{
			if (this.LastView != null)
				this.LastView.CaptureEditor.BringEditorToFront();
		}

		protected override void InitInfoBar()
		{
			this.InfoBar.InfoText = "This view displays the layers in the current editor";
		}

		public override bool PerformClose()
		{
			return base.PerformClose();
		}

		/// <summary>
		/// Focuses the grid when it is enabled, otherwise the pane itself.
		/// </summary>
		public override void SelectPrimary()
		{
			if (mTable.Enabled)
				mTable.Select();
			else
				Focus();
		}

		/// <summary>
		/// The tool strip refreshes on every call, even when the rows are kept. The rebuild is
		/// skipped only when the same non-null view is current and both its ChangeCount and its
		/// Shapes match the cached values.
		/// </summary>
		public void InitiateUpdate()
		{
			// tool strip updating...
			mToolstrip.UpdateUI();

			// if nothing has changed, leave now
			if (LastView == CurrentView && LastView != null)
				if (LastView.ChangeCount == mLastCount)
					if (mLastCollection == LastView.Shapes)
						return;

			// The rebuild runs under mInSet, so row adds and selections do not trigger the cell
			// and selection handlers.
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

		public void InitiateUpdate1()
		{
			// Caches the view, count and active collection first, so the next InitiateUpdate can
			// compare against them.
			LastView = CurrentView;
			mLastCount = -1;

			if (LastView != null)
			{
				mLastCount = LastView.ChangeCount;
				mLastCollection = LastView.Shapes;
			}

			List<ShapeCollection> currentSelection = new List<ShapeCollection>(mTable.RowCount);

			foreach (DataGridViewRow row in mTable.SelectedRows)
			{
				var coll = row.Tag as ShapeCollection;

				if (coll != null)
					currentSelection.Add(coll);
			}

			mTable.UpdateSelectedCheckBoxesInBulk = false;
			// BeginLoad and EndLoad bracket the row rebuild; the handlers also check InLoad and
			// return while it is set.
			mTable.BeginLoad();

			mTable.Rows.Clear();

			if (LastView != null)
			{
				// needs to be shown in reverse order...
				for (int i = LastView.Collections.Count - 1; i >= 0; i--)
				{
					// The last collection goes first; for example, Collections [L0, L1, L2] gives
					// rows L2, L1, L0.
					var coll = LastView.Collections[i];
					mTable.Rows.Add();

					var row = mTable.Rows[mTable.Rows.Count-1];

					// The grid selects the first row it gets by itself; only the current layer's stays selected.
					row.Selected = LastView.Shapes == coll;

					row.Tag = coll;
					row.Cells["Type"].Value = coll.IsResourceLayer ? "Resources" : "";
					row.Cells["Hide"].Value = coll.IsHidden;
					// Resource layers show their hidden state but cannot be toggled.
					row.Cells["Hide"].ReadOnly = coll.IsResourceLayer;

					// Rows fall back to "Untitled" when the layer XML has no Name attribute.
					row.Cells["Name"].Value = XmlNodeWrapper.GetAttributeString(coll.XmlSource, "Name", "Untitled");
					row.Cells["Conditions"].Value = XmlNodeWrapper.GetAttributeString(coll.XmlSource, "Conditions", "");
					row.Cells["ObjectCount"].Value = coll.Count;
				}
			}

			mTable.EndLoad();
			mTable.UpdateSelectedCheckBoxesInBulk = true;
		}

		void mTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (mInSet > 0)
				return;

			if (mTable.InLoad)
				return;

			// The change is posted with BeginInvoke, so the operation runs after the grid's event
			// returns. The edited cell's value is written as attribute/Hidden.
			BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					mInSet++;

					var coll = (ShapeCollection) mTable.Rows[e.RowIndex].Tag;

					var value = mTable.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

					RunSetLayerPathOperation(coll, "attribute/Hidden", value, "Hide/Show Layer");
				}
				finally
				{
					mInSet--;
				}
			});
		}

		void mTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A header click gives an index of -1 and is ignored.
			if (e.RowIndex < 0)
				return;

			if (e.ColumnIndex < 0)
				return;

			if (mInSet > 0)
				return;

			if (this.LastView == null)
				return;

			// Brings the editor to front and opens layer properties only when exactly one row with
			// a ShapeCollection tag is selected.
			if (mTable.SelectedRows.Count == 1)
			{
				var coll = SelectedCollection;

				if (coll == null)
					return;

				BringLastViewToFront();
				CommandRouter.TryInvoke(this, this, new TELTATRO.CaptureEditorApi.EditLayerPropertiesCommand());
			}
		}

		void mTable_SelectionChanged(object sender, EventArgs e)
		{
			if (mInSet > 0)
				return;

			if (mTable.InLoad)
				return;

			if (this.LastView == null)
				return;

			// The user's grid selection is pushed into the view under mInSet, so any update raised
			// by that call does not loop back into the grid.
			try
			{
				mInSet++;
				BringLastViewToFront();
				mLastView.SetSelection(this.SelectedCollection);
			}
			finally
			{
				mInSet--;
			}

		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			// The minimum size follows the orientation: a 400x200 pane gets 320x160, and a 200x400
			// pane gets 160x320.
			if (Width > Height)
				this.MinimumSize = new Size(320, 160);
			else
				this.MinimumSize = new Size(160, 320);

			base.OnLayout(e);
		}

		/// <summary>
		/// Adds the same commands in the same order as BuildContextMenu; the two lists must be
		/// changed together.
		/// </summary>
		protected void BuildToolStripItems(ToolStrip strip)
		{

			new TELTATRO.CaptureEditorApi.EditLayerPropertiesCommand().AddTo(this, strip);

			Command.AddSeparatorTo(strip);

			new TELTATRO.CaptureEditorApi.EditLayerAddCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditLayerDeleteCommand().AddTo(this, strip);

			Command.AddSeparatorTo(strip);

			new TELTATRO.CaptureEditorApi.EditDepthSinkCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthFloatCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthSinkToBottomCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthFloatToTopCommand().AddTo(this, strip);
		}

		protected void BuildContextMenu()
		{
			this.ContextMenuStrip = Command.NewContextMenuStrip(this);
			var strip = this.ContextMenuStrip;

			new TELTATRO.CaptureEditorApi.EditLayerPropertiesCommand().AddTo(this, strip);

			Command.AddSeparatorTo(strip);

			new TELTATRO.CaptureEditorApi.EditLayerAddCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditLayerDeleteCommand().AddTo(this, strip);

			Command.AddSeparatorTo(strip);

			new TELTATRO.CaptureEditorApi.EditDepthSinkCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthFloatCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthSinkToBottomCommand().AddTo(this, strip);
			new TELTATRO.CaptureEditorApi.EditDepthFloatToTopCommand().AddTo(this, strip);
		}
	}

}
