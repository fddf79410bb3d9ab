using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlFormatKit
{
	/// <summary>The document's variable set (prop/VariableSet): one row per variable.</summary>
	public class VariablesDialogPage : XmlGridDialogPage
	{
		private VariablesFile mFile = new VariablesFile();

		public VariablesDialogPage()
			: base("Variables", new DialogPropertyPath("prop", "VariableSet"), "Name", "Value", "Comment")
		{
		}

		protected override void Fill(string value)
		{
			mFile.LoadRootContents(string.IsNullOrEmpty(value) ? "<Variables />" : value);
			foreach (string name in mFile.Names)
				AddRow(mTable, name, mFile.Lookup(name), mFile.LookupComment(name));
		}

		/// <summary>The set with the rows as its variables; rows without a name are left out.</summary>
		protected override string Build()
		{
			foreach (XmlNode node in XmlNodeWrapper.LookupChildren(mFile.Root, "Variable"))
				mFile.Root.RemoveChild(node);
			foreach (DataGridViewRow row in mTable.Rows)
				if (!row.IsNewRow && CellText(row, 0) != "")
					mFile.Define(CellText(row, 0), Value.GetStringValue(row.Cells[1].Value, ""), CellText(row, 2) == "" ? null : CellText(row, 2));
			return mFile.Root.OuterXml;
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
			StringList names = new StringList();
			foreach (DataGridViewRow row in mTable.Rows)
			{
				string name = row.IsNewRow ? "" : CellText(row, 0);
				if (name != "" && !names.AddUnique(name))
				{
					UA.ReportException(string.Format("The variable \"{0}\" is defined twice.", name));
					e.Cancel = true;
					return;
				}
			}
		}
	}

	/// <summary>A target's own values for the variables of the project (names and comments are fixed).</summary>
	public class RedefineVariablesDialogPage : VariablesDialogPage
	{
		public RedefineVariablesDialogPage()
		{
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.Columns[0].ReadOnly = true;
			mTable.Columns[2].ReadOnly = true;
		}
	}
}
