using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MimicGettingStartedKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	// AppKit's dialogs as the program's pages use them: the sync_ controls bound to a property
	// bag, and validation. The forms are shown under xvfb.
	public class DialogTests
	{
		// The properties dialog of two rectangles (as the capture editor's command fills it) shows
		// what they share and leaves blank what differs; OK writes into both only the field
		// changed (no blank, no unchanged value), as one undoable step.
		[Fact]
		public void ShapePropertiesWriteOnlyTheChangedFieldIntoEachShape()
		{
			CaptureEditor editor = CommandRoutingTests.ShownDrawing();
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			view.SetSelection(view.Shapes.Cast<Shape>());
			string[] before = view.Shapes.Cast<Shape>().Select(s => s.XmlSource.OuterXml).ToArray();
			view.DialogSelection = view.Selection;
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				dialog.Caller = view;
				dialog.PropertyBag = new LazyPropertyBag(view.Selection);
				typeof(CaptureEditorPaneView).GetMethod("LoadPropertiesDialog", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(PropertiesDialog), typeof(Selection) }, null)
					.Invoke(view, new object[] { dialog, view.Selection });
				dialog.Show();
				System.Windows.Forms.Application.DoEvents();
				Func<string, NumericUpDown> field = name => (NumericUpDown)dialog.Controls.Find(name, true)[0];
				Assert.Equal("", field("sync_attribute_LineWidth").Text);
				Assert.Equal(20m, field("sync_attribute_Y").Value);
				field("sync_attribute_Y").Value = 30;
				Assert.True(dialog.TryAcceptInput());
				dialog.Close();
			}
			Assert.Equal(before.Select(x => x.Replace("Y=\"20\"", "Y=\"30\"")), view.Shapes.Cast<Shape>().Select(s => s.XmlSource.OuterXml));
			editor.OperationManager.Undo();
			Assert.Equal(before, view.Shapes.Cast<Shape>().Select(s => s.XmlSource.OuterXml));
			editor.Dispose();
		}

		// Closes the message boxes shown while the action runs, and counts them.
		internal static int CloseMessageBoxes(Func<bool> action, out bool result)
		{
			int shown = 0;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
						if (f.GetType().Name.Contains("MessageBox"))
						{
							shown++;
							f.Close();
						}
				};
				timer.Start();
				result = action();
			}
			return shown;
		}

		// The new-collection wizard (012) goes on only with a template chosen: else it says so
		// once and stays on its page.
		[Fact]
		public void NewCollectionWizardNeedsATemplate()
		{
			using (NewProjectWizardDialog wizard = new NewProjectWizardDialog())
			{
				wizard.Show();
				System.Windows.Forms.Application.DoEvents();
				((ListBox)wizard.Controls.Find("sync_attribute_Template", true)[0]).SelectedIndex = -1;
				bool moved;
				Assert.Equal(1, CloseMessageBoxes(wizard.GoNext, out moved));
				Assert.False(moved);
				Assert.IsType<NewProjectTemplateDialogPage>(wizard.CurrentPage);
				wizard.Close();
			}
		}
	}
}
