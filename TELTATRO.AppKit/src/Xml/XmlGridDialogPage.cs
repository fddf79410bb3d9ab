using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlFormatKit
{
	/// <summary>
	/// A page that shows one property of the bag (an XML set or a tag list) as the rows of a grid.
	/// Fill turns the value into rows, Build the rows back into a value; a user edit is applied at
	/// once in a live dialog, else saved when the dialog is accepted.
	/// </summary>
	public abstract class XmlGridDialogPage : Dialog
	{
		protected DataGridView mTable = new DataGridView();
		private PropertyPath mPath;
		private bool mChanged;

		protected XmlGridDialogPage(string title, PropertyPath path, params string[] columns)
		{
			mPath = path;
			Text = title;
			Name = GetType().Name;
			ClientSize = new System.Drawing.Size(460, 320);
			mTable.Dock = DockStyle.Fill;
			mTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			mTable.RowHeadersVisible = false;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			foreach (string column in columns)
				mTable.Columns.Add(column, column);
			mTable.CellValueChanged += delegate { Changed(); };
			mTable.UserDeletedRow += delegate { Changed(); };
			mTable.CurrentCellDirtyStateChanged += delegate
			{
				// Check boxes commit at once, so the value is taken without leaving the cell.
				if (mTable.CurrentCell is DataGridViewCheckBoxCell)
					mTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
			};
			Controls.Add(mTable);
		}

		protected abstract void Fill(string value);

		protected abstract string Build();

		protected PropertyPath Path
		{
			get { return mPath; }
		}

		/// <summary>The value the page now shows (the bag's, or the user's edit of it).</summary>
		protected string CurrentValue
		{
			get { return mChanged ? Build() : GetStringFromPropertyBag(mPath); }
		}

		protected void Reload(string value)
		{
			InSetControl++;
			try
			{
				mTable.Rows.Clear();
				Fill(value);
			}
			finally
			{
				InSetControl--;
			}
		}

		protected void Changed()
		{
			if (InSetControl > 0 || !HasInit)
				return;
			mChanged = true;
			if (RootDialog.LiveApply)
			{
				mChanged = false;
				RunOperation(mPath, Build(), Text);
			}
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
			mChanged = false;
			Reload(bag == null ? null : Value.GetStringValue(bag[mPath], null));
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
			if (mChanged)
				bag[mPath] = Build();
		}

		protected override void OnSetPath(PropertyPath path, object val)
		{
			base.OnSetPath(path, val);
			string s = Value.GetStringValue(val, null);
			if (path.Equals(mPath) && s != Build())
			{
				mChanged = false;
				Reload(s);
			}
		}

		/// <summary>The text of a cell, "" for none.</summary>
		protected static string CellText(DataGridViewRow row, int column)
		{
			return Value.GetStringValue(row.Cells[column].Value, "").Trim();
		}
	}
}
