using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	// AppKit's undo steps and copy pasteboard as the program's editors use them.
	public class UndoPasteboardTests
	{
		static void Click(ToolStripItem[] items, string text)
		{
			ToolStripItem item = items.Single(i => i.Text == text);
			CommandRouter.UpdateUI(item.Owner);
			item.PerformClick();
		}

		// Undo takes the step back (the drawing is as it was saved) and makes it redoable; a new
		// edit then leaves nothing to redo.
		[Fact]
		public void ANewEditLeavesNothingToRedo()
		{
			CaptureEditor editor = CommandRoutingTests.ShownDrawing();
			CaptureEditorPaneView view = editor.CaptureEditorPaneView;
			ToolStripItem[] items = CommandRoutingTests.Items(editor).ToArray();
			ToolStripItem redo = items.Single(i => i.Text == "&Redo");
			view.SetSelection(view.Shapes[0]);
			Click(items, "&Delete");
			Click(items, "&Undo");
			Assert.Equal(2, view.Shapes.Count);
			Assert.Equal(0, editor.Modified);
			CommandRouter.UpdateUI(redo.Owner);
			Assert.True(redo.Enabled);
			view.SetSelection(view.Shapes[1]);
			Click(items, "&Delete");
			CommandRouter.UpdateUI(redo.Owner);
			Assert.False(redo.Enabled);
			editor.Dispose();
		}

		// Frames copied in the movie editor (001) reach other programs at once, as their XML; a
		// copy made in another program afterwards replaces them: no frames are left to paste.
		[Fact]
		public void CopiedFramesGoThroughTheSystemClipboard()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
				movie.Load(dir.Url(dir.Movie("M", "A")));
				using (MimicMovieEditor editor = new MimicMovieEditor(movie.Project))
				{
					editor.Open(movie);
					editor.CopyFrames(movie.NormalFrames, Pasteboard.Shared);
					Assert.Contains("Name=\"A\"", Clipboard.GetText());
					Assert.True(Pasteboard.Shared.Contains("MimicFrame"));
					Clipboard.SetText("other");
					Assert.False(Pasteboard.Shared.Contains("MimicFrame"));
				}
			}
		}
	}
}
