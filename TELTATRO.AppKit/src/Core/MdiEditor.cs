using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.HelpViewerKit;
using TELTATRO.StartPageKit;

namespace TELTATRO.AppKit
{
	// The main window of a program: documents open in contained editors (tabs in the middle),
	// tools sit in panes around them; one project may be open. One instance runs per
	// Win32Identifier: a second start hands its files to the first and ends.
	public class MdiEditor : Editor
	{
		internal const string ContainedPanePrefix = "_Contained:";

		private List<Editor> mContained = new List<Editor>();
		private string mWin32Identifier;
		private bool mNotifyIconVisibleOnStartup;
		private bool mAutoHideMainTabs = true;
		private NotifyIcon mNotifyIcon;
		private HelpSystem mHelpViewer;
		private bool mLaunched;
		private int mUntitled;

		public override bool IsMdiEditor
		{
			get { return true; }
		}

		public string Win32Identifier
		{
			get { return mWin32Identifier; }
			set { mWin32Identifier = value; }
		}

		public bool NotifyIconVisibleOnStartup
		{
			get { return mNotifyIconVisibleOnStartup; }
			set { mNotifyIconVisibleOnStartup = value; }
		}

		// Hides the document tabs while at most one document is open.
		public bool AutoHideMainTabs
		{
			get { return mAutoHideMainTabs; }
			set { mAutoHideMainTabs = value; }
		}

		public HelpSystem HelpViewer
		{
			get { return mHelpViewer; }
			set { mHelpViewer = value; }
		}

		public bool TryLoadHelpSystem(IUrl url)
		{
			HelpSystem help = new HelpSystem();
			if (!help.Load(url))
			{
				return false;
			}
			help.GetFeedbackSettings();
			mHelpViewer = help;
			return true;
		}

		#region Start

		// A later start of the program hands its files to this one and ends (true).
		internal bool TryHandOver()
		{
			if (mWin32Identifier == null)
			{
				return false;
			}
			return InstanceChannel.TrySend(mWin32Identifier, CommandLineFiles());
		}

		private static string[] CommandLineFiles()
		{
			string[] args = Environment.GetCommandLineArgs();
			List<string> files = new List<string>();
			for (int n = 1; n < args.Length; ++n)
			{
				// A switch starts with - or / (an absolute path on Unix starts with / too). A relative
				// path is made absolute here, in the folder it was given in (not the running one's).
				if (!args[n].StartsWith("-") && (!args[n].StartsWith("/") || File.Exists(args[n])))
				{
					files.Add(Path.GetFullPath(args[n]));
				}
			}
			return files.ToArray();
		}

		public override void Run()
		{
			base.Run();
			mNotifyIcon = new NotifyIcon();
			mNotifyIcon.Icon = Icon;
			mNotifyIcon.Text = Application.Shared.Title;
			mNotifyIcon.ContextMenuStrip = new ContextMenuStrip();
			mNotifyIcon.ContextMenuStrip.Opening += delegate
			{
				mNotifyIcon.ContextMenuStrip.Items.Clear();
				BuildNotifyIconMenu(mNotifyIcon.ContextMenuStrip);
			};
			mNotifyIcon.DoubleClick += delegate
			{
				Show();
				if (WindowState == FormWindowState.Minimized)
				{
					WindowState = FormWindowState.Normal;
				}
				Activate();
			};
			mNotifyIcon.Visible = mNotifyIconVisibleOnStartup;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (mLaunched)
			{
				return;
			}
			mLaunched = true;
			if (mWin32Identifier != null)
			{
				InstanceChannel.TryListen(mWin32Identifier, delegate(string[] files)
				{
					if (!IsDisposed)
					{
						BeginInvoke(new Action<string[]>(OpenRemoteFiles), new object[] { files });
					}
				});
			}
			OnAfterRootEditorLaunched();
		}

		private void OpenRemoteFiles(string[] files)
		{
			if (WindowState == FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Normal;
			}
			Activate();
			foreach (string file in files)
			{
				OpenContainedEditor(new Url(file));
			}
		}

