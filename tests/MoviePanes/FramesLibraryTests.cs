using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.MimicFramesLibraryViewerKit;
using TELTATRO.MimicMovieExplorerKit;
using TELTATRO.MimicProjectKit;
using Xunit;

namespace Tests
{
	// The frame library's list (007). Its viewer can't be made here (its commands carry WPF
	// images), so only what the list does on its own is run.
	public class FramesLibraryTests
	{
		class Library : LibraryFrameListView
		{
			public Library()
			{
				Size = new Size(400, 3000);
			}

			public bool Copy(CommandContext cc)
			{
				return OnEditFrameCopyCommand(cc);
			}
		}

		class CopyCommand : Command
		{
		}

		[Fact]
		public void CopiedFrameIsTheOneSelectedAtTheCopy()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				Library view = new Library();
				try
				{
					view.Open(MovieExplorerTests.Movie(dir, "<Frames><Frame Name=\"A\"/><Frame Name=\"B\"/></Frames>"));
					view.SetSelection(new Selection(view.Nodes[0]));
					view.Copy(new CommandContext(new CopyCommand(), view, null, false));
					// Another click makes B the library's current frame before the paste.
					view.SetSelection(new Selection(view.Nodes[1]));

					string xml = (string)Pasteboard.Shared.GetData("MimicFrame");
					Assert.StartsWith("<Frame Name=\"A\"", xml);
				}
				finally
				{
					Pasteboard.Shared.Clear();
					MimicFramesLibraryInterchange.CurrentFramesLibraryView = null;
				}
			}
		}
	}
}
