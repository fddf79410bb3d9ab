/*
 * Lets the user tick condition tags for the selection. Fill offers every long tag name of the
 * ForeignFiles plus those already in the value, and colours each one from its set. Build joins the
 * ticked names with commas, or gives null when none is ticked.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlFormatKit
{
	/// <summary>
	/// The condition tags of the selection (attribute/Conditions, "Set.Tag,Set.Tag"), checked in
	/// the list of the tags that the ForeignFiles offer.
	/// </summary>
	public class SelectConditionTagsDialogPage : XmlGridDialogPage
	{
		private List<ConditionTagSetFile> mForeignFiles = new List<ConditionTagSetFile>();

		public SelectConditionTagsDialogPage()
			: base("Conditions", new DialogPropertyPath("attribute", "Conditions"), "Condition Tag")
		{
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.Columns[0].ReadOnly = true;
			DataGridViewCheckBoxColumn use = new DataGridViewCheckBoxColumn();
			use.Name = use.HeaderText = "Use";
			use.FillWeight = 20;
			// The checkbox is inserted before the tag column, so Cells[0] is the tick and Cells[1]
			// the tag name in Fill and Build.
			mTable.Columns.Insert(0, use);
		}

		public List<ConditionTagSetFile> ForeignFiles
		{
			get { return mForeignFiles; }
		}

		protected override void Fill(string value)
		{
			StringList selected = new StringList();
			// A null value or the multiple-values marker ticks nothing. Otherwise " A.x, ,A.y"
			// selects A.x and A.y.
			if (value != null && value != MultiplePropertyValue.Shared.ToString())
				foreach (string tag in value.Split(','))
					if (tag.Trim() != "")
						selected.AddUnique(tag.Trim());
			StringList tags = new StringList();
			foreach (ConditionTagSetFile file in mForeignFiles)
				tags.AddUnique(file.CollectLongNames());
			// Selected tags that no foreign file offers still get a row, so saving does not drop
			// them.
			tags.AddUnique(selected);
			foreach (string tag in tags)
			{
				DataGridViewRow row = AddRow(mTable, selected.Contains(tag), tag);
				row.Cells[1].Style.BackColor = TagColor(tag);
			}
		}

		private Color TagColor(string longname)
		{
			string set = null, name = null;
			// The set and tag name are split from the long name. The first foreign file whose Name
			// matches the set gives the colour; otherwise the colour is white.
			ConditionTagSetFile.SplitLongConditionTag(longname, ref set, ref name);
			foreach (ConditionTagSetFile file in mForeignFiles)
				if (file.Name == set)
					return ParseColor(file.LookupBackgroundColor(name, null), Color.White);
			return Color.White;
		}

		/// <summary>The checked tags; null (no attribute) when none is.</summary>
		protected override string Build()
		{
			StringList tags = new StringList();
			foreach (DataGridViewRow row in mTable.Rows)
				if (Value.GetBooleanValue(row.Cells[0].Value, false))
					tags.Add(CellText(row, 1));
			return tags.Count == 0 ? null : tags.ToString(',');
		}
	}
}
