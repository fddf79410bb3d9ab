using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlConditionsKit
{
	/// <summary>
	/// The condition tag expression of the document (attribute/ConditionTagExpression): for each
	/// tag of the local set (the bag's prop/ConditionTagSet, named as given) and of the
	/// ForeignFiles, whether it includes or excludes. Checked tags are or-ed:
	/// "include[A.x or A.y] exclude[B.z]".
	/// </summary>
	public class ConditionalExpressionDialogPage : XmlGridDialogPage
	{
		private string mLocalSetName;
		private List<ConditionTagSetFile> mForeignFiles = new List<ConditionTagSetFile>();

		public ConditionalExpressionDialogPage()
			: this(null)
		{
		}

		/// <summary>A null name leaves the local set out (all sets then come as ForeignFiles).</summary>
		public ConditionalExpressionDialogPage(string localSetName)
			: base("Conditions", new DialogPropertyPath("attribute", "ConditionTagExpression"), "Condition Tag")
		{
			mLocalSetName = localSetName;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.Columns[0].ReadOnly = true;
			foreach (string name in new string[] { "Include", "Exclude" })
			{
				DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();
				column.Name = column.HeaderText = name;
				column.FillWeight = 25;
				mTable.Columns.Add(column);
			}
		}

		public List<ConditionTagSetFile> ForeignFiles
		{
			get { return mForeignFiles; }
		}

		static StringList TagsOf(string expression)
		{
			StringList tags = new StringList();
			try
			{
				using (Parser parser = Parser.Create(expression))
					CollectTags(parser.Parse(), tags);
			}
			catch (FormatException)
			{
			}
			return tags;
		}

		static void CollectTags(Node node, StringList tags)
		{
			if (node is TagReferenceNode)
				tags.AddUnique(node.Token.Text);
			else if (node is UnaryOperatorNode)
				CollectTags(((UnaryOperatorNode)node).Operand, tags);
			else if (node is BinaryOperatorNode)
			{
				CollectTags(((BinaryOperatorNode)node).Operand1, tags);
				CollectTags(((BinaryOperatorNode)node).Operand2, tags);
			}
		}

		protected override void Fill(string value)
		{
			string include = "", exclude = "";
			ConditionApplyer.GetExpressions(value, ref include, ref exclude);
			StringList included = TagsOf(include);
			StringList excluded = TagsOf(exclude);
			StringList tags = new StringList();
			if (mLocalSetName != null)
			{
				ConditionTagSetFile local = new ConditionTagSetFile();
				string xml = GetStringFromPropertyBag(new DialogPropertyPath("prop", "ConditionTagSet"));
				if (!string.IsNullOrEmpty(xml))
					local.LoadRootContents(xml);
				local.Name = mLocalSetName;
				tags.AddUnique(local.CollectLongNames());
			}
			foreach (ConditionTagSetFile file in mForeignFiles)
				tags.AddUnique(file.CollectLongNames());
			tags.AddUnique(included);
			tags.AddUnique(excluded);
			foreach (string tag in tags)
				AddRow(mTable, tag, included.Contains(tag), excluded.Contains(tag));
		}

		/// <summary>The expression of the checked tags; null (no expression) when none is checked.</summary>
		protected override string Build()
		{
			StringList include = new StringList();
			StringList exclude = new StringList();
			foreach (DataGridViewRow row in mTable.Rows)
			{
				if (Value.GetBooleanValue(row.Cells[1].Value, false))
					include.Add(CellText(row, 0));
				if (Value.GetBooleanValue(row.Cells[2].Value, false))
					exclude.Add(CellText(row, 0));
			}
			if (include.Count == 0 && exclude.Count == 0)
				return null;
			return "include[" + string.Join(" or ", include.ToArray()) + "] exclude[" + string.Join(" or ", exclude.ToArray()) + "]";
		}

		// The local tags may have changed on the condition tags page.
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			Reload(CurrentValue);
		}
	}
}