		// The main window is up: the files of the command line are opened (without any, the
		// start-up file).
		protected virtual void OnAfterRootEditorLaunched()
		{
			string[] files = CommandLineFiles();
			foreach (string file in files)
			{
				OpenContainedEditor(new Url(file));
			}
			string startUp = Registry.GetString("StartUpFile", null);
			if (files.Length == 0 && startUp != null && new Url(startUp).DoesFileExist())
			{
				OpenContainedEditor(new Url(startUp));
			}
			UpdateStartPage();
		}

		// Makes the document in front the file opened at start (or no longer).
		protected bool OnFileSetStartUpFileCommand(CommandContext cc)
		{
			Editor editor = ActiveContainedEditor;
			IUrl url = editor != null ? editor.CurrentUrl : null;
			string startUp = Registry.GetString("StartUpFile", null);
			bool isStartUp = url != null && startUp != null && url.EqualsPlain(new Url(startUp));
			if (cc.InUpdate)
			{
				cc.Enabled = url != null && url.DoesFileExist();
				cc.Checked = isStartUp;
				return true;
			}
			if (url == null)
			{
				return false;
			}
			Registry.Set("StartUpFile", isStartUp ? "" : url.ToString());
			return true;
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			WatchCurrentFile();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (mNotifyIcon != null)
			{
				mNotifyIcon.Visible = false;
				mNotifyIcon.Dispose();
				mNotifyIcon = null;
			}
			base.OnFormClosed(e);
		}

		#endregion

		#region Contained editors

		// The document editor in the front tab.
		internal Editor ActiveContainedEditor
		{
			get
			{
				PaneDockPanel dock = PaneDock as PaneDockPanel;
				Pane pane = dock != null ? dock.SelectedPane(DockStyle.Fill) : null;
				Editor editor = pane != null ? pane.View as Editor : null;
				return editor != null && mContained.Contains(editor) ? editor : null;
			}
		}

		// Without a focused view, commands go to the document in front.
		public override IResponder GetFirstResponder()
		{
			IResponder r = base.GetFirstResponder();
			Editor active = ActiveContainedEditor;
			return r == this && active != null ? active.GetFirstResponder() : r;
		}

		public Editor FindActiveContainedEditor(Type type)
		{
			Editor editor = ActiveContainedEditor;
			return editor != null && type.IsInstanceOfType(editor) ? editor : null;
		}

		// Another url in its place (e.g. a converted file), or null when the url was handled here.
		protected virtual IUrl OpenConvertedUrl(IUrl url)
		{
			return url;
		}

		// The editor for the url; null when the program has none (the system then opens the file).
		// An editor made by its caller comes as the url's tag (an embedded object's editor).
		protected virtual Editor NewContainedEditor(IUrl url)
		{
			return url.Tag as Editor;
		}

		public override bool OpenContainedEditor(IUrl url)
		{
			url = OpenConvertedUrl(url);
			if (url == null)
			{
				return true;
			}
			foreach (Editor e in mContained)
			{
				IUrl current = e.CurrentUrl;
				if (current != null && (current.Equals(url) || (url.Tag != null && current.Tag == url.Tag)))
				{
					e.BringEditorToFront();
					return true;
				}
			}
			Editor editor = NewContainedEditor(url);
			if (editor == null)
			{
				if (url.DoesFileExist() || url.DoesDirectoryExist())
				{
					return UA.TrySendFile("default", url);
				}
				UA.ReportException(string.Format("Cannot open {0}.", url.ToUIString()));
				return false;
			}
			editor.StartUpUrl = url;
			mContained.Add(editor);
			AddSubEditor(editor);
			Pane pane = new Pane();
			pane.Name = ContainedPanePrefix + mContained.Count + ":" + url;
			pane.Dock = DockStyle.Fill;
			pane.PaneStyle = PaneStyle.None;
			pane.Title = url.Name;
			pane.Image = editor.SmallTypeImage;
			PaneDock.InstallPane(pane);
			editor.PreInitEmbedded();
			pane.SetView(editor);
			editor.Init();
			editor.Run();
			if (editor.CurrentUrl == null)
			{
				editor.TryClose();
				return false;
			}
			pane.BringPaneToFrontAndFocus();
			UpdateMainTabs();
			if (url.DoesFileExist())
			{
				AddRecentFile(url);
			}
			return true;
		}

