using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	// Dialog pages bind their sync_<kind>_<name> controls to a property bag by name; a wizard
	// walks its pages with Next and Back. The forms are shown (not modally) under xvfb.
	public class DialogTests
	{
		private class Holder : IPropertyHolder
		{
			public Dictionary<string, object> Values = new Dictionary<string, object>();

			public void SetProperty(PropertyPath path, object value)
			{
				Values[path.ToString()] = value;
			}

			public object TryGetProperty(PropertyPath path, object defValue)
			{
				object v;
				return Values.TryGetValue(string.Join("/", Parts(path)), out v) ? v : defValue;
			}

			private static IEnumerable<string> Parts(PropertyPath path)
			{
				for (int i = 0; i < path.Count; i++)
					yield return path[i];
			}
		}

		// The caller a properties dialog applies its changes to.
		public class View
		{
			public PropertyBag Applied;

			public void RunApplyPropertyBagOperation(PropertyBag bag, string pretty)
			{
				Applied = bag;
			}
		}

		private class SamplePage : Dialog
		{
			public TextBox sync_attribute_Title = new TextBox();
			public CheckBox sync_attribute_Visible = new CheckBox();
			public ComboBox sync_prop_Kind = new ComboBox();
			public CustomNumericUpDown sync_attribute_Width = new CustomNumericUpDown();

			public SamplePage()
			{
				foreach (Control c in new Control[] { sync_attribute_Title, sync_attribute_Visible, sync_prop_Kind, sync_attribute_Width })
					Controls.Add(c);
				sync_attribute_Title.Name = "sync_attribute_Title";
				sync_attribute_Visible.Name = "sync_attribute_Visible";
				sync_prop_Kind.Name = "sync_prop_Kind";
				sync_prop_Kind.DropDownStyle = ComboBoxStyle.DropDownList;
				sync_attribute_Width.Name = "sync_attribute_Width";
				sync_attribute_Width.Maximum = 1000;
				Text = "Sample";
			}

			protected override void OnDialogInit(EventArgs e)
			{
				base.OnDialogInit(e);
				AddAsIsList(sync_prop_Kind);
				AddList(sync_prop_Kind, "a", "Alpha");
				AddList(sync_prop_Kind, "b", "Beta");
			}
		}

		[Fact]
		public void PageLoadsTheBagByNameAndAcceptsOnlyWhatChanged()
		{
			Holder holder = new Holder();
			holder.Values["attribute/Title"] = "Hello";
			holder.Values["attribute/Visible"] = "true";
			holder.Values["prop/Kind"] = "b";
			holder.Values["attribute/Width"] = "12";
			View view = new View();
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				SamplePage page = new SamplePage();
				dialog.PropertyBag = new LazyPropertyBag(holder);
				dialog.AddPage(page, "Sample");
				dialog.Caller = view;
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();

				Assert.Equal("Hello", page.sync_attribute_Title.Text);
				Assert.True(page.sync_attribute_Visible.Checked);
				Assert.Equal("Beta", page.sync_prop_Kind.Text);
				Assert.Equal(12m, page.sync_attribute_Width.Value);

				// The user's edits.
				page.sync_attribute_Title.Text = "World";
				page.sync_prop_Kind.SelectedIndex = page.sync_prop_Kind.FindStringExact("Alpha");
				page.sync_attribute_Width.Value = 40;

				Assert.True(dialog.TryAcceptInput());
				PropertyBag bag = dialog.NewPropertyBag;
				Assert.Equal("World", bag.GetString(new PropertyPath("attribute", "Title")));
				Assert.Equal("a", bag.GetString(new PropertyPath("prop", "Kind")));
				Assert.Equal(40, bag.GetInt(new PropertyPath("attribute", "Width"), 0));
				Assert.False(bag.Contains(new PropertyPath("attribute", "Visible")));
				// Accepting a dialog run for a view applies the changes through the view.
				Assert.Same(bag, view.Applied);
				dialog.Close();
			}
		}

		[Fact]
		public void AsIsValueIsShownAndLeftOut()
		{
			Holder holder = new Holder();
			holder.Values["prop/Kind"] = MultiplePropertyValue.Shared;
			holder.Values["attribute/Width"] = MultiplePropertyValue.Shared;
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				SamplePage page = new SamplePage();
				dialog.PropertyBag = new LazyPropertyBag(holder);
				dialog.AddPage(page);
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();

				Assert.Equal(MultiplePropertyValue.Shared.ToString(), page.sync_prop_Kind.Text);
				Assert.Equal("", page.sync_attribute_Width.Text);
				page.sync_attribute_Title.Text = "T";
				Assert.True(dialog.TryAcceptInput());
				Assert.Equal(1, dialog.NewPropertyBag.Count);
				dialog.Close();
			}
		}

		// A modal properties dialog's pages take input: Mono disables the other open forms while
		// one is modal, the pages inside it too.
		[Fact]
		public void ModalDialogsPagesAreEnabled()
		{
			using (PropertiesDialog dialog = new PropertiesDialog())
			using (Timer timer = new Timer())
			{
				SamplePage page = new SamplePage();
				dialog.PropertyBag = new LazyPropertyBag(new Holder());
				dialog.AddPage(page, "Sample");
				bool enabled = false;
				timer.Interval = 50;
				timer.Tick += delegate
				{
					if (!dialog.Visible)
						return;
					timer.Stop();
					enabled = page.Enabled && page.sync_attribute_Title.Enabled;
					dialog.CloseDialog(DialogResult.Cancel);
				};
				timer.Start();
				dialog.Run(null);
				Assert.True(enabled);
			}
		}

		private class GridPage : Dialog
		{
			public DataGridView mGrid = new DataGridView();
			public int Changes;

			public GridPage()
			{
				mGrid.Name = "mGrid";
				mGrid.Columns.Add("A", "A");
				mGrid.Rows.Add("x");
				mGrid.Rows.Add("y");
				Controls.Add(mGrid);
			}

			protected override void OnSelectedIndexChanged(Control c)
			{
				Changes++;
				base.OnSelectedIndexChanged(c);
			}
		}

		// Closing a dialog is no user change: a grid that clears its selection as it is disposed
		// (Mono) reaches no page that is already disposed.
		[Fact]
		public void ClosingADialogRaisesNoChanges()
		{
			GridPage page = new GridPage();
			PropertiesDialog dialog = new PropertiesDialog();
			dialog.AddPage(page, "Grid");
			dialog.Show();
			System.Windows.Forms.Application.DoEvents();
			page.mGrid.Rows[1].Selected = true;
			int changes = page.Changes;
			Assert.True(changes > 0);
			dialog.Dispose();
			Assert.Equal(changes, page.Changes);
		}

		// A row added from code comes with its values: a page's own SelectionChanged handler (the
		// first row becomes current, so the save results open the first saved picture) reads them.
		[Fact]
		public void AddedRowsComeWithTheirValues()
		{
			using (Dialog dialog = new Dialog())
			{
				DataGridView grid = new DataGridView();
				grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
				grid.AllowUserToAddRows = false;
				grid.Columns.Add("Name", "Name");
				dialog.Controls.Add(grid);
				dialog.Show();
				List<object> seen = new List<object>();
				grid.SelectionChanged += delegate
				{
					if (grid.SelectedRows.Count > 0)
						seen.Add(grid.SelectedRows[0].Cells[0].Value);
				};
				dialog.AddRow(grid, "First");
				dialog.AddRow(grid, "Second");
				Assert.Equal(2, grid.Rows.Count);
				Assert.Equal("Second", grid.Rows[1].Cells[0].Value);
				Assert.Equal("First", seen[0]);
				Assert.DoesNotContain(null, seen);
				dialog.Close();
			}
		}

		private class NameDialog : Dialog
		{
			public TextBox mName = new TextBox();

			public NameDialog()
			{
				mName.Name = "mName";
				Controls.Add(mName);
			}

			protected override void OnValidateInput(CancelEventArgs e)
			{
				if (!ValidateNonEmpty(mName, "name"))
				{
					e.Cancel = true;
					return;
				}
				base.OnValidateInput(e);
			}
		}

		// Closes the message boxes the validation shows, and counts them.
		internal static int CloseMessageBoxes(Func<bool> action, out bool result)
		{
			int shown = 0;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form f in new List<Form>(OpenForms()))
					{
						if (f.GetType().Name.Contains("MessageBox"))
						{
							shown++;
							f.Close();
						}
					}
				};
				timer.Start();
				result = action();
				timer.Stop();
			}
			return shown;
		}

		private static IEnumerable<Form> OpenForms()
		{
			foreach (Form f in System.Windows.Forms.Application.OpenForms)
				yield return f;
		}

		[Fact]
		public void ValidationRefusesAnEmptyField()
		{
			using (NameDialog dialog = new NameDialog())
			{
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();
				bool accepted;
				int messages = CloseMessageBoxes(dialog.TryAcceptInput, out accepted);
				Assert.False(accepted);
				Assert.Equal(1, messages);

				dialog.mName.Text = "Movie";
				messages = CloseMessageBoxes(dialog.TryAcceptInput, out accepted);
				Assert.True(accepted);
				Assert.Equal(0, messages);
				dialog.Close();
			}
		}

		private class RememberPage : Dialog
		{
			public ComboBox mName = new ComboBox();

			public RememberPage()
			{
				mName.Name = "mName";
				Controls.Add(mName);
				SetControlProperty(mName, "SaveValue", true);
				SetControlProperty(mName, "SaveItems", true);
			}
		}

		// A name box marked to keep its value and entries shows them again the next time.
		[Fact]
		public void AcceptedNameComesBackNextTime()
		{
			string name = "Movie " + Guid.NewGuid().ToString("N");
			using (RememberPage first = new RememberPage())
			{
				first.Show();
				System.Windows.Forms.Application.DoEvents();
				first.mName.Text = name;
				Assert.True(first.TryAcceptInput());
				first.Close();
			}
			using (RememberPage next = new RememberPage())
			{
				next.Show();
				System.Windows.Forms.Application.DoEvents();
				Assert.Equal(name, next.mName.Text);
				Assert.Contains(name, next.mName.Items.Cast<object>().Select(o => o.ToString()));
				next.Close();
			}
		}

		private class StepPage : Dialog
		{
			public TextBox sync_attribute_Name = new TextBox();
			public string Next;
			public List<string> Log;
			public bool Required;

			public StepPage(string name, List<string> log)
			{
				Name = name;
				Log = log;
				sync_attribute_Name.Name = "sync_attribute_Name";
				Controls.Add(sync_attribute_Name);
			}

			protected override void OnDialogActivated(EventArgs e)
			{
				base.OnDialogActivated(e);
				Log.Add("activated " + Name);
				if (Next != null)
					WizardDialog.SetNextPage(Next);
			}

			protected override void OnValidateInput(CancelEventArgs e)
			{
				Log.Add((WizardDialog.IsGoingBack ? "back from " : "validate ") + Name);
				if (Required && !WizardDialog.IsGoingBack && sync_attribute_Name.Text.Length == 0)
					e.Cancel = true;
				base.OnValidateInput(e);
			}
		}

		[Fact]
		public void WizardWalksItsPages()
		{
			List<string> log = new List<string>();
			using (WizardDialog wizard = new WizardDialog())
			{
				StepPage one = new StepPage("One", log) { Required = true };
				StepPage two = new StepPage("Two", log) { Next = "Four" };
				StepPage three = new StepPage("Three", log);
				StepPage four = new StepPage("Four", log);
				wizard.AddPage(one, "One");
				wizard.AddPage(two, "Two");
				wizard.AddPage(three, "Three");
				wizard.AddPage(four, "Four");
				wizard.PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
				wizard.AcceptPropertyBag = wizard.PropertyBag;
				wizard.Show();
				System.Windows.Forms.Application.DoEvents();

				Assert.Same(one, wizard.CurrentPage);
				Assert.False(wizard.BackButton.Enabled);

				// A page that doesn't validate keeps the wizard where it is.
				wizard.NextButton.PerformClick();
				Assert.Same(one, wizard.CurrentPage);

				one.sync_attribute_Name.Text = "Sample";
				wizard.NextButton.PerformClick();
				Assert.Same(two, wizard.CurrentPage);
				Assert.Equal("Sample", wizard.PropertyBag.GetString("attribute_Name"));

				// Two names Four as its next page, so Three is skipped.
				wizard.NextButton.PerformClick();
				Assert.Same(four, wizard.CurrentPage);
				Assert.False(wizard.NextButton.Enabled);

				wizard.BackButton.PerformClick();
				Assert.Same(two, wizard.CurrentPage);
				wizard.BackButton.PerformClick();
				Assert.Same(one, wizard.CurrentPage);
				Assert.False(wizard.BackButton.Enabled);

				Assert.Equal(new[] { "activated One", "validate One", "validate One", "activated Two", "validate Two",
					"activated Four", "back from Four", "activated Two", "back from Two", "activated One" }, log);
				wizard.Close();
			}
		}

		// A properties editor's live edits are operations: undoing them leaves the document as it
		// was and no longer modified.
		[Fact]
		public void PropertiesEditorUndoPutsBackTheDocumentUnmodified()
		{
			using (PropertiesEditor editor = new PropertiesEditor())
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml("<skin Title=\"Old\"/>");
				editor.Document = doc;
				PropertyBag bag = new PropertyBag(DialogPropertyPath.Delimiter);
				bag[new DialogPropertyPath("attribute_Title")] = "New";
				editor.RunApplyPropertyBagOperation(bag, "Title");
				Assert.Equal("New", doc.DocumentElement.GetAttribute("Title"));
				Assert.Equal(1, editor.Modified);

				editor.OperationManager.Undo();
				Assert.Equal("Old", doc.DocumentElement.GetAttribute("Title"));
				Assert.Equal(0, editor.Modified);
			}
		}
	}
}
