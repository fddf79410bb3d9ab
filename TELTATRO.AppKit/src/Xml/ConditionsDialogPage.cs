/*
 * Edits the document's condition tag set as a two-column grid of tag name and background colour.
 * Fill loads the set's XML into a ConditionTagSetFile and lists each ConditionTag. Build rebuilds
 * the tag children of the same root from the grid rows and returns the root's XML.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlFormatKit
{
	/// <summary>The document's condition tag set (prop/ConditionTagSet): a tag and its colour per row.</summary>
	public class ConditionsDialogPage : XmlGridDialogPage
	{
		private ConditionTagSetFile mFile = new ConditionTagSetFile();

		public ConditionsDialogPage()
			: base("Condition Tags", new DialogPropertyPath("prop", "ConditionTagSet"), "Name", "Background Color")
		{
			mTable.CellFormatting += delegate(object sender, DataGridViewCellFormattingEventArgs e)
			{
				// The colour column shows its colour.
				if (e.ColumnIndex == 1 && e.RowIndex >= 0)
					e.CellStyle.BackColor = ParseColor(Value.GetStringValue(e.Value, null), Color.White);
			};
		}

		protected override void Fill(string value)
		{
			// An empty value starts from an empty set root.
			mFile.LoadRootContents(string.IsNullOrEmpty(value) ? "<ConditionTagSet />" : value);
			foreach (XmlNode node in XmlNodeWrapper.LookupChildren(mFile.Root, "ConditionTag"))
				AddRow(mTable, XmlNodeWrapper.GetAttributeString(node, "Name", ""), XmlNodeWrapper.GetAttributeString(node, "BackgroundColor", ""));
		}

		protected override string Build()
		{
			// Existing tags are detached and indexed by name. A tag still in the grid is re-added
			// with its other attributes, in grid order; a renamed tag gets a new node.
			Dictionary<string, XmlNode> old = new Dictionary<string, XmlNode>();
			foreach (XmlNode node in XmlNodeWrapper.LookupChildren(mFile.Root, "ConditionTag"))
			{
				old[XmlNodeWrapper.GetAttributeString(node, "Name", "")] = node;
				mFile.Root.RemoveChild(node);
			}
			// A kept tag keeps its other attributes.
			foreach (DataGridViewRow row in mTable.Rows)
			{
				// The new-row placeholder and rows with a blank name add no tag.
				string name = row.IsNewRow ? "" : CellText(row, 0);
				if (name == "")
					continue;
				XmlNode node;
				if (old.TryGetValue(name, out node))
					mFile.Root.AppendChild(node);
				else
					node = XmlNodeWrapper.AquireChildWithAttribute(mFile.Root, "ConditionTag", "Name", name);
				XmlNodeWrapper.SetAttributeString(node, "BackgroundColor", CellText(row, 1) == "" ? null : CellText(row, 1));
			}
			return mFile.Root.OuterXml;
		}
	}
}
