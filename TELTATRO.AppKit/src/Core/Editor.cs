using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// An editor of one document. It is a window of its own (root), or it sits inside another
	// editor: as a pane, as a contained document of an MDI editor, or as a component of a dialog.
	// Start: constructor (capabilities), PreInitAsComponent when embedded, Init (views), Run
	// (menus, tool strips, panes, then StartUpUrl is opened).
	public partial class Editor : Form, IResponder, IPaneView, IOperationOriginator
	{
		private IUrl mCurrentUrl;
		private IUrl mOldCurrentUrl;
		private IUrl mStartUpUrl;
		private DateTime mOpenTime;
		private int mModified;
		private bool mReadOnly;
		private bool mModal;
		private bool mAborted;
		internal int mWithinClosing;
		private bool mIsComponent;
		private bool mRunning;
		private Editor mOwnerEditor;
		private List<Editor> mSubEditors = new List<Editor>();
		private List<IResponderController> mResponderControllers = new List<IResponderController>();
		private OperationManager mOperationManager;
		private UserAssistent mUA;
		private ExecContext mExecContext;
		private Registry mRegistry;
		private Panel mEditorBody;
		private string mHelpSystemCSHID;
		private string mPresetTitle;
		private Image mSmallImage;
		private Image mSmallTypeImage;
		private bool mHideExtension;

		private bool mCanOpenFiles = true;
		private bool mCanSave = true;
		private bool mCanSaveAs = true;
		private bool mCanSaveTo = true;
		private bool mCanReload = true;
		private bool mCanAutoReload = true;
		private bool mCanPrint;
		private bool mCanPrintPageSetup;
		private bool mCanPrintPreview;
		private bool mCanUsePanes = true;
		private bool mCanUseMenuStrip = true;
		private bool mCanUseToolStrips = true;
		private bool mCanUseStatusBar = true;
		private bool mCanUseRibbons;
		private bool mCanChangeUI = true;
		private bool mSupportsTopToolStrip = true;
		private bool mSupportsBottomToolStrip;
		private bool mSupportsBackupsFolder = true;

		private StringList mTestFolders = new StringList();
		private string mTestFolderPattern = "*.test";
		private string mTestFilePattern = "*.*";

		private int mErrorCount;
		private int mWarningCount;
		private string mCurrentWarning;
		private string mCurrentLongWarning;

		public Editor()
		{
			mEditorBody = new Panel();
			mEditorBody.Dock = DockStyle.Fill;
			Controls.Add(mEditorBody);
			KeyPreview = true;
			StartPosition = FormStartPosition.WindowsDefaultLocation;
		}

		#region State

		public IUrl CurrentUrl
		{
			get { return mCurrentUrl; }
			set
			{
				mCurrentUrl = value;
				UpdateTitle();
			}
		}

		// The url before the last rename or Save As.
		public IUrl OldCurrentUrl
		{
			get { return mOldCurrentUrl; }
		}

		// The url that Run opens.
		public IUrl StartUpUrl
		{
			get { return mStartUpUrl; }
			set { mStartUpUrl = value; }
		}

		// The folder relative links of the document are taken from.
		public IUrl BaseUrl
		{
			get
			{
				IUrl url = CurrentDisplayUrl;
				return url != null && !url.IsEmpty ? url.ToFolder() : null;
			}
		}

		// The url shown for the document; an editor without a file of its own shows its owner's.
		public IUrl CurrentDisplayUrl
		{
			get
			{
				if ((mCurrentUrl == null || mCurrentUrl.IsEmpty) && mOwnerEditor != null)
				{
					return mOwnerEditor.CurrentDisplayUrl;
				}
				return mCurrentUrl;
			}
		}

		public DateTime OpenTime
		{
			get { return mOpenTime; }
			set { mOpenTime = value; }
		}

		// A count of unsaved changes (operations done less those undone); 0 is clean.
		public int Modified
		{
			get { return mModified; }
			set
			{
				mModified = value;
				UpdateTitle();
			}
		}

		public bool ReadOnly
		{
			get { return mReadOnly; }
			set { mReadOnly = value; }
		}

		// Runs as a dialog (RunModalEditor): OK and Cancel instead of the file commands.
		public new bool Modal
		{
			get { return mModal; }
			set { mModal = value; }
		}

		// Set when a close (or another step the editor was asked to do) was refused.
		public bool Aborted
		{
			get { return mAborted; }
			set { mAborted = value; }
		}

		// Nonzero while the editor closes its sub editors.
		public int WithinClosing
		{
			get { return mWithinClosing; }
		}

		public bool IsComponent
		{
			get { return mIsComponent; }
		}

		public virtual bool IsMdiEditor
		{
			get { return false; }
		}

		public string HelpSystemCSHID
		{
			get { return mHelpSystemCSHID; }
			set { mHelpSystemCSHID = value; }
		}

		public Panel EditorBody
		{
			get { return mEditorBody; }
		}

		public virtual string TypeLabel
		{
			get { return null; }
		}

		// The key of the editor's settings below the program's.
		public virtual string RegistryRoot
		{
			get { return GetType().Name; }
		}

		public virtual Registry Registry
		{
			get
			{
				if (mRegistry == null)
				{
					mRegistry = new Registry(Registry.Shared, RegistryRoot);
				}
				return mRegistry;
			}
		}

		public virtual UserAssistent UA
		{
			get
			{
				if (mUA == null)
				{
					mUA = new UserAssistent(this);
				}
				return mUA;
			}
		}

		public ExecContext ExecContext
		{
			get
			{
				if (mExecContext == null)
				{
					mExecContext = mOwnerEditor != null ? mOwnerEditor.ExecContext : new ExecContext(new OutputConsole(this));
				}
				return mExecContext;
			}
		}

		public virtual OperationManager OperationManager
		{
			get
			{
				if (mOperationManager == null)
				{
					mOperationManager = new OperationManager(this);
				}
				return mOperationManager;
			}
			set { mOperationManager = value; }
		}

		public List<IResponderController> ResponderControllers
		{
			get { return mResponderControllers; }
		}

		#endregion

		// Folders of test files listed in File > Test Folders (builds that are not frozen).
		public StringList TestFolders
		{
			get { return mTestFolders; }
			set { mTestFolders = value; }
		}

		public string TestFolderPattern
		{
			get { return mTestFolderPattern; }
			set { mTestFolderPattern = value; }
		}

		public string TestFilePattern
		{
			get { return mTestFilePattern; }
			set { mTestFilePattern = value; }
		}

		// The pane the editor is shown in; null for a window of its own.
		public Pane Pane
		{
			get { return Parent as Pane; }
		}

		// File facts for "prop" paths (name, type, location, modified, created, readonly, size).
		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			IUrl url = mCurrentUrl;
			if (path.TryGetAt(0) != "prop" || url == null || url.IsEmpty)
			{
				return defaultValue;
			}
			string file = url.ToFileSystemPath();
			switch (path.TryGetAt(1))
			{
				case "name": return url.Name;
				case "type": return TypeLabel ?? url.Extension;
				case "location": return url.ToFolder().ToUIString();
				case "modified": return File.Exists(file) ? File.GetLastWriteTime(file).ToString() : defaultValue;
				case "created": return File.Exists(file) ? File.GetCreationTime(file).ToString() : defaultValue;
				case "readonly": return File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0;
				case "size": return File.Exists(file) ? new FileInfo(file).Length : defaultValue;
			}
			return defaultValue;
		}

		#region Capabilities

		public bool CanOpenFiles { get { return mCanOpenFiles; } set { mCanOpenFiles = value; } }
		public bool CanSave { get { return mCanSave; } set { mCanSave = value; } }
		public bool CanSaveAs { get { return mCanSaveAs; } set { mCanSaveAs = value; } }
		public bool CanSaveTo { get { return mCanSaveTo; } set { mCanSaveTo = value; } }
		public bool CanReload { get { return mCanReload; } set { mCanReload = value; } }
		public bool CanAutoReload { get { return mCanAutoReload; } set { mCanAutoReload = value; } }
		public bool CanPrint { get { return mCanPrint; } set { mCanPrint = value; } }
		public bool CanPrintPageSetup { get { return mCanPrintPageSetup; } set { mCanPrintPageSetup = value; } }
		public bool CanPrintPreview { get { return mCanPrintPreview; } set { mCanPrintPreview = value; } }
		public bool CanUsePanes { get { return mCanUsePanes; } set { mCanUsePanes = value; } }
		public bool CanUseMenuStrip { get { return mCanUseMenuStrip; } set { mCanUseMenuStrip = value; } }
		public bool CanUseToolStrips { get { return mCanUseToolStrips; } set { mCanUseToolStrips = value; } }
		public bool CanUseStatusBar { get { return mCanUseStatusBar; } set { mCanUseStatusBar = value; } }
		// No ribbon is built (the WPF ribbon does not run here); the menus and tool strips are used.
		public bool CanUseRibbons { get { return mCanUseRibbons; } set { mCanUseRibbons = value; } }
		// Whether panes and tool strips may be opened and closed.
		public bool CanChangeUI { get { return mCanChangeUI; } set { mCanChangeUI = value; } }
		public bool SupportsTopToolStrip { get { return mSupportsTopToolStrip; } set { mSupportsTopToolStrip = value; } }
		public bool SupportsBottomToolStrip { get { return mSupportsBottomToolStrip; } set { mSupportsBottomToolStrip = value; } }
		// Whether a save first copies the old file into the program's Backups folder.
		public bool SupportsBackupsFolder { get { return mSupportsBackupsFolder; } set { mSupportsBackupsFolder = value; } }
		public bool HideExtension { get { return mHideExtension; } set { mHideExtension = value; } }

		// An editor inside another one has no menu bar, status bar or panes of its own.
		protected virtual void InitEmbeddedCapabilities()
		{
			CanUseMenuStrip = false;
			CanUseStatusBar = false;
			CanUsePanes = false;
		}

		// Called by Run before the user interface is built: the last word on the capabilities.
		protected virtual void PostInitCapabilities()
		{
		}

		#endregion

		#region Start

		// Turns the editor into a control inside another window; call before Init.
		public void PreInitAsComponent()
		{
			mIsComponent = true;
			PreInitEmbedded();
		}

		internal void PreInitEmbedded()
		{
			TopLevel = false;
			FormBorderStyle = FormBorderStyle.None;
			Dock = DockStyle.Fill;
			InitEmbeddedCapabilities();
		}

		// Makes the views of the editor; overrides call the base first.
		public virtual void Init()
		{
			if (mOwnerEditor == null && !mIsComponent)
			{
				LoadSettings();
			}
		}

		// Builds menus, tool strips, status bar and panes, then opens StartUpUrl.
		public virtual void Run()
		{
			if (mRunning)
			{
				return;
			}
			mRunning = true;
			PostInitCapabilities();
			SuspendLayout();
			BuildUserInterface();
			ResumeLayout(true);
			if (mStartUpUrl != null)
			{
				Open(mStartUpUrl);
			}
			UpdateTitle();
			if (!TopLevel)
			{
				Visible = true;
			}
		}

		protected virtual void LoadSettings()
		{
			string bounds = Registry.GetString("WindowBounds", null);
			if (bounds != null)
			{
				Rectangle r = GraphicsHelper.ParseRectangle(bounds);
				if (r.Width > 0 && r.Height > 0 && SystemInformation.VirtualScreen.IntersectsWith(r))
				{
					StartPosition = FormStartPosition.Manual;
					Bounds = r;
				}
			}
			if (Registry.GetBool("WindowMaximized", false))
			{
				WindowState = FormWindowState.Maximized;
			}
		}

		protected virtual void SaveSettings()
		{
			Rectangle r = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
			Registry.Set("WindowBounds", GraphicsHelper.FormatRectangle(r));
			Registry.Set("WindowMaximized", WindowState == FormWindowState.Maximized);
		}

		#endregion

		#region Title and warnings

		// Set for editors whose title is not their file name.
		public string PresetTitle
		{
			get { return mPresetTitle; }
			set
			{
				mPresetTitle = value;
				UpdateTitle();
			}
		}

		public Image SmallImage
		{
			get { return mSmallImage; }
			set { mSmallImage = value; }
		}

		public Image SmallTypeImage
		{
			get { return mSmallTypeImage; }
			set { mSmallTypeImage = value; }
		}

		// The file part of the title.
		public virtual string ComputeTitleFile()
		{
			if (mPresetTitle != null)
			{
				return mPresetTitle;
			}
			IUrl url = CurrentDisplayUrl;
			if (url == null || url.IsEmpty)
			{
				return "Untitled";
			}
			if (url.Title != null)
			{
				return url.Title;
			}
			return mHideExtension ? url.NameWithoutExtension : url.Name;
		}

		public virtual string ComputeTitle()
		{
			string title = ComputeTitleFile();
			if (mModified != 0)
			{
				title += "*";
			}
			if (mReadOnly)
			{
				title += " (Read-only)";
			}
			return title;
		}

		internal void UpdateTitle()
		{
			string title = ComputeTitle();
			if (TopLevel && mOwnerEditor == null && !mIsComponent && Application.Shared.Title != null && !Modal)
			{
				title = title + " - " + Application.Shared.Title;
			}
			Text = title;
			Pane pane = Parent as Pane;
			if (pane != null && pane.Name != null && pane.Name.StartsWith(MdiEditor.ContainedPanePrefix))
			{
				pane.Title = ComputeTitle();
			}
		}

		public int ErrorCount
		{
			get { return mErrorCount; }
			set { mErrorCount = value; }
		}

		public int WarningCount
		{
			get { return mWarningCount; }
			set { mWarningCount = value; }
		}

		// A short text of the issues of the document (tool strip), and a longer one (its tip).
		public string CurrentWarning
		{
			get { return mCurrentWarning; }
			set { mCurrentWarning = value; }
		}

		public string CurrentLongWarning
		{
			get { return mCurrentLongWarning; }
			set { mCurrentLongWarning = value; }
		}

		// Recounts the issues; overrides call the base first.
		public virtual void ComputeCurrentWarning()
		{
			mErrorCount = 0;
			mWarningCount = 0;
			mCurrentWarning = null;
			mCurrentLongWarning = null;
		}

		public void SetStatus(string text)
		{
			Editor root = RootEditor;
			if (root.mStatusLabel != null)
			{
				root.mStatusLabel.Text = text;
			}
		}

		#endregion

		#region Sub editors

		// The editor this one sits in (pane, contained document, owned editor); null for the root.
		public Editor OwnerEditor
		{
			get { return mOwnerEditor; }
			set { mOwnerEditor = value; }
		}

		public Editor RootEditor
		{
			get
			{
				Editor e = this;
				while (e.mOwnerEditor != null)
				{
					e = e.mOwnerEditor;
				}
				return e;
			}
		}

		internal List<Editor> SubEditors
		{
			get { return mSubEditors; }
		}

		internal void AddSubEditor(Editor editor)
		{
			// An editor opened for another editor's object (embedded shapes) keeps that owner.
			if (editor.mOwnerEditor == null)
			{
				editor.mOwnerEditor = this;
			}
			if (!mSubEditors.Contains(editor))
			{
				mSubEditors.Add(editor);
			}
		}

		public virtual void RemoveSubEditor(Editor editor)
		{
			mSubEditors.Remove(editor);
		}

		public void MinimizeWindow()
		{
			WindowState = FormWindowState.Minimized;
		}

		public void SetWindowState(FormWindowState state)
		{
			WindowState = state;
			if (state != FormWindowState.Minimized)
			{
				Activate();
			}
		}

		// Saves the sub editor of the url if it has changes; false when that save failed.
		public bool TrySaveDirtyContainedEditor(IUrl url)
		{
			foreach (Editor e in mSubEditors.ToArray())
			{
				if (e.mCurrentUrl != null && e.mCurrentUrl.Equals(url) && e.HasChangesToSave() && e.CanSave)
				{
					return e.Save();
				}
			}
			return true;
		}

		// Shows the editor: its pane or tab comes to the front, its window is activated.
		public void BringEditorToFront()
		{
			Pane pane = Parent as Pane;
			if (pane != null)
			{
				pane.BringPaneToFrontAndFocus();
				return;
			}
			if (TopLevel)
			{
				if (WindowState == FormWindowState.Minimized)
				{
					WindowState = FormWindowState.Normal;
				}
				Activate();
			}
			SelectPrimary();
		}

		// A window of its own gives the focus to its main view once shown, so that the commands of
		// its menus and tool strips reach that view first.
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// An editor in a pane is shown before its Init makes its views.
			if (TopLevel)
				SelectPrimary();
		}

		// Gives the focus to the main view.
		public virtual void SelectPrimary()
		{
			Control c = FindMainView() as Control;
			if (c != null)
			{
				c.Focus();
			}
		}

		// Opens the url in a contained editor of the root editor.
		public virtual bool OpenContainedEditor(IUrl url)
		{
			Editor root = RootEditor;
			if (root != this)
			{
				return root.OpenContainedEditor(url);
			}
			return Open(url);
		}

		// The contained editor whose Tag is the object its opener gave it (an embedded object's).
		public Editor FindContainedEditorByTag(object tag)
		{
			foreach (Editor e in RootEditor.mSubEditors)
			{
				if (tag != null && e.Tag == tag)
				{
					return e;
				}
			}
			return null;
		}

		public bool CloseContainedEditorWithTag(object tag)
		{
			Editor e = FindContainedEditorByTag(tag);
			return e == null || e.TryClose();
		}

		// Called when an editor owned by this one (e.g. an embedded object's) saves: the owner
		// takes the edited content.
		public virtual void SaveOwnedEditor(Editor e)
		{
		}

		// Saves every changed sub editor; false when one could not be saved.
		public virtual bool SaveDirtyContainedEditors()
		{
			foreach (Editor e in mSubEditors.ToArray())
			{
				if (e.HasChangesToSave() && e.CanSave && !e.Save())
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		#region Projects

		public virtual IProject GetCurrentProject()
		{
			Editor root = RootEditor;
			return root != this ? root.GetCurrentProject() : null;
		}

		// Closes the project of the root editor; false when the user kept it.
		public virtual bool CloseCurrentProject()
		{
			Editor root = RootEditor;
			return root != this ? root.CloseCurrentProject() : true;
		}

		public virtual IUrl ResourcesRoot
		{
			get { return null; }
		}

		#endregion

		#region Responder

		public virtual IResponder GetFirstResponder()
		{
			Control c = ActiveControl;
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null)
			{
				c = ((ContainerControl)c).ActiveControl;
			}
			if (c != null)
			{
				IResponder r = CommandRouter.FindResponder(c);
				if (r != null && r != this)
				{
					Editor e = r as Editor;
					return e != null ? e.GetFirstResponder() : r;
				}
			}
			IResponder main = FindMainView() as IResponder;
			if (main != null && main != this)
			{
				return main;
			}
			return this;
		}

		public virtual IResponder GetNextResponder()
		{
			return mOwnerEditor;
		}

		// Runs the handler On<CommandClassName>(CommandContext) of the editor, else asks its
		// responder controllers.
		public virtual bool OnCommand(CommandContext cc)
		{
			if (CommandHandlers.TryInvoke(this, cc))
			{
				return true;
			}
			foreach (IResponderController controller in mResponderControllers)
			{
				if (controller.OnCommand(cc))
				{
					return true;
				}
			}
			return false;
		}

		// Refreshes the items of the tool strips now from the state their commands report.
		public virtual void UpdateUI()
		{
			foreach (ToolStrip strip in mToolStrips.Values)
			{
				if (strip.Visible)
				{
					CommandRouter.UpdateUI(strip);
				}
			}
			foreach (Editor e in mSubEditors)
			{
				if (e.Visible)
				{
					e.UpdateUI();
				}
			}
		}

		// Ends in-place editing, tips and other passing states before a command runs.
		public virtual void ClearUI()
		{
			EndEditing();
		}

		public virtual void EndEditing()
		{
		}

		// The find-and-replace target of the editor, if it has one.
		public virtual IFindAndReplaceable GetFindAndReplaceable()
		{
			return null;
		}

		// Runs the command on the editor's main thread; false when nobody handled it.
		public bool TryInvokeInMainThread(IResponder target, object sender, Command command)
		{
			if (InvokeRequired)
			{
				return (bool)Invoke(new Func<IResponder, object, Command, bool>(TryInvokeInMainThread), target, sender, command);
			}
			return CommandRouter.TryInvoke(target, sender, command);
		}

		#endregion

		#region Operations

		public virtual Operation StartOperation(string name)
		{
			Operation op = OperationManager.StartOperation(name);
			op.Originator = this;
			return op;
		}

		public virtual void OnBeforeDoOperation(Operation op)
		{
		}

		public virtual void OnAfterDoOperation(Operation op)
		{
		}

		public virtual void OnBeforeUndoOperation(Operation op)
		{
		}

		public virtual void OnAfterUndoOperation(Operation op)
		{
		}

		// Adds the changes that apply the properties of the bag to what the editor edits.
		public virtual void AddPropertyBagChanges(Operation op, PropertyBag bag)
		{
		}

		// Applies properties of the file (as opposed to the selection) as one undoable step.
		public void RunApplyFilePropertyBagOperation(PropertyBag bag, string pretty)
		{
			Operation op = StartOperation(pretty);
			AddPropertyBagChanges(op, bag);
			op.Run();
		}

		#endregion

		#region Printing

		private PageSettings mPageSettings;
		private bool mScaleToPage;

		// The page settings of the editor, made from the printer's defaults on first use.
		public PageSettings AquirePageSettings()
		{
			if (mPageSettings == null)
			{
				mPageSettings = new PageSettings();
			}
			return mPageSettings;
		}

		// The printable area of the page, in hundredths of an inch.
		public Rectangle GetInnerPrintPage()
		{
			PageSettings ps = AquirePageSettings();
			Rectangle r = ps.Bounds;
			Margins m = ps.Margins;
			return new Rectangle(r.Left + m.Left, r.Top + m.Top, r.Width - m.Left - m.Right, r.Height - m.Top - m.Bottom);
		}

		// Whether printing scales the document to fit the page.
		public bool ScaleToPage
		{
			get { return mScaleToPage; }
			set { mScaleToPage = value; }
		}

		protected virtual void OnBeginPrint(object sender, PrintEventArgs e)
		{
			PaneView view = FindMainView() as PaneView;
			if (view != null)
			{
				view.OnBeginPrint(sender, e);
			}
		}

		protected virtual void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			PaneView view = FindMainView() as PaneView;
			if (view != null)
			{
				view.OnPrintPage(sender, e);
			}
			else
			{
				e.HasMorePages = false;
			}
		}

		private PrintDocument NewPrintDocument()
		{
			PrintDocument doc = new PrintDocument();
			doc.DocumentName = ComputeTitleFile();
			doc.DefaultPageSettings = AquirePageSettings();
			doc.BeginPrint += OnBeginPrint;
			doc.PrintPage += OnPrintPage;
			return doc;
		}

		#endregion

		#region Closing

		// Closes the editor, asking to save changes; false when the user kept it open.
		internal bool TryClose()
		{
			if (IsDisposed)
			{
				return true;
			}
			mAborted = false;
			if (IsHandleCreated)
			{
				Close();
			}
			else
			{
				FormClosingEventArgs e = new FormClosingEventArgs(CloseReason.UserClosing, false);
				OnFormClosing(e);
				if (e.Cancel)
				{
					mAborted = true;
				}
				else
				{
					OnFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
					Dispose();
				}
			}
			return !mAborted;
		}

		// Closes the editor and drops its changes.
		public void PerformCloseWithoutPrompt()
		{
			mWithoutPrompt = true;
			try
			{
				TryClose();
			}
			finally
			{
				mWithoutPrompt = false;
			}
		}

		private bool mWithoutPrompt;

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel)
			{
				mAborted = true;
				return;
			}
			mWithinClosing++;
			try
			{
				foreach (Editor sub in mSubEditors.ToArray())
				{
					if (mWithoutPrompt)
					{
						sub.PerformCloseWithoutPrompt();
					}
					else if (!sub.TryClose())
					{
						e.Cancel = true;
						mAborted = true;
						return;
					}
				}
			}
			finally
			{
				mWithinClosing--;
			}
			if (!mWithoutPrompt && HasChangesToSave() && CanSave && !Modal && !QuerySave())
			{
				e.Cancel = true;
				mAborted = true;
			}
		}

		// Asks whether to save the changes; false on Cancel or a failed save.
		private bool QuerySave()
		{
			DialogResult r = SaveBeforeOpen();
			return r == DialogResult.No || (r == DialogResult.Yes && Save());
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (mOwnerEditor == null && !mIsComponent && TopLevel)
			{
				SaveSettings();
			}
			Editor root = RootEditor;
			if (mOwnerEditor != null)
			{
				mOwnerEditor.RemoveSubEditor(this);
				// An embedded object's editor is held by the root, not by its owner.
				if (root != mOwnerEditor && root != this)
				{
					root.RemoveSubEditor(this);
				}
				Pane pane = Parent as Pane;
				if (pane != null && pane.mDock != null)
				{
					pane.mDock.RemovePane(pane);
				}
			}
			NotifyEditorClosed(root, this);
			base.OnFormClosed(e);
		}

		// Tells the views that keep an editor (IEditorClosedEventSink) that it is gone.
		private static void NotifyEditorClosed(Control c, Editor closed)
		{
			foreach (Control child in c.Controls)
			{
				IEditorClosedEventSink sink = child as IEditorClosedEventSink;
				if (sink != null && child != closed)
				{
					sink.OnEditorClosed(closed);
				}
				NotifyEditorClosed(child, closed);
			}
		}

		#endregion
	}

	// A view that keeps an editor and must let go of it when the editor closes.
	public interface IEditorClosedEventSink
	{
		void OnEditorClosed(Editor e);
	}

	// A view that shows the project of an MDI editor and lets go of it when the project closes.
	public interface IProjectClosedEventSink
	{
		void OnProjectClosed(Editor e);
	}
}
