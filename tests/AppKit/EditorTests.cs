using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	public class EditorTests
	{
		// An MDI window with an xml file open in a contained editor, the document in front.
		static void WithDocument(Action<MdiEditor, Editor> run)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(path, "<doc/>");
			try
			{
				using (MdiEditor mdi = new MdiEditor())
				{
					mdi.Init();
					mdi.Run();
					Editor doc = new Editor();
					Url url = new Url(path);
					url.Tag = doc;
					Assert.True(mdi.Open(url));
					run(mdi, doc);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		// The getting-started pages open their files with the root editor's Open: in an MDI
		// window that is a document editor of its own, not the window's document.
		[Fact]
		public void MdiWindowOpensAFileInAContainedEditor()
		{
			WithDocument((mdi, doc) =>
			{
				Assert.Null(mdi.CurrentUrl);
				Assert.Equal("doc", doc.Document.DocumentElement.Name);
				Assert.Same(mdi, doc.RootEditor);
			});
		}

		// A view in a pane of the window passes the commands it doesn't handle on to the
		// document in front: Undo there undoes the document's step.
		[Fact]
		public void APanesCommandsReachTheDocumentInFront()
		{
			WithDocument((mdi, doc) =>
			{
				Pane pane = mdi.PaneDock.InstallPane(new Pane { Dock = DockStyle.Bottom });
				PaneView view = new PaneView();
				pane.Controls.Add(view);
				Operation op = doc.StartOperation("Edit");
				op.AddChange(new Change());
				op.Run();
				Assert.True(CommandRouter.TryInvoke(view, null, new EditUndoCommand()));
				Assert.Equal(0, doc.Modified);
			});
		}

		// File > Open with a document in front is the window's (its dialog, its open).
		[Fact]
		public void FileOpenWithADocumentInFrontIsTheWindows()
		{
			WithDocument((mdi, doc) =>
			{
				CommandContext cc = new CommandContext(new FileOpenCommand(), null, null, true);
				Assert.True(CommandRouter.Route(mdi, cc));
				Assert.Same(mdi, cc.Handler);
			});
		}
	}
}
