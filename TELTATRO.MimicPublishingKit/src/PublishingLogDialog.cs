/*
 * Displays a publishing log as two linked grids: one listing destinations and one listing the
 * files uploaded to or removed from the selected destination. The caller sets Publisher and
 * LogFile before the dialog initialises. OnDialogInit then builds the grid columns, shows the log
 * file's last write time and calls LoadServers. LoadServers selects the first destination and
 * calls LoadFiles, and each later selection change in the destination grid reloads the files. The
 * save button copies the log file to a path the user picks.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TELTATRO.MimicPublishingKit
{
    /// <summary>
    /// Shows the files uploaded to and removed from each destination in a publishing log.
    /// </summary>
    public class PublishingLogDialog : Dialog
    {
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
	    if( disposing )
	    {
		if( components != null )
		    components.Dispose();
	    }
	    base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
            this.mFiles = new System.Windows.Forms.DataGridView();
            this.mSave = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mServers = new System.Windows.Forms.DataGridView();
            this.mLogDate = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mServers)).BeginInit();
            this.SuspendLayout();
            // 
            // mFiles
            // 
            this.mFiles.AllowUserToAddRows = false;
            this.mFiles.AllowUserToResizeRows = false;
            this.mFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mFiles.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mFiles.Location = new System.Drawing.Point(154, 11);
            this.mFiles.MultiSelect = false;
            this.mFiles.Name = "mFiles";
            this.mFiles.RowHeadersVisible = false;
            this.mFiles.RowHeadersWidth = 4;
            this.mFiles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.mFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mFiles.Size = new System.Drawing.Size(370, 256);
            this.mFiles.TabIndex = 4;
            // 
            // mSave
            // 
            this.mSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mSave.Location = new System.Drawing.Point(12, 282);
            this.mSave.Name = "mSave";
            this.mSave.Size = new System.Drawing.Size(114, 22);
            this.mSave.TabIndex = 6;
            this.mSave.Text = "Save Log File...";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(449, 282);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(75, 22);
            this.mCancel.TabIndex = 7;
            this.mCancel.Text = "Close";
            // 
            // mServers
            // 
            this.mServers.AllowUserToAddRows = false;
            this.mServers.AllowUserToResizeRows = false;
            this.mServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.mServers.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mServers.Location = new System.Drawing.Point(12, 11);
            this.mServers.MultiSelect = false;
            this.mServers.Name = "mServers";
            this.mServers.RowHeadersVisible = false;
            this.mServers.RowHeadersWidth = 4;
            this.mServers.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.mServers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mServers.Size = new System.Drawing.Size(136, 256);
            this.mServers.TabIndex = 8;
            // 
            // mLogDate
            // 
            this.mLogDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mLogDate.AutoSize = true;
            this.mLogDate.Location = new System.Drawing.Point(132, 287);
            this.mLogDate.Name = "mLogDate";
            this.mLogDate.Size = new System.Drawing.Size(132, 13);
            this.mLogDate.TabIndex = 9;
            this.mLogDate.Text = "Log created Dec 19, 2001";
            // 
            // PublishingLogDialog
            // 
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(536, 321);
            this.Controls.Add(this.mLogDate);
            this.Controls.Add(this.mServers);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mSave);
            this.Controls.Add(this.mFiles);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "PublishingLogDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Publishing Log";
            ((System.ComponentModel.ISupportInitialize)(this.mFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mServers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

	}
	
	/// <summary>
	/// Needed whenever log entries are loaded, because LoadFiles shows each entry's folder relative
	/// to this publisher's OutputFolder.
	/// </summary>
	public TargetPublisher Publisher
	{
	    get { return mPublisher; }
	    set { mPublisher = value; }
	}

	/// <summary>
	/// Supplies the destinations, the per-destination file lists and, through SourceUrl, both the
	/// date label and the file copied by the save button.
	/// </summary>
	public MimicUploadLogFile LogFile
	{
	    get { return mLogFile; }
	    set { mLogFile = value; }
	}

	public PublishingLogDialog()
	{
	    //
	    // Required for Windows Form Designer support
	    //
	    InitializeComponent();
	    HelpSystemCSHID = "Publishing_Log_Dialog";
	}

	/// <summary>
	/// Rebuilds the destination grid from the log, sorted ascending by its single column.
	/// </summary>
	protected void LoadServers()
	{
	    MimicProject vProject = mPublisher.Project;
	    ClearList(mServers);

	    StringList vServers = mLogFile.GetDestinations();
	    foreach (string vServer in vServers)
		AddRow(mServers, vServer);
	    mServers.Sort(mServers.Columns[0], System.ComponentModel.ListSortDirection.Ascending);

	    // With no destinations nothing is selected and LoadFiles is not called, so the file grid
	    // keeps whatever rows it already had.
	    if (vServers.Count > 0)
	    {
		SelectItemAt(mServers, 0);
		LoadFiles();
	    }
	}

	/// <summary>
	/// Reads the destination name from the selected row of mServers and fills the file grid with
	/// one row per logged URL. The values follow the column order Action, File, Folder.
	/// </summary>
	protected void LoadFiles()
	{
	    MimicProject vProject = mPublisher.Project;
	    ClearList(mFiles);

	    string vServer = GetControlString(mServers);

	    UrlList vRemovedFiles = mLogFile.GetRemoved(vServer);
	    UrlList vUploadedFiles = mLogFile.GetUploaded(vServer);

	    string vRemoved = "Removed";
	    string vUploaded = "Uploaded";

	    // Uploaded rows are added before removed rows. The file grid is not sorted here, so that
	    // order is what the user sees.
	    foreach (IUrl vUploadedFile in vUploadedFiles)
	    {
		// For example, an upload at OutputFolder/docs/a.htm gives a File cell of a.htm and a
		// Folder cell for docs relative to OutputFolder.
		IUrl vFolder = vUploadedFile.ToFolder().ToRelative(Publisher.OutputFolder);
		IUrl vFile = vUploadedFile.ToRelative(Publisher.OutputFolder);
		AddRow(mFiles, vUploaded, vUploadedFile.Name,
		    vFolder.ToString());
	    }

	    foreach (IUrl vRemovedFile in vRemovedFiles)
	    {
		IUrl vFolder = vRemovedFile.ToFolder().ToRelative(Publisher.OutputFolder);
		IUrl vFile = vRemovedFile.ToRelative(Publisher.OutputFolder);
		AddRow(mFiles, vRemoved, vRemovedFile.Name,
		    vFolder.ToString());
	    }
	}

	protected override void OnAcceptInput(System.EventArgs e)
	{
	    base.OnAcceptInput(e);
	}
	
	protected override void OnDialogInit(System.EventArgs e)
	{
	    base.OnDialogInit(e);
	    
	    //	Setup UI
	    if (!HasInit)
	    {
		DataGridViewTextBoxColumn vActionColumn = new DataGridViewTextBoxColumn();
		vActionColumn.Name = "Action";
		vActionColumn.HeaderText = "Action";
		vActionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		vActionColumn.ReadOnly = true;
		mFiles.Columns.Add(vActionColumn);

		DataGridViewTextBoxColumn vFileColumn = new DataGridViewTextBoxColumn();
		vFileColumn.Name = "File";
		vFileColumn.HeaderText = "File";
		vFileColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		vFileColumn.ReadOnly = true;
		mFiles.Columns.Add(vFileColumn);

		DataGridViewTextBoxColumn vFolderColumn = new DataGridViewTextBoxColumn();
		vFolderColumn.Name = "Folder";
		vFolderColumn.HeaderText = "Folder";
		vFolderColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		vFolderColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
		mFiles.Columns.Add(vFolderColumn);
	    }

	    if (!HasInit)
	    {
		DataGridViewTextBoxColumn vServerColumn = new DataGridViewTextBoxColumn();
		vServerColumn.Name = "Destination";
		vServerColumn.HeaderText = "Destination";
		vServerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		vServerColumn.ReadOnly = true;
		mServers.Columns.Add(vServerColumn);
	    }

	    // Preview mode stops here, before LogFile or Publisher are read, so both may be unset in
	    // that mode.
	    if (PreviewMode) return;

	    string vLastModified;
	    DateTime vDate = this.LogFile.SourceUrl.GetLastWriteTime();
	    // The date and time both come from the log file's last write time and replace the
	    // designer's placeholder label text.
	    vLastModified = vDate.ToShortDateString() + ' ' +	this.mLogFile.SourceUrl.GetLastWriteTime().ToShortTimeString();
	   
	    string vLabel = string.Format("Log created {0}", vLastModified);
	    mLogDate.Text = vLabel;

	    LoadServers();
	}

	protected override void OnDialogVisible(EventArgs e)
	{
	    base.OnDialogVisible(e);
	}
	
	/// <summary>
	/// Handles the save button and passes other controls to the base class.
	/// </summary>
	protected override bool OnControlClicked(System.Windows.Forms.Control c)
	{
	    if (c == mSave)
	    {
		SaveFileDialog vSaveDialog = new System.Windows.Forms.SaveFileDialog();
		vSaveDialog.OverwritePrompt = true;
		vSaveDialog.RestoreDirectory = true;
		vSaveDialog.FileName = "UploadLog.xml";

		// The remembered folder is used only if that directory still exists.
		string vSavedPath = Registry.GetString("SaveFileLastFolder", null);
		if (vSavedPath != null)
		{
		    Url vDir = new Url(vSavedPath);
		    if (FileSystem.Shared.DoesDirectoryExist(vDir))
			vSaveDialog.InitialDirectory = vSavedPath;
		}

		using (vSaveDialog)
		{
		    vSaveDialog.InitialDirectory = (this.LogFile.Project.ReportsFolder.ToFileSystemPath());

		    DialogResult vResult = vSaveDialog.ShowDialog(this);
		    // Any result other than Cancel saves the chosen file's folder for the next save, then
		    // copies the log with a prompt before replacing an existing file.
		    if (vResult != DialogResult.Cancel)
		    {
			string vFolder = new Url(vSaveDialog.FileName).ToFolderPath();
			Registry.Set("SaveFileLastFolder", vFolder);

			FileSystem.Shared.CopyFile(this.LogFile.SourceUrl,
			    new Url(vSaveDialog.FileName), DeleteOldAction.Prompt,
			    ReadOnlyAction.ClearReadOnly);
		    }
		}

		// Returning true marks the click as handled.
		return true;
	    }

	    return base.OnControlClicked(c);
	}

	protected override void OnSelectedIndexChanged(Control c)
	{
	    // A change of destination rebuilds the file list and skips the base handler.
	    if (c == mServers)
	    {
		LoadFiles();
		return;
	    }

	    base.OnSelectedIndexChanged(c);
	}

	protected override void OnUpdateUI(Control c)
	{
	    base.OnUpdateUI(c);
	}

	private System.Windows.Forms.DataGridView mFiles;

	private System.Windows.Forms.Button mSave;

	private System.Windows.Forms.Button mCancel;

	private System.Windows.Forms.DataGridView mServers;
	private System.Windows.Forms.Label mLogDate;
	private TargetPublisher mPublisher;
	private MimicUploadLogFile mLogFile;
    }
}