		private void UpdateMainTabs()
		{
			PaneDockPanel dock = PaneDock as PaneDockPanel;
			if (dock != null)
			{
				dock.SetFillTabsVisible(!mAutoHideMainTabs || dock.CountPanes(DockStyle.Fill) > 1);
			}
		}

		public override void RemoveSubEditor(Editor editor)
		{
			base.RemoveSubEditor(editor);
			mContained.Remove(editor);
			if (!IsDisposed)
			{
				BeginInvoke(new MethodInvoker(UpdateMainTabs));
			}
		}

		// Closes the documents as part of a larger close (the project's): a document does not ask
		// on its own whether to close (WithinClosing), nor again about its changes, which the
		// callers asked about first (SaveDirtyContainedEditors); false when one was kept open.
		public virtual bool CloseAllContainedEditors(Editor except)
		{
			mWithinClosing++;
			try
			{
				foreach (Editor e in mContained.ToArray())
				{
					if (e != except)
					{
						e.PerformCloseWithoutPrompt();
						if (e.Aborted)
						{
							return false;
						}
					}
				}
			}
			finally
			{
				mWithinClosing--;
			}
			return true;
		}

		// Asks for each changed document whether to save it; false on Cancel or a failed save.
		public override bool SaveDirtyContainedEditors()
		{
			foreach (Editor e in mContained.ToArray())
			{
				if (!e.HasChangesToSave() || !e.CanSave)
				{
					continue;
				}
				e.BringEditorToFront();
				DialogResult r = e.SaveBeforeOpen();
				if (r == DialogResult.Cancel || (r == DialogResult.Yes && !e.Save()))
				{
					return false;
				}
			}
			return true;
		}

		// A name for a new document that is neither on disk nor open.
		public IUrl GetNextUntitledContainedUrl(string extension)
		{
			while (true)
			{
				++mUntitled;
				IUrl url = Url.UserDocumentsPath.AddFile("Untitled" + mUntitled, extension);
				bool open = false;
				foreach (Editor e in mContained)
				{
					open |= e.CurrentUrl != null && e.CurrentUrl.Equals(url);
				}
				if (!open && !url.DoesFileExist())
				{
					return url;
				}
			}
		}

		public override void OnFileSystemChangedOutside(FileSystemEventArgs e)
		{
			base.OnFileSystemChangedOutside(e);
			foreach (Editor editor in mContained.ToArray())
			{
				editor.OnFileSystemChangedOutside(e);
			}
		}

		public override void OnFileRenamedOutside(RenamedEventArgs e)
		{
			base.OnFileRenamedOutside(e);
			foreach (Editor editor in mContained.ToArray())
			{
				editor.OnFileRenamedOutside(e);
			}
		}

		public override void OnMainThreadFileSetEvent(FileSetEventArgs e)
		{
			base.OnMainThreadFileSetEvent(e);
			foreach (Editor editor in mContained.ToArray())
			{
				editor.OnMainThreadFileSetEvent(e);
			}
		}

		#endregion

		#region Project

		// Closes the open project; overrides let go of it.
		protected virtual void CloseProject()
		{
			OperationManager.Clear();
			NotifyProjectClosed(this);
			UpdateStartPage();
		}

		// Tells the views that show the project (IProjectClosedEventSink) that it is closed.
		private void NotifyProjectClosed(Control c)
		{
			foreach (Control child in c.Controls)
			{
				IProjectClosedEventSink sink = child as IProjectClosedEventSink;
				if (sink != null)
				{
					sink.OnProjectClosed(this);
				}
				NotifyProjectClosed(child);
			}
		}

		public override bool CloseCurrentProject()
		{
			if (!SaveDirtyContainedEditors() || !CloseAllContainedEditors(null))
			{
				return false;
			}
			CloseProject();
			return true;
		}

