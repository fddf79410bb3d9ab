/*
 * Runs a compile in a dialog and then offers ways to look at its output. The constructor turns on
 * the base dialog's background thread, whose task override calls Compile on the assigned
 * ICompiler. The finished override then resets the progress bars, turns Cancel into a close button
 * and picks a path from the abort state, the error-page entry count and PromptToView. Compiler
 * must be set before OnDialogInit runs, because that method writes ExecContext into it unless
 * PreviewMode is on. The View button's context menu is filled from Registry program lookups, and
 * picking an entry passes that entry's value to ViewFinalTarget.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.ControlsKit.Controls;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicCompilerKit
{
	public class CompileProgressDialog : Dialog
	{
		private IContainer components;
		private ProgressBar mProgress;
		private Button mCancel;
		private ProgressBar mProgress2;
		private OutputTabControl mOutputBox;
		private Button mSaveLog;
		private Label mStatusBox;
		private Label mStatusBox2;
		private ICompiler mCompiler;
		private Button mOpenFolder;
		private ButtonWithContextMenu mView;
		private Dictionary<IUrl, string> mBrowserPathToNameMap;
		
		/// <summary>
		/// When false, the finished handler skips the yes/no question, so mView keeps the disabled
		/// state set in OnDialogInit.
		/// </summary>
		private bool mPromptToView = true;
		
		public CompileProgressDialog()
		{
			InitializeComponent();

			EnableBackgroundThread = true;
			
			// Menu picks on mView arrive here with their item value, apart from the plain click
			// path in OnControlClicked.
			mView.Click += mView_Click;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mProgress = new System.Windows.Forms.ProgressBar();
			this.mCancel = new System.Windows.Forms.Button();
			this.mProgress2 = new System.Windows.Forms.ProgressBar();
			this.mOutputBox = new TELTATRO.AppKit.OutputTabControl();
			this.mSaveLog = new System.Windows.Forms.Button();
			this.mStatusBox = new System.Windows.Forms.Label();
			this.mStatusBox2 = new System.Windows.Forms.Label();
			this.mOpenFolder = new System.Windows.Forms.Button();
			this.mView = new TELTATRO.ControlsKit.Controls.ButtonWithContextMenu();
			this.SuspendLayout();
			// 
			// mProgress
			// 
			this.mProgress.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mProgress.Location = new System.Drawing.Point(218, 12);
			this.mProgress.Name = "mProgress";
			this.mProgress.Size = new System.Drawing.Size(309, 13);
			this.mProgress.TabIndex = 1;
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(448, 220);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 8;
			this.mCancel.Text = "Cancel";
			// 
			// mProgress2
			// 
			this.mProgress2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mProgress2.Location = new System.Drawing.Point(218, 31);
			this.mProgress2.Name = "mProgress2";
			this.mProgress2.Size = new System.Drawing.Size(309, 12);
			this.mProgress2.TabIndex = 3;
			// 
			// mOutputBox
			// 
			this.mOutputBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			            | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mOutputBox.Location = new System.Drawing.Point(13, 65);
			this.mOutputBox.Name = "mOutputBox";
			this.mOutputBox.SelectedIndex = 0;
			this.mOutputBox.Size = new System.Drawing.Size(514, 148);
			this.mOutputBox.TabIndex = 4;
			// 
			// mSaveLog
			// 
			this.mSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mSaveLog.Location = new System.Drawing.Point(13, 220);
			this.mSaveLog.Name = "mSaveLog";
			this.mSaveLog.Size = new System.Drawing.Size(75, 23);
			this.mSaveLog.TabIndex = 5;
			this.mSaveLog.Text = "Save Log";
			this.mSaveLog.UseVisualStyleBackColor = true;
			// 
			// mStatusBox
			// 
			this.mStatusBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mStatusBox.Location = new System.Drawing.Point(12, 12);
			this.mStatusBox.Name = "mStatusBox";
			this.mStatusBox.Size = new System.Drawing.Size(200, 13);
			this.mStatusBox.TabIndex = 0;
			this.mStatusBox.Text = "...";
			// 
			// mStatusBox2
			// 
			this.mStatusBox2.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mStatusBox2.Location = new System.Drawing.Point(12, 31);
			this.mStatusBox2.Name = "mStatusBox2";
			this.mStatusBox2.Size = new System.Drawing.Size(200, 13);
			this.mStatusBox2.TabIndex = 2;
			this.mStatusBox2.Text = "...";
			// 
			// mOpenFolder
			// 
			this.mOpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mOpenFolder.Location = new System.Drawing.Point(227, 220);
			this.mOpenFolder.Name = "mOpenFolder";
			this.mOpenFolder.Size = new System.Drawing.Size(127, 23);
			this.mOpenFolder.TabIndex = 7;
			this.mOpenFolder.Text = "Open Output Folder";
			this.mOpenFolder.UseVisualStyleBackColor = true;
			// 
			// mView
			// 
			this.mView.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mView.Location = new System.Drawing.Point(94, 220);
			this.mView.Name = "mView";
			this.mView.Size = new System.Drawing.Size(127, 23);
			this.mView.TabIndex = 6;
			this.mView.Text = "View Output";
			// 
			// CompileProgressDialog
			// 
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(540, 253);
			this.Controls.Add(this.mView);
			this.Controls.Add(this.mOpenFolder);
			this.Controls.Add(this.mStatusBox2);
			this.Controls.Add(this.mStatusBox);
			this.Controls.Add(this.mSaveLog);
			this.Controls.Add(this.mProgress2);
			this.Controls.Add(this.mOutputBox);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mProgress);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "CompileProgressDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Build Progress";
			this.ResumeLayout(false);
		}

		#endregion

		public ICompiler Compiler {
			get {
				return mCompiler;
			}
			set {
				mCompiler = value;
			}
		}
		
		public SingleTargetCompiler SingleTargetCompiler {
			get {
				return mCompiler as SingleTargetCompiler;
			}
		}
		
		public override string CopyStatus2MessagesToLog {
			get {
				return "standard";
			}
		}
		
		public override string CopyStatusMessagesToLog {
			get {
				return "standard";
			}
		}
		
		public bool PromptToView {
			get {
				return mPromptToView;
			}
			set {
				mPromptToView = value;
			}
		}
		
		public override Control StatusBox {
			get {
				return mStatusBox;
			}
		}

		public override Control StatusBox2 {
			get {
				return mStatusBox2;
			}
		}

		public bool HasViewedTarget {
			get;
			set;
		}
		
		public override IOutputControl OutputControl {
			get {
				return mOutputBox;
			}
		}
		
		public override ProgressBar ProgressBar {
			get {
				return mProgress;
			}
		}
		
		public override ProgressBar ProgressBar2 {
			get {
				return mProgress2;
			}
		}
		
		/// <summary>
		/// Counts every entry on the output's error page; any nonzero count takes the warning path
		/// when the compile finishes.
		/// </summary>
		public int WarningCount {
			get {
				return mOutputBox.ErrorPage.EntryCount;
			}
		}
		
		/// <summary>
		/// Fetched from Registry on first use and reused afterwards for the dialog's lifetime.
		/// </summary>
		private Dictionary<IUrl, string> BrowserPathToNameMap {
			get {
				if (mBrowserPathToNameMap == null) {
					mBrowserPathToNameMap = Registry.GetBrowserMap();
				}
				return mBrowserPathToNameMap;
			}
		}
		
		protected override void OnBackgroundThreadFinished(System.EventArgs e)
		{
			MakeCancelButtonCloseButton();
			SetProgress(0, 0);
			SetProgress2(0, 0);
			mSaveLog.Enabled = true;
			
			// Returns before the view and folder buttons are enabled, so an aborted run only
			// allows closing the dialog or saving the log.
			if (Aborted) {
				Log("Output", "Aborted.");
				EnableCancelButton(true);
				return;
			}
			
			// Returns before the context menu is filled, so after warnings mView offers only its
			// plain click.
			if (WarningCount > 0) {
				UA.Format("Output was generated but with a set of warnings, listed in the \"Errors\" section.");
				UA.ConfirmOK();
				mOpenFolder.Enabled = true;
				mView.Enabled = true;
				return;
			}

			// Only a SingleTargetCompiler with a FinalUrl gets the prompt.
			if (SingleTargetCompiler != null && SingleTargetCompiler.FinalUrl != null && mPromptToView) {
				UA.Format("Do you want to view the generated output?");

				// The dialog is closed with OK and HasViewedTarget is set before the viewer runs,
				// so the flag is true even if opening fails.
				if (UA.ConfirmYesNo()) {
					HasViewedTarget = true;
					CloseDialog(DialogResult.OK);
					
					bool success = SingleTargetCompiler.ViewFinalTarget(this, UA);
					if (!success) {
						UA.Format("Failed to open generated output [{0}]", FileSystem.Shared.LastExceptionString);
						UA.ReportException();
					}
					return;
				} else {
					mOpenFolder.Enabled = true;
					mView.Enabled = true;
				}
			}
			
			mOpenFolder.Enabled = true;
			
			// mView is enabled here only when the user answered No above. Lookup or icon failures
			// are swallowed, which can leave the menu partly filled.
			if (mView.Enabled && SingleTargetCompiler != null) {
				if (SingleTargetCompiler.AllowBrowserView) {
					try {
						InitializeBrowserPathToNameMap();
					} catch {
					}
				}
				
				if (SingleTargetCompiler.AllowMediaPlayerView) {
					try {
						InitializeMediaPlayerPathToNameMap(SingleTargetCompiler.SingleFileOutputUrls);
					} catch {
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true for the three buttons handled here; any other control goes to the base
		/// handler.
		/// </summary>
		protected override bool OnControlClicked(System.Windows.Forms.Control c)
		{
			if (c == mOpenFolder) {
				UA.TrySendFile("default", Compiler.OutputTypeFolder);
				
				return true;
			}

			if (c == mView && SingleTargetCompiler != null) {
				bool success = SingleTargetCompiler.ViewFinalTarget(this, UA);
				if (!success) {
					UA.Format("Failed to open the generated output [{0}]", FileSystem.Shared.LastExceptionString);
					UA.ReportException();
				}
				
				HasViewedTarget = true;
				
				return true;
			}
			
			if (c == mSaveLog) {
				LogFile log = new LogFile();

				mOutputBox.WriteToFile(log);

				log.Date = System.DateTime.Now;
				log.Description = string.Format("Compiler log");

				string name = string.Format("{0} - {1} [{2}].{3}", "Compiler", System.DateTime.Now.ToLongDateString(), System.DateTime.Now.ToShortTimeString(), LogFile.Extension);
				// The short time, for example 14:05, contains colons, which Windows file names
				// reject, so it becomes 14.05.
				name = name.Replace(":", ".");
				
				IUrl url = mCompiler.ReportsFolder.AddFile(name);

				bool success = log.TrySaveWithUI(url, UA);
				if (success) {
					UA.Format("The new log file \"{0}\" was saved to the Reports folder in the Project Organizer", url.Name);
					UA.ConfirmOK();
					// Saving succeeds only once per run, because the button is re-enabled only by
					// the finished handler.
					mSaveLog.Enabled = false;
				}

				return true;
			}
			
			return base.OnControlClicked(c);
		}
		
		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);
			
			if (!PreviewMode) {
				mCompiler.ExecContext = ExecContext;
			}
			
			// These stay disabled until the background compile finishes.
			mOpenFolder.Enabled = false;
			mView.Enabled = false;
			mSaveLog.Enabled = false;
		}
		
		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnDoBackgroundThreadTask(System.EventArgs e)
		{	
			Compile();
		}

		protected override void OnUpdateUI(System.Windows.Forms.Control c)
		{
			base.OnUpdateUI(c);
		}
		
		/// <summary>
		/// On failure, a user abort returns silently. Otherwise the compiler's own LogEntry is
		/// logged, or its exception text is wrapped under an internal-error subsystem, and the text
		/// is reported. The run is then marked as user-aborted.
		/// </summary>
		protected void Compile()
		{
			bool success = mCompiler.TryCompile();

			if (!success) {
				if (UserAborted) {
					return;
				}
				
				if (mCompiler.LastException is LogEntryException) {
					ExecContext.LogException((mCompiler.LastException as LogEntryException).LogEntry);
				} else {
					LogEntry le = new LogEntry();
					le.Message = mCompiler.LastExceptionString;
					le.Subsystem = "Compiler (Internal Error)";
					ExecContext.LogException(le);
				}
				
				UserAssistent ua = new UserAssistent();
				ua.ReportException(mCompiler.LastExceptionString);
				
				UserAborted = true;
				
				return;
			}
		}
		
		/// <summary>
		/// Each registry key path is cut after its first ".exe" and stripped of quotes, so
		/// "\"C:\\App\\app.exe\" -url %1" becomes C:\App\app.exe. Executables that don't exist are
		/// skipped, and the menu item's value is the original key.
		/// </summary>
		private void InitializeBrowserPathToNameMap()
		{
			foreach (IUrl key in BrowserPathToNameMap.Keys) {
				string path = key.ToFileSystemPath();
				
				int index = path.IndexOf(".exe");
				if (index >= 0) {
					path = path.Substring(0, path.IndexOf(".exe") + ".exe".Length);
				}
				
				path = path.Replace("\"", null);
				
				IUrl url = new Url(path);
				if (!url.DoesFileExist()) {
					continue;
				}
				
				var icon = System.Drawing.Icon.ExtractAssociatedIcon(path);
				
				mView.AddMenuItem(BrowserPathToNameMap[key], key, icon.ToBitmap());
			}
		}
		
		/// <summary>
		/// Each output file's extension is looked up separately, so two outputs with the same
		/// extension add repeated entries. Each item carries the executable's Url, tagged with the
		/// output file it opens.
		/// </summary>
		private void InitializeMediaPlayerPathToNameMap(UrlList urls)
		{
			foreach (Url srcUrl in urls) {
				Dictionary<IUrl, string> map = Registry.GetOpenWithMap(srcUrl.Extension);
				
				foreach (IUrl key in map.Keys) {
					string path = key.ToFileSystemPath();
					
					int index = path.IndexOf(".exe");
					if (index >= 0) {
						path = path.Substring(0, path.IndexOf(".exe") + ".exe".Length);
					}
					
					path = path.Replace("\"", null);
					
					Url IconUrl = new Url(path);
					if (!IconUrl.DoesFileExist()) {
						continue;
					}
					
					var icon = System.Drawing.Icon.ExtractAssociatedIcon(path);

					IconUrl.Tag = srcUrl;
					
					mView.AddMenuItem(string.Format("{0} ({1})", map[key], srcUrl.Extension), IconUrl, icon.ToBitmap());
				}
			}
		}
		
		/// <summary>
		/// A null ItemValue means the button itself was clicked, and ViewFinalTarget gets no
		/// specific program path.
		/// </summary>
		private void mView_Click(
			object sender,
			ButtonWithContextMenuEventArgs bwcmArgs)
		{
			if (SingleTargetCompiler == null) {
				return;
			}
			
			IUrl targetPathToFile = null;
			if (bwcmArgs.ItemValue != null) {
				targetPathToFile = (IUrl)bwcmArgs.ItemValue;
			}

			bool success = SingleTargetCompiler.ViewFinalTarget(this, targetPathToFile, UA);
			if (!success) {
				UA.Format("Failed to open the generated output [{0}]", FileSystem.Shared.LastExceptionString);
				UA.ReportException();
			}
		}
	}
}
