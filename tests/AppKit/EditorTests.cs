using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	public class EditorTests
	{
		static string NewXml()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(path, "<doc/>");
			return path;
		}

		// An MDI window with an xml file open in a contained editor, the document in front.
		static void WithDocument(Action<MdiEditor, Editor> run)
		{
			string path = NewXml();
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

		// A later start hands its files to the program running (here MovieSync's: Mimic's window
		// can't load under Mono); a relative path goes as the absolute one where it was given.
		[Fact]
		public void LaterStartHandsOverRelativePathsMadeAbsolute()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				// The running instance's port, where the program looks for it (TMPDIR).
				File.WriteAllText(Path.Combine(folder, "b3-is-torbetra-mimic-sync.instance"), ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
				ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MovieSync.exe"), "New.mimov");
				info.UseShellExecute = false;
				info.WorkingDirectory = folder;
				info.EnvironmentVariables["TMPDIR"] = folder;
				using (Process p = Process.Start(info))
				{
					var accepted = listener.AcceptTcpClientAsync();
					if (!accepted.Wait(60000))
						p.Kill();
					Assert.True(accepted.IsCompleted, "MovieSync handed nothing over");
					using (TcpClient client = accepted.Result)
					using (StreamReader reader = new StreamReader(client.GetStream()))
						Assert.Equal(Path.Combine(folder, "New.mimov") + "\n", reader.ReadToEnd());
					Assert.True(p.WaitForExit(60000));
				}
			}
			finally
			{
				listener.Stop();
				Directory.Delete(folder, true);
			}
		}

		// Save hands SaveTo a copy of the url that carries the command; the document's own url
		// keeps its Tag (the collection editor's MimicProject, say).
		[Fact]
		public void SaveKeepsTheTagOfTheDocumentsUrl()
		{
			string path = NewXml();
			try
			{
				using (Editor editor = new Editor())
				{
					Url url = new Url(path);
					url.Tag = path;
					Assert.True(editor.Open(url));
					Assert.True(CommandRouter.TryInvoke(editor, editor, new FileSaveCommand()));
					Assert.Same(path, editor.CurrentUrl.Tag);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		// File > Save All saves the changed documents without asking.
		[Fact]
		public void SaveAllSavesTheDocumentsWithoutAsking()
		{
			WithDocument((mdi, doc) =>
			{
				doc.Document.DocumentElement.SetAttribute("saved", "yes");
				doc.Modified = 1;
				bool saved;
				Assert.Equal(0, DialogTests.CloseMessageBoxes(() => CommandRouter.TryInvoke(mdi, mdi, new FileSaveAllCommand()), out saved));
				Assert.True(saved);
				Assert.Contains("saved=\"yes\"", File.ReadAllText(doc.CurrentUrl.ToString()));
			});
		}

		// The Send To button of a tool strip lists where the file can go as it opens.
		[Fact]
		public void SendToButtonListsTheProgramsAsItOpens()
		{
			string path = NewXml();
			try
			{
				using (Editor editor = new Editor())
				using (ToolStrip strip = new ToolStrip())
				{
					Assert.True(editor.Open(new Url(path)));
					ToolStripDropDownButton button = Assert.IsType<ToolStripDropDownButton>(new MenuSendToCommand().AddTo(editor, strip));
					editor.Controls.Add(strip);
					editor.Show();
					button.ShowDropDown();
					Assert.NotEmpty(button.DropDownItems);
					button.HideDropDown();
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
