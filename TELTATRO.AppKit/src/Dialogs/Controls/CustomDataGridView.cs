using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The grid of the dialogs and panes: standard columns, a load bracket (BeginLoad/EndLoad)
	/// during which changes are not user edits, check boxes that commit at once and change all
	/// selected rows together, a right click that selects, a thin border, and column widths and
	/// order kept in the registry.
	/// </summary>
	public class CustomDataGridView : DataGridView
	{
		private int mLoad;
		private bool mInBulk;
		private Color mBorderColor = Color.Empty;
		private bool mSettingsRestored;

		public CustomDataGridView()
		{
			AutoSelectOnRightClick = true;
			HandleClipboardCommands = true;
			ShowColumnHeaderContextMenu = true;
			SyncXmlRoot = "Root";
			SyncXmlChild = "Node";
		}

		#region Designer settings

		/// <summary>A check box click is committed at once (no need to leave the cell).</summary>
		public bool AutoCommitCheckBoxes { get; set; }

		/// <summary>Column titles keep their spaces from wrapping.</summary>
		public bool AutoPatchHeaderCellsWithNonBreakingSpaces { get; set; }

		/// <summary>Column widths (and with SaveColumnOrder their order) are kept in the registry.</summary>
		public bool AutoSaveSettings { get; set; }

		public bool SaveColumnOrder { get; set; }

		/// <summary>The order is kept by column name, so added columns keep theirs.</summary>
		public bool SaveUniqueColumnOrder { get; set; }

		public bool AutoSelectOnRightClick { get; set; }

		public bool ShowColumnHeaderContextMenu { get; set; }

		/// <summary>Whether the responder version handles Copy and Select All.</summary>
		public bool HandleClipboardCommands { get; set; }

		/// <summary>Toggling a check box of a selected row sets all selected rows.</summary>
		public bool UpdateSelectedCheckBoxesInBulk { get; set; }

		public Color BorderColor
		{
			get { return mBorderColor; }
			set { mBorderColor = value; Invalidate(); }
		}

		// Settings the designer writes with their defaults; the grids of this product keep them so.
		public bool DisplayRowIndeces { get; set; }
		public StringFormat RowIndexFormat { get; set; }
		public int RowIndexFormatRightMargin { get; set; }
		public string ListValueColumn { get; set; }
		public bool RemoveRowsOnDelete { get; set; }
		public bool RemoveSelectedRowsOnDelete { get; set; }
		public bool SupportsFind { get; set; }
		public bool SupportsReplace { get; set; }
		public bool SyncXml { get; set; }
		public string SyncXmlChild { get; set; }
		public bool SyncXmlFromChildValues { get; set; }
		public string SyncXmlRoot { get; set; }
		public bool WithinInit { get; set; }

		#endregion

		#region Columns

		/// <summary>A list's look: whole rows selected, no row headers, white, no add/delete rows.</summary>
		public void SetupStandardList()
		{
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			BackgroundColor = SystemColors.Window;
			GridColor = SystemColors.Window;
		}

		public DataGridViewTextBoxColumn AddStandardTextColumn(string name, string header)
		{
			return AddStandardTextColumn(name, header, true);
		}

		public DataGridViewTextBoxColumn AddStandardTextColumn(string name, string header, bool readOnly)
		{
			DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
			Setup(c, name, header, readOnly);
			c.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			return c;
		}

		public DataGridViewTextBoxColumn AddStandardIntColumn(string name, string header)
		{
			DataGridViewTextBoxColumn c = AddStandardTextColumn(name, header, false);
			c.ValueType = typeof(int);
			c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			return c;
		}

		public DataGridViewCheckBoxColumn AddStandardCheckboxColumn(string name, string header, bool readOnly)
		{
			DataGridViewCheckBoxColumn c = new DataGridViewCheckBoxColumn();
			Setup(c, name, header, readOnly);
			c.Width = 50;
			return c;
		}

		private void Setup(DataGridViewColumn c, string name, string header, bool readOnly)
		{
			c.Name = name;
			c.HeaderText = header;
			c.ReadOnly = readOnly;
			c.SortMode = DataGridViewColumnSortMode.NotSortable;
			Columns.Add(c);
		}

		/// <summary>An empty last column that takes the rest of the width.</summary>
		public DataGridViewTextBoxColumn AddFillerColumn()
		{
			DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
			Setup(c, "Filler", "", true);
			c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			return c;
		}

		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			if (AutoPatchHeaderCellsWithNonBreakingSpaces && e.Column.HeaderText != null)
				e.Column.HeaderText = e.Column.HeaderText.Replace(' ', '\u00A0');
			base.OnColumnAdded(e);
		}

		#endregion

		#region Rows

		/// <summary>Rows are being filled from code: no user-edit reactions until EndLoad.</summary>
		public void BeginLoad()
		{
			mLoad++;
		}

		public void EndLoad()
		{
			if (mLoad > 0)
				mLoad--;
		}

		public bool InLoad
		{
			get { return mLoad > 0; }
		}

		/// <summary>Sets the check box column of every row.</summary>
		public void CheckAllRows(string column, bool check)
		{
			EndEdit();
			foreach (DataGridViewRow row in Rows)
				if (!row.IsNewRow)
					row.Cells[column].Value = check;
		}

		public int FirstSelectedRowIndex
		{
			get
			{
				int first = -1;
				foreach (DataGridViewRow row in SelectedRows)
					if (first < 0 || row.Index < first)
						first = row.Index;
				return first;
			}
		}

		public int LastSelectedRowIndex
		{
			get
			{
				int last = -1;
				foreach (DataGridViewRow row in SelectedRows)
					last = Math.Max(last, row.Index);
				return last;
			}
		}

		/// <summary>The selected rows from the last to the first (for removing them one by one).</summary>
		public List<DataGridViewRow> SelectedRowsSortedReverse
		{
			get
			{
				List<DataGridViewRow> rows = new List<DataGridViewRow>();
				foreach (DataGridViewRow row in SelectedRows)
					rows.Add(row);
				rows.Sort(delegate (DataGridViewRow a, DataGridViewRow b) { return b.Index.CompareTo(a.Index); });
				return rows;
			}
		}

		/// <summary>Raised when a check box change was copied to all selected rows.</summary>
		public event DataGridViewColumnEventHandler SelectedCheckBoxValuesChanged;

		protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
		{
			base.OnCurrentCellDirtyStateChanged(e);
			if (AutoCommitCheckBoxes && IsCurrentCellDirty && CurrentCell is DataGridViewCheckBoxCell)
				CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			base.OnCellValueChanged(e);
			if (!UpdateSelectedCheckBoxesInBulk || mInBulk || InLoad || e.RowIndex < 0 || e.ColumnIndex < 0)
				return;
			DataGridViewCell cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (!(cell is DataGridViewCheckBoxCell) || !Rows[e.RowIndex].Selected)
				return;
			mInBulk = true;
			try
			{
				foreach (DataGridViewRow row in SelectedRows)
					if (row.Index != e.RowIndex)
						row.Cells[e.ColumnIndex].Value = cell.Value;
			}
			finally
			{
				mInBulk = false;
			}
			if (SelectedCheckBoxValuesChanged != null)
				SelectedCheckBoxValuesChanged(this, new DataGridViewColumnEventArgs(Columns[e.ColumnIndex]));
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// A right click on an unselected row selects it, so the context menu acts on it.
			if (AutoSelectOnRightClick && e.Button == MouseButtons.Right && e.RowIndex >= 0 && !Rows[e.RowIndex].Selected)
			{
				ClearSelection();
				Rows[e.RowIndex].Selected = true;
				if (e.ColumnIndex >= 0 && Rows[e.RowIndex].Cells[e.ColumnIndex].Visible)
					CurrentCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
			}
			base.OnCellMouseDown(e);
		}

		#endregion

		#region Look and settings

		private string mEmptyNote;

		/// <summary>A note drawn in the grid while it has no rows ("The palette is empty").</summary>
		public void SetEmptyNote(string note)
		{
			mEmptyNote = note;
			Invalidate();
		}

		public void ResetEmptyNote()
		{
			SetEmptyNote(null);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mEmptyNote != null && Rows.Count == 0)
			{
				Rectangle r = DisplayRectangle;
				r.Y += ColumnHeadersVisible ? ColumnHeadersHeight : 0;
				TextRenderer.DrawText(e.Graphics, mEmptyNote, Font, r, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
			}
			if (!mBorderColor.IsEmpty && BorderStyle == BorderStyle.None)
				using (Pen pen = new Pen(mBorderColor))
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}

		private Registry SettingsRegistry
		{
			get
			{
				Form form = FindForm();
				return new Registry(Registry.Shared, "Grids/" + (form != null ? form.GetType().Name : "Form") + "/" + Name);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!AutoSaveSettings || mSettingsRestored || !Visible || Columns.Count == 0 || string.IsNullOrEmpty(Name))
				return;
			mSettingsRestored = true;
			using (Registry r = SettingsRegistry)
			{
				foreach (DataGridViewColumn c in Columns)
				{
					int width = r.GetInt(c.Name + ".Width", 0);
					if (width > 0 && c.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
						c.Width = width;
					int index = r.GetInt(c.Name + ".Index", -1);
					if ((SaveColumnOrder || SaveUniqueColumnOrder) && index >= 0 && index < Columns.Count)
						c.DisplayIndex = index;
				}
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (AutoSaveSettings && mSettingsRestored)
			{
				using (Registry r = SettingsRegistry)
				{
					foreach (DataGridViewColumn c in Columns)
					{
						r.Set(c.Name + ".Width", c.Width);
						if (SaveColumnOrder || SaveUniqueColumnOrder)
							r.Set(c.Name + ".Index", c.DisplayIndex);
					}
				}
			}
			base.OnHandleDestroyed(e);
		}

		#endregion
	}

	/// <summary>
	/// A grid that takes part in command routing: Select All and Copy (of the selected rows' text)
	/// when HandleClipboardCommands, other commands go on to its owner. RenewContextMenu is raised
	/// before the context menu shows, so the owner can give the current one.
	/// </summary>
	public class ResponderCustomDataGridView : CustomDataGridView, IResponder
	{
		public event EventHandler RenewContextMenu;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && RenewContextMenu != null)
				RenewContextMenu(this, EventArgs.Empty);
			base.OnMouseDown(e);
		}

		public IResponder GetFirstResponder()
		{
			return this;
		}

		public IResponder GetNextResponder()
		{
			for (Control c = Parent; c != null; c = c.Parent)
				if (c is IResponder)
					return (IResponder)c;
			return null;
		}

		public void UpdateUI()
		{
		}

		public bool OnCommand(CommandContext cc)
		{
			if (!HandleClipboardCommands || !Focused)
				return false;
			if (cc.Command is EditSelectAllCommand)
			{
				if (!cc.InUpdate)
					SelectAll();
				return true;
			}
			if (cc.Command is EditCopyCommand)
			{
				cc.Enabled = SelectedRows.Count > 0;
				if (!cc.InUpdate && GetCellCount(DataGridViewElementStates.Selected) > 0)
					Clipboard.SetDataObject(GetClipboardContent());
				return true;
			}
			return false;
		}
	}
}
