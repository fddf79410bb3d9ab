using System;
using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	public class EditorTests
	{
		// The getting-started pages open their files with the root editor's Open: in an MDI
		// window that is a document editor of its own, not the window's document.
		[Fact]
		public void MdiWindowOpensAFileInAContainedEditor()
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
					Assert.Null(mdi.CurrentUrl);
					Assert.Equal("doc", doc.Document.DocumentElement.Name);
					Assert.Same(mdi, doc.RootEditor);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
