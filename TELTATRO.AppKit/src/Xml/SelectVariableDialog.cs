/*
 * A read-only grid lists every variable of Files (set, name, value, comment) when the dialog
 * initializes. The user must select a row to accept. On accept, Selected takes the long name
 * stored in that row's Tag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlFormatKit
{
	/// <summary>Picks a variable of the Files; Selected is its long name "Set.Name".</summary>
	public class SelectVariableDialog : Dialog
	{
		private List<VariablesFile> mFiles = new List<VariablesFile>();
		private DataGridView mTable = new DataGridView();
		private string mSelected;

		public SelectVariableDialog()
		{
			Text = "Select Variable";
			ClientSize = new System.Drawing.Size(480, 340);
			mTable.Dock = DockStyle.Fill;
			// No cell is editable; rows are for selection only.
			mTable.ReadOnly = true;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.RowHeadersVisible = false;
			mTable.MultiSelect = false;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			foreach (string column in new string[] { "Set", "Name", "Value", "Comment" })
				mTable.Columns.Add(column, column);
			mTable.CellDoubleClick += AcceptOnDoubleClick;
			ButtonBar buttons = new ButtonBar();
			buttons.Dock = DockStyle.Bottom;
			Controls.Add(mTable);
			Controls.Add(buttons);
			AcceptButton = buttons.OKButton;
			CancelButton = buttons.CancelButton;
		}

		public List<VariablesFile> Files
		{
			get { return mFiles; }
		}

		public string Selected
		{
			get { return mSelected; }
		}

		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);
			foreach (VariablesFile file in mFiles)
				foreach (string name in file.Names)
					AddRow(mTable, file.Name, name, file.Lookup(name), file.LookupComment(name)).Tag = file.Name + "." + name;
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
			if (mTable.SelectedRows.Count == 0)
			{
				// Cancelling validation keeps the dialog open until a row is selected.
				UA.ReportException("Please select a variable.");
				e.Cancel = true;
			}
		}

		protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput(e);
			// Selected is assigned only here, so it stays null unless input is accepted.
			mSelected = (string)mTable.SelectedRows[0].Tag;
		}
	}
}