		protected bool OnFileCloseProjectCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = GetCurrentProject() != null;
				return true;
			}
			cc.Aborted = !CloseCurrentProject();
			return true;
		}

		private Registry GetRecentProjectsRegistry()
		{
			return new Registry(Registry, "RecentProjects");
		}

		public void AddRecentProject(IUrl url)
		{
			using (Registry registry = GetRecentProjectsRegistry())
			{
				registry.SetList(AddToRecentList(registry.GetStringList(), url));
			}
			UpdateStartPage();
		}

		public UrlList GetRecentProjects()
		{
			using (Registry registry = GetRecentProjectsRegistry())
			{
				return ToUrlList(registry.GetStringList());
			}
		}

		public void SetRecentProjects(UrlList urls)
		{
			using (Registry registry = GetRecentProjectsRegistry())
			{
				registry.SetList(ToStringList(urls));
			}
			UpdateStartPage();
		}

		protected bool OnMenuRecentProjectsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanOpenFiles;
				return true;
			}
			return true;
		}

		protected bool OnFileOpenRecentProjectCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				UrlList urls = GetRecentProjects();
				cc.Enabled = CanOpenFiles && (cc.Argument is IUrl || urls.Count > 0);
				if (cc.LoadNewItems && !(cc.Argument is IUrl))
				{
					cc.Items = NewUrlItems(urls);
				}
				return true;
			}
			IUrl url = cc.Argument as IUrl;
			if (url == null)
			{
				return false;
			}
			cc.Failed = !OpenContainedEditor(url);
			return true;
		}

		#endregion

		#region Start page and panes

		// The files the start page lists besides the recent projects: the recent files.
		protected virtual UrlList GetStartPageUrls()
		{
			UrlList urls = new UrlList();
			foreach (IUrl url in GetRecentFiles())
			{
				if (url.DoesFileExist())
				{
					urls.Add(url);
				}
			}
			return urls;
		}

		protected virtual IPaneView NewStartPaneView(Pane pane)
		{
			pane.Title = "Start Page";
			StartPage startPage = new StartPage();
			UrlList urls = new UrlList(GetRecentProjects());
			urls.AddRange(GetStartPageUrls());
			startPage.StartPageView.LoadRecentList(urls);
			return startPage;
		}

		// Refreshes the start page after the recent lists or the project changed.
		protected virtual void UpdateStartPage()
		{
			IStartPage page = FindPaneView("StartPage") as IStartPage;
			if (page != null)
			{
				UrlList urls = new UrlList(GetRecentProjects());
				urls.AddRange(GetStartPageUrls());
				page.StartPageView.LoadRecentList(urls);
			}
		}

		protected override IPaneView NewPaneView(Pane pane)
		{
			if (pane.Name == "StartPage")
			{
				return NewStartPaneView(pane);
			}
			if (pane.Name == "Output")
			{
				pane.Title = "Output";
				return new OutputPaneView(ExecContext.Console as OutputConsole);
			}
			return base.NewPaneView(pane);
		}

		private bool OpenPane(CommandContext cc, string name, DockStyle dock)
		{
			Pane pane = PaneDock != null ? PaneDock.FindPane(name) : null;
			if (cc.InUpdate)
			{
				cc.Enabled = PaneDock != null && CanChangeUI;
				cc.Checked = pane != null;
				return true;
			}
			if (pane == null)
			{
				pane = new Pane();
				pane.Name = name;
				pane.Dock = dock;
				pane.Height = 150;
				PaneDock.InstallPane(pane);
				LoadPaneView(pane);
			}
			pane.BringPaneToFrontAndFocus();
			return true;
		}

		protected bool OnViewOpenStartPageCommand(CommandContext cc)
		{
			return OpenPane(cc, "StartPage", DockStyle.Fill);
		}

		// The log of the jobs of the program.
		protected bool OnViewOpenOutputCommand(CommandContext cc)
		{
			return OpenPane(cc, "Output", DockStyle.Bottom);
		}

		#endregion

		#region Menus and tool strips

		protected override void BuildMainMenu(MenuStrip menu)
		{
			BuildFileMenu(menu);
			BuildEditMenu(menu);
			BuildViewMenu(menu);
			BuildToolsMenu(menu);
			BuildWindowMenu(menu);
			BuildDebugMenu(menu);
			BuildHelpMenu(menu);
		}

		protected void BuildWindowMenu(MenuStrip menu)
		{
			BuildWindowMenuItems(AddMenu(menu, "&Window"));
		}

		// The open documents; the chosen one comes to the front.
		protected virtual void BuildWindowMenuItems(ToolStripMenuItem menu)
		{
			menu.DropDownItems.Add(new ToolStripMenuItem("(no documents)") { Enabled = false });
			menu.DropDownOpening += delegate
			{
				menu.DropDownItems.Clear();
				Editor active = ActiveContainedEditor;
				foreach (Editor e in mContained)
				{
					Editor editor = e;
					ToolStripMenuItem item = new ToolStripMenuItem(editor.ComputeTitle());
					item.Checked = editor == active;
					item.Click += delegate { editor.BringEditorToFront(); };
					menu.DropDownItems.Add(item);
				}
				if (menu.DropDownItems.Count == 0)
				{
					menu.DropDownItems.Add(new ToolStripMenuItem("(no documents)") { Enabled = false });
				}
			};
		}

		protected override void BuildFileMenuItems(ToolStripMenuItem menu)
		{
			new FileOpenCommand().AddTo(this, menu);
			if (Application.Shared.ReleaseStatus != ReleaseStatus.Frozen)
			{
				BuildMainTestFoldersMenu(menu);
			}
			Command.AddSeparatorTo(menu);
			new FileSaveCommand().AddTo(this, menu);
			new FileSaveAsCommand().AddTo(this, menu);
			new FileSaveAllCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new FileCloseCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			ToolStripMenuItem recent = new MenuRecentFilesCommand().AddMenuTo(this, menu);
			new ToolsManageRecentFilesCommand().AddTo(this, recent);
			Command.AddSeparatorTo(recent);
			new FileOpenRecentFileCommand().AddTo(this, recent);
			Command.AddSeparatorTo(menu);
			new FileExitCommand().AddTo(this, menu);
		}

		protected override void BuildHelpMenuItems(ToolStripMenuItem menu)
		{
			new HelpContentsCommand().AddTo(this, menu);
			new HelpBrowseVideoTutorialsCommand().AddTo(this, menu);
			new HelpGotoUserForumsCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new HelpAboutCommand().AddTo(this, menu);
		}

		// The menu of the notify icon (tray).
		public virtual void BuildNotifyIconMenu(ContextMenuStrip strip)
		{
			new WindowRestoreCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new FileExitCommand().AddTo(this, strip);
		}

		#endregion

		#region Help and debug

		protected bool OnHelpBrowseVideoTutorialsCommand(CommandContext cc)
		{
			return OpenHelpUrl(cc, mHelpViewer != null ? mHelpViewer.VideoTutorialsUrl : null);
		}

		protected bool OnHelpGotoUserForumsCommand(CommandContext cc)
		{
			return OpenHelpUrl(cc, mHelpViewer != null ? mHelpViewer.ForumsUrl : null);
		}

		protected bool OnMenuPdfGuidesCommand(CommandContext cc)
		{
			return OpenHelpUrl(cc, mHelpViewer != null ? mHelpViewer.PdfGuidesUrl : null);
		}

		private bool OpenHelpUrl(CommandContext cc, IUrl url)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = url != null;
				return true;
			}
			if (url == null)
			{
				return false;
			}
			cc.Failed = !UA.TrySendFile("default", url);
			return true;
		}

		// Writes a report of the program, the machine, the last error and the output log, and
		// opens it for the user to send.
		protected bool OnDebugReportBugCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(Application.Shared.Title + " " + GlobalVariables.ProgramVersion);
			sb.AppendLine("OS: " + Environment.OSVersion + ", CLR " + Environment.Version);
			sb.AppendLine("Document: " + (ActiveContainedEditor != null && ActiveContainedEditor.CurrentUrl != null ? ActiveContainedEditor.CurrentUrl.ToUIString() : "(none)"));
			if (ExecContext.LastException != null)
			{
				sb.AppendLine("Last error: " + ExecContext.LastException);
			}
			OutputConsole console = ExecContext.Console as OutputConsole;
			if (console != null)
			{
				sb.AppendLine().AppendLine("Output:").Append(console.Text);
			}
			IUrl report = Url.GenerateTemporary(Url.ApplicationTempPath, "BugReport", "txt");
			File.WriteAllText(report.ToFileSystemPath(), sb.ToString());
			cc.Failed = !UA.TrySendFile("default", report);
			return true;
		}

		#endregion
	}
}
