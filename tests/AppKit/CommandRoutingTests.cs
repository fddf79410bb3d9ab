using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	// AppKit's command items on the strips of a program's editor (017's capture editor), as the
	// user meets them.
	public class CommandRoutingTests
	{
		// A capture editor, shown, on a drawing of two shapes.
		internal static CaptureEditor ShownDrawing()
		{
			string path = Path.Combine(Path.GetTempPath(), "strips-" + Guid.NewGuid().ToString("N") + ".mcdraw");
			File.WriteAllText(path, "<fileProperties><ImageOverlay><Shapes><Shape Type=\"Rectangle\" X=\"10\" Y=\"20\" Width=\"100\" Height=\"50\" LineWidth=\"2\">Hi</Shape>"
				+ "<Shape Type=\"Rectangle\" X=\"200\" Y=\"20\" Width=\"40\" Height=\"40\" LineWidth=\"5\"/></Shapes></ImageOverlay></fileProperties>");
			CaptureEditor editor = new CaptureEditor();
			editor.Init();
			Assert.True(editor.Open(new Url(path)));
			editor.Run();
			editor.Show();
			System.Windows.Forms.Application.DoEvents();
			return editor;
		}

		internal static IEnumerable<ToolStripItem> Items(Control c)
		{
			foreach (Control child in c.Controls)
			{
				foreach (ToolStripItem item in child is ToolStrip ? ((ToolStrip)child).Items.Cast<ToolStripItem>() : Enumerable.Empty<ToolStripItem>())
				{
					yield return item;
					if (item is ToolStripDropDownItem)
						foreach (ToolStripItem sub in ((ToolStripDropDownItem)item).DropDownItems)
							yield return sub;
				}
				foreach (ToolStripItem item in Items(child))
					yield return item;
			}
		}

		// A button shows the state its view reports (Group is off until shapes are selected) and
		// runs its command; the Grid drop-down, which no view handles, stays on for its entries; the
		// scale list offers the scales, shows the view's and sets the one chosen; the Effect
		// button's face is the effect drawn last, kept by its command's type name.
		[Fact]
		public void TheCaptureEditorsStripsShowAndRunItsCommands()
		{
			CaptureEditor editor = ShownDrawing();
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			ToolStripItem[] items = Items(editor).ToArray();
			ToolStripItem group = items.Single(i => i.Text == "Group");
			CommandRouter.UpdateUI(group.Owner);
			Assert.False(group.Enabled);
			view.SetSelection(view.Shapes.Cast<Shape>());
			CommandRouter.UpdateUI(group.Owner);
			Assert.True(group.Enabled);
			group.PerformClick();
			Assert.Single(view.Shapes.Cast<Shape>());

			ToolStripComboBox scale = items.OfType<ToolStripComboBox>().Single(i => i.Owner.Name == "StandardBottom");
			CommandRouter.UpdateUI(scale.Owner);
			Assert.True(items.Single(i => i.Text == "Grid").Enabled);
			Assert.Equal("100%", scale.Text);
			scale.SelectedIndex = scale.FindStringExact("200%");
			CommandRouter.UpdateUI(scale.Owner);
			Assert.Equal("200%", scale.Text);

			string effect = view.Registry.GetString("NewWithEffectCommand", null);
			try
			{
				Assert.True(view.OnCommand(new CommandContext(new EditNewRectangleBlurredCommand(), null, null, false)));
				CommandRouter.UpdateUI(group.Owner);
				Assert.IsType<EditNewRectangleBlurredCommand>(items.OfType<SelectCommandToolStripDropDownButton>().Single().Command);
			}
			finally
			{
				view.Registry.Set("NewWithEffectCommand", effect);
			}
			editor.Dispose();
		}
	}
}
