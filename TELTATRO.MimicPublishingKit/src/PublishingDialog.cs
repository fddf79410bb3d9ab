/*
 * Shows a dialog that edits one publishing destination and then runs the upload itself.
 * OnValidateInput checks the host, directory and type. It then calls StartUpload, which calls
 * Upload. Upload builds a Publisher from the control values and the output folder of the
 * TargetPublisher, runs it in a progress dialog and saves the removed and uploaded files to the
 * upload log. The Publisher property must be set before the dialog is shown, because OnDialogInit
 * and the upload read Publisher.Project. OnUpdateUI enables each control from the chosen type, the
 * host, the view URL and the state of the log.
 */
#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.PublishingKit;
using TELTATRO.MimicProjectKit;

#endregion

namespace TELTATRO.MimicPublishingKit
{
	public class PublishingDialog : TELTATRO.AppKit.Dialog
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Releases the designer container when disposing, then lets the base dialog release
		/// everything else.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.CheckBox mChangedOnly;
		private System.Windows.Forms.CheckBox mRemoveStale;
		private System.Windows.Forms.Button mViewLog;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button mLogin;
		private System.Windows.Forms.Button mOpen;
		private System.Windows.Forms.Button mBrowse;
		private System.Windows.Forms.ComboBox sync_attribute_ViewUrl;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ListBox sync_attribute_Type;
		private System.Windows.Forms.ComboBox sync_attribute_Port;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox sync_attribute_AnonymousLogin;
		private System.Windows.Forms.ComboBox sync_attribute_Directory;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox sync_attribute_Host;
		private System.Windows.Forms.Label mLabel;

		/// <summary>
		/// Supplies the project and the source output folder. OnDialogInit reads it unless
		/// PreviewMode is set, so it must be assigned before Run.
		/// </summary>
		private TargetPublisher mPublisher;
		/// <summary>
		/// Holds the upload log that View Last Log shows. It is loaded from the project at init and
		/// replaced by an empty log at the start of each upload. While it is null, OnUpdateUI
		/// disables mViewLog.
		/// </summary>
		private MimicUploadLogFile mLogFile;

