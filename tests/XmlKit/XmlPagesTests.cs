/*
 * Loads a conditions page into a PropertiesDialog from an in-memory property bag, edits its grid,
 * accepts the dialog, and runs the rewritten expression through ConditionApplyer on a small XML
 * document. The order matters: the bag is set before Show, and DoEvents lets pending window
 * messages run before the grid is read.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlFormatKit;
using Xunit;

namespace Tests
{
	// A movie's condition pages: the expression page lists the local set's tags, checks those the
	// expression names, and writes the checked ones back in the form ConditionApplyer reads.
	public class XmlPagesTests
	{
		/// <summary>
		/// Subclass only to reach the inherited mTable grid from the test.
		/// </summary>
		private class ExpressionPage : ConditionalExpressionDialogPage
		{
			public ExpressionPage() : base("Movie")
			{
			}

			public DataGridView Table
			{
				get { return mTable; }
			}
		}

		[Fact]
		public void ExpressionPageChecksTheNamedTagsAndWritesTheCheckedOnes()
		{
			PropertyBag holder = new PropertyBag();
			holder[new PropertyPath("prop", "ConditionTagSet")] = "<ConditionTagSet><ConditionTag Name=\"A\" /><ConditionTag Name=\"B\" /><ConditionTag Name=\"C\" /></ConditionTagSet>";
			holder[new PropertyPath("attribute", "ConditionTagExpression")] = "include[Movie.A or Movie.B] exclude[Movie.C]";
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				ExpressionPage page = new ExpressionPage();
				dialog.PropertyBag = new LazyPropertyBag(holder);
				dialog.AddPage(page, "Conditions");
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();

				DataGridView table = page.Table;
				// Rows follow the tag set's order A, B, C; cell 0 holds the qualified name, cell 1
				// the include check, cell 2 the exclude check.
				Assert.Equal(3, table.Rows.Count);
				Assert.Equal("Movie.B", table.Rows[1].Cells[0].Value);
				Assert.Equal(true, table.Rows[1].Cells[1].Value);
				Assert.Equal(true, table.Rows[2].Cells[2].Value);

				// Unchecking B's include, clearing C's exclude and checking C's include leaves A
				// and C included and nothing excluded.
				table.Rows[1].Cells[1].Value = false;
				table.Rows[2].Cells[2].Value = false;
				table.Rows[2].Cells[1].Value = true;
				Assert.True(dialog.TryAcceptInput());
				string expression = dialog.NewPropertyBag.GetString(new PropertyPath("attribute", "ConditionTagExpression"));
				Assert.Equal("include[Movie.A or Movie.C] exclude[]", expression);
				// The written expression keeps elements tagged A or C and drops one tagged B.
				ConditionApplyer applyer = new ConditionApplyer(expression);
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml("<Movie><Frame Conditions=\"Movie.B\" /><Frame Conditions=\"Movie.C\" /></Movie>");
				applyer.ApplyConditions(doc);
				// The B-tagged frame is removed and the C-tagged one stays.
				Assert.Equal("<Movie><Frame Conditions=\"Movie.C\" /></Movie>", doc.OuterXml);
				dialog.Close();
			}
		}
	}
}