		/// <summary>
		/// mOK and mCancel carry DialogResult values and are set below as AcceptButton and
		/// CancelButton, so Enter and Escape map to them.
		/// </summary>
		private void InitializeComponent()
		{
			this.mCancel = new System.Windows.Forms.Button();
			this.mOK = new System.Windows.Forms.Button();
			this.mChangedOnly = new System.Windows.Forms.CheckBox();
			this.mRemoveStale = new System.Windows.Forms.CheckBox();
			this.mViewLog = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mLogin = new System.Windows.Forms.Button();
			this.mOpen = new System.Windows.Forms.Button();
			this.mBrowse = new System.Windows.Forms.Button();
			this.sync_attribute_ViewUrl = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.sync_attribute_Type = new System.Windows.Forms.ListBox();
			this.sync_attribute_Port = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_AnonymousLogin = new System.Windows.Forms.CheckBox();
			this.sync_attribute_Directory = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_Host = new System.Windows.Forms.ComboBox();
			this.mLabel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(378, 439);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(94, 22);
			this.mCancel.TabIndex = 5;
			this.mCancel.Text = "Cancel";
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(278, 439);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(94, 22);
			this.mOK.TabIndex = 4;
			this.mOK.Text = "Start Publishing";
			// 
			// mChangedOnly
			// 
			this.mChangedOnly.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
			this.mChangedOnly.AutoSize = true;
			this.mChangedOnly.Location = new System.Drawing.Point(13, 371);
			this.mChangedOnly.Name = "mChangedOnly";
			this.mChangedOnly.Size = new System.Drawing.Size(154, 17);
			this.mChangedOnly.TabIndex = 1;
			this.mChangedOnly.Text = "Upload Only Changed Files";
			// 
			// mRemoveStale
			// 
			this.mRemoveStale.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
			this.mRemoveStale.AutoSize = true;
			this.mRemoveStale.Location = new System.Drawing.Point(13, 394);
			this.mRemoveStale.Name = "mRemoveStale";
			this.mRemoveStale.Size = new System.Drawing.Size(117, 17);
			this.mRemoveStale.TabIndex = 3;
			this.mRemoveStale.Text = "Remove Stale Files";
			// 
			// mViewLog
			// 
			this.mViewLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mViewLog.Location = new System.Drawing.Point(378, 371);
			this.mViewLog.Name = "mViewLog";
			this.mViewLog.Size = new System.Drawing.Size(94, 22);
			this.mViewLog.TabIndex = 2;
			this.mViewLog.Text = "View Last Log...";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.mLogin);
			this.groupBox1.Controls.Add(this.mOpen);
			this.groupBox1.Controls.Add(this.mBrowse);
			this.groupBox1.Controls.Add(this.sync_attribute_ViewUrl);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.sync_attribute_Type);
			this.groupBox1.Controls.Add(this.sync_attribute_Port);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.sync_attribute_AnonymousLogin);
			this.groupBox1.Controls.Add(this.sync_attribute_Directory);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.sync_attribute_Host);
			this.groupBox1.Controls.Add(this.mLabel);
			this.groupBox1.Location = new System.Drawing.Point(13, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(459, 338);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Destination";
			// 
			// mLogin
			// 
			this.mLogin.Location = new System.Drawing.Point(238, 172);
			this.mLogin.Name = "mLogin";
			this.mLogin.Size = new System.Drawing.Size(117, 23);
			this.mLogin.TabIndex = 8;
			this.mLogin.Text = "Login Credentials...";
			this.mLogin.UseVisualStyleBackColor = true;
			// 
			// mOpen
			// 
			this.mOpen.Location = new System.Drawing.Point(127, 293);
			this.mOpen.Name = "mOpen";
			this.mOpen.Size = new System.Drawing.Size(179, 23);
			this.mOpen.TabIndex = 13;
			this.mOpen.Text = "Open URL In Default Browser";
			this.mOpen.UseVisualStyleBackColor = true;
			// 
			// mBrowse
			// 
			this.mBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowse.Location = new System.Drawing.Point(404, 140);
			this.mBrowse.Name = "mBrowse";
			this.mBrowse.Size = new System.Drawing.Size(30, 21);
			this.mBrowse.TabIndex = 6;
			this.mBrowse.Text = "...";
			this.mBrowse.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_ViewUrl
			// 
			this.sync_attribute_ViewUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_ViewUrl.FormattingEnabled = true;
			this.sync_attribute_ViewUrl.Location = new System.Drawing.Point(127, 266);
			this.sync_attribute_ViewUrl.Name = "sync_attribute_ViewUrl";
			this.sync_attribute_ViewUrl.Size = new System.Drawing.Size(307, 21);
			this.sync_attribute_ViewUrl.TabIndex = 12;
			this.sync_attribute_ViewUrl.Tag = "props:saveitems";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(24, 269);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(101, 13);
			this.label7.TabIndex = 11;
			this.label7.Text = "Optional \"View\" Url:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(28, 27);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(34, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Type:";
			// 
			// sync_attribute_Type
			// 
			this.sync_attribute_Type.FormattingEnabled = true;
			this.sync_attribute_Type.Location = new System.Drawing.Point(99, 27);
			this.sync_attribute_Type.Name = "sync_attribute_Type";
			this.sync_attribute_Type.Size = new System.Drawing.Size(137, 69);
			this.sync_attribute_Type.TabIndex = 1;
			// 
			// sync_attribute_Port
			// 
			this.sync_attribute_Port.FormattingEnabled = true;
			this.sync_attribute_Port.Location = new System.Drawing.Point(99, 203);
			this.sync_attribute_Port.Name = "sync_attribute_Port";
			this.sync_attribute_Port.Size = new System.Drawing.Size(109, 21);
			this.sync_attribute_Port.TabIndex = 10;
			this.sync_attribute_Port.Tag = "props:saveitems;validate=integer";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(28, 206);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(29, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "Port:";
			// 
			// sync_attribute_AnonymousLogin
			// 
			this.sync_attribute_AnonymousLogin.AutoSize = true;
			this.sync_attribute_AnonymousLogin.Location = new System.Drawing.Point(99, 176);
			this.sync_attribute_AnonymousLogin.Name = "sync_attribute_AnonymousLogin";
			this.sync_attribute_AnonymousLogin.Size = new System.Drawing.Size(110, 17);
			this.sync_attribute_AnonymousLogin.TabIndex = 7;
			this.sync_attribute_AnonymousLogin.Text = "Anonymous Login";
			// 
			// sync_attribute_Directory
			// 
			this.sync_attribute_Directory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Directory.FormattingEnabled = true;
			this.sync_attribute_Directory.Location = new System.Drawing.Point(99, 140);
			this.sync_attribute_Directory.Name = "sync_attribute_Directory";
			this.sync_attribute_Directory.Size = new System.Drawing.Size(299, 21);
			this.sync_attribute_Directory.TabIndex = 5;
			this.sync_attribute_Directory.Tag = "props:saveitems;validate=nonempty-path";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(25, 143);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(52, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Directory:";
			// 
			// sync_attribute_Host
			// 
			this.sync_attribute_Host.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Host.FormattingEnabled = true;
			this.sync_attribute_Host.Location = new System.Drawing.Point(99, 112);
			this.sync_attribute_Host.Name = "sync_attribute_Host";
			this.sync_attribute_Host.Size = new System.Drawing.Size(335, 21);
			this.sync_attribute_Host.TabIndex = 3;
			this.sync_attribute_Host.Tag = "props:saveitems;validate=nonempty-path";
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(25, 115);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(63, 13);
			this.mLabel.TabIndex = 2;
			this.mLabel.Text = "Host Name:";
			// 
			// PublishingDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(484, 478);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mViewLog);
			this.Controls.Add(this.mRemoveStale);
			this.Controls.Add(this.mChangedOnly);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(492, 512);
			this.Name = "PublishingDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Publish Movie(s)";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region Properties

		public TargetPublisher Publisher
		{
			get { return mPublisher; }
			set { mPublisher = value; }
		}

		#endregion Properties

		#region Methods

		public PublishingDialog()
		{
			InitializeComponent();

			// Both upload options start checked. SetControlProperty marks them with "savevalue"
			// for the base dialog.
			mChangedOnly.Checked = true;
			mRemoveStale.Checked = true;
			SetControlProperty(mChangedOnly, "savevalue", true);
			SetControlProperty(mRemoveStale, "savevalue", true);
			HelpSystemCSHID = "Publish_Movie_Dialog";
		}

		/// <summary>
		/// Returns false when Upload fails or is aborted, and OnValidateInput then keeps the dialog
		/// open. On success, unless Aborted is set, it offers the log by passing mViewLog to
		/// OnControlClicked as if clicked, then turns Cancel into a close button.
		/// </summary>
		protected bool StartUpload()
		{
			mLogFile = Publisher.Project.GetEmptyUploadLog();

			bool rc = Upload();

			if (rc == false)
			{
				return false;
			}

			if (!Aborted)
			{
				UA.Format("Output successfully published.\n\nDo you want to view the log?");
				if (UA.ConfirmYesNo())
				{
					OnControlClicked(mViewLog);
				}

				MakeCancelButtonCloseButton();
			}

			return true;
		}

		protected bool Upload()
		{
			// Every file under the current type's output folder becomes the upload list before
			// .scc files are filtered out.
			UrlList urlList = FileSystem.Shared.CollectFiles(Publisher.CurrentTypeOutputFolder, "*.*", FileTreeOperation.Files);

			// Never copy .scc files to the target location
			urlList.RemoveFileWithExtensions("scc");

			// The Type list holds the value "ftp" or "file", as added in OnDialogInit, and that
			// value picks the publisher kind.
			Publisher publisher = TELTATRO.PublishingKit.Publisher.Create(GetControlString(sync_attribute_Type));

			publisher.LogFileName = "Mimic.log";
			// With "Upload Only Changed Files" checked, OverwriteAllFiles is false.
			publisher.OverwriteAllFiles = !mChangedOnly.Checked;
			publisher.RemoveStaleFiles = mRemoveStale.Checked;
			publisher.Host = GetControlString(sync_attribute_Host);
			publisher.Directory = GetControlString(sync_attribute_Directory);
			publisher.AnonymousLogin = sync_attribute_AnonymousLogin.Checked;
			// 0 is passed to GetIntValue as the fallback for the port text.
			publisher.Port = TELTATRO.CoreKit.Value.GetIntValue(GetControlString(sync_attribute_Port), 0);

			publisher.SourceFolder = Publisher.CurrentTypeOutputFolder;
			// A temporary project uses the current movie's source folder as its project folder;
			// otherwise the project's own source folder is used.
			if (Publisher.Project.IsTemporaryProject)
			{
				publisher.ProjectFolder = Publisher.Project.CurrentMovie.SourceUrl.ToFolder();
			}
			else
			{
				publisher.ProjectFolder = Publisher.Project.SourceUrl.ToFolder();
			}
			publisher.Files = urlList;

			using (PublishProgressDialog dialog = new PublishProgressDialog())
			{
				dialog.Publisher = publisher;
				// ShowSuccess is off because StartUpload shows its own success message.
				dialog.ShowSuccess = false;
				dialog.Run(this);

				// Returning here skips the log write, so the empty log from StartUpload is never
				// saved.
				if ((dialog.Failed == true) || (dialog.Aborted == true))
				{
					return false;
				}
			}

			// Removed and uploaded files are always recorded under the single name "Default".
			string name = "Default";

			mLogFile.SetFiles(name, publisher.RemovedFiles, publisher.UploadedFiles);
			mLogFile.Save();

			return true;
		}

		#endregion Methods

		#region Event Handling

		protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput (e);
		}

		/// <summary>
		/// Fills the Type list with value and label pairs. In PreviewMode it returns before reading
		/// Publisher, which may be unset then.
		/// </summary>
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit (e);

			ClearList(sync_attribute_Type);
			AddList(sync_attribute_Type, "ftp", "FTP");
			AddList(sync_attribute_Type, "file", "File System");

			if (PreviewMode) return;

			mLogFile = Publisher.Project.GetCurrentUploadLog();
		}

		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible (e);
		}
		
		/// <summary>
		/// Checks run in order: base validation, an FTP host without path characters (for example
		/// "server/pub" is rejected), a directory path validated without creating it, and a
		/// non-empty type. Only then does StartUpload run, so accepting the dialog performs the
		/// upload, and any false result sets e.Cancel so the dialog does not close.
		/// </summary>
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
			if (e.Cancel) return;

			// With no type selected this is null, which skips the FTP host check and leaves the
			// later type check to reject it.
			string type = (string)GetControl(sync_attribute_Type);

			if (type == "ftp")
			{
				string host = GetControlString(sync_attribute_Host);
				string hostPathChars = "/\\";
				if (host.IndexOfAny(hostPathChars.ToCharArray()) >= 0)
				{
					UA.Format("The host name should only contain the name of the server you are publishing to.");
					UA.ReportException();
					sync_attribute_Host.Select();
					e.Cancel = true;
					return;
				}
			}

			// and check that we have a valid path, we don't want to create it here,
			// just log an error...

			if (!ValidatePath(sync_attribute_Directory, null, false))
			{
				e.Cancel = true;
				return;
			}

			if (!ValidateNonEmpty(sync_attribute_Type, "destination type"))
			{
				e.Cancel = true;
				return;
			}

			// everything appears to be ok, do the work...

			if (StartUpload() == false)
			{
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Each button handled here returns true; any other control goes to the base dialog.
		/// </summary>
		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				// Picking a folder puts its path in the Directory box and runs RunOperation on
				// that box. A cancelled picker still counts as handled.
				FolderBrowserDialog browseDialog = new FolderBrowserDialog();

				browseDialog.ShowNewFolderButton = true;
				browseDialog.Description = "Select a destination folder:";

				DialogResult dialogResult = browseDialog.ShowDialog();
				if (dialogResult == DialogResult.OK)
				{
					sync_attribute_Directory.Text = browseDialog.SelectedPath;
					RunOperation(sync_attribute_Directory);
					return true;
				}
				return true;
			}
			
			if (c == mViewLog)
			{
				using (PublishingLogDialog dialog = new PublishingLogDialog())
				{
					dialog.LogFile = mLogFile;
					dialog.Publisher = Publisher;
					dialog.Run(this);
				}
				return true;
			}

			if (c == mOpen)
			{
				// Opens the optional view URL through the "default" target.
				String path = GetControlString(sync_attribute_ViewUrl);
				UA.TrySendFile("default", new Url(path));
				return true;
			}

			// Builds a throwaway Publisher from the current type, host and directory only to act
			// as the LoginDialog's login provider. When the result is OK, the entered user and
			// password are stored with that host and directory in the PasswordSafe under
			// SafeRegistryFolder.
			if (c == mLogin)
			{
				String type = GetControlString(sync_attribute_Type);
				String host = GetControlString(sync_attribute_Host);
				String directory = GetControlString(sync_attribute_Directory);

				Publisher p = TELTATRO.PublishingKit.Publisher.Create(type);
				p.Host = host;
				p.Directory = directory;
				p.LogFileName = "Mimic.log";

				using (LoginDialog dialog = new LoginDialog())
				{
					dialog.RegistryFolder = TELTATRO.PublishingKit.Publisher.SafeRegistryFolder;
					dialog.LoginProvider = p;
					DialogResult rc = dialog.Run(this);

					if (rc == DialogResult.OK)
					{
						PasswordSafe safe = new PasswordSafe(TELTATRO.PublishingKit.Publisher.SafeRegistryFolder);
						safe.Load();
						safe.AddCredential(p.Host, p.Directory, p.User, p.Password);
						safe.Save();
					}
				}
				return true;
			}
			return base.OnControlClicked(c);
		}

		//---- ResponderController overrides -------------------------------

		protected override void OnSelectedIndexChanged(Control c)
		{
			base.OnSelectedIndexChanged(c);
		}

		/// <summary>
		/// Host, port and anonymous login are enabled only for "ftp", and Browse only for "file".
		/// Login needs a non-empty host, Open needs a non-empty view URL, and View Last Log needs a
		/// log file that exists on disk.
		/// </summary>
		protected override void OnUpdateUI(Control c)
		{
			mOK.Enabled = true;
			mViewLog.Enabled = ((mLogFile != null) && mLogFile.SourceUrl.DoesFileExist());

			String type = GetControlString(sync_attribute_Type);
			String viewTarget = GetControlString(sync_attribute_ViewUrl);
			String host = GetControlString(sync_attribute_Host);

			sync_attribute_AnonymousLogin.Enabled = (type == "ftp");
			sync_attribute_Port.Enabled = (type == "ftp");
			sync_attribute_Host.Enabled = (type == "ftp");
			mBrowse.Enabled = (type == "file");
			mLogin.Enabled = !String.IsNullOrEmpty(host); ;
			mOpen.Enabled = !String.IsNullOrEmpty(viewTarget);

			base.OnUpdateUI(c);
		}

		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
		}

		#endregion Event Handling
	}

} // End of namespace TELTATRO.MimicPublishingKit
