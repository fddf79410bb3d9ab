/*
 * Asks the user for a profile name and, during validation, turns it into a profile path under the
 * user's documents folder. The dialog refuses a name that fails the file-name check or whose file
 * already exists. The last path it built is kept for the caller in EnteredUrl.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;

namespace TELTATRO.CaptureEditorKit
{
  /// <summary>
  /// Dialog asking for the name of a new profile.
  /// </summary>
  public class NewProfileDialog : Dialog
  {
    private System.ComponentModel.IContainer components;
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) components.Dispose();
      }
      base.Dispose(disposing);
    }

    private System.Windows.Forms.Button mOK;
    private System.Windows.Forms.Button mCancel;
    private Label mLabel;
    private TextBox mName;

    //--------------------------------------------------------------------------
    private void InitializeComponent()
    {
      this.mOK = new System.Windows.Forms.Button();
      this.mCancel = new System.Windows.Forms.Button();
      this.mLabel = new System.Windows.Forms.Label();
      this.mName = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // mOK
      // 
      this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.mOK.Location = new System.Drawing.Point(257, 107);
      this.mOK.Name = "mOK";
      this.mOK.TabIndex = 0;
      this.mOK.Text = "OK";
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancel.Location = new System.Drawing.Point(339, 107);
      this.mCancel.Name = "mCancel";
      this.mCancel.TabIndex = 1;
      this.mCancel.Text = "Cancel";
      // 
      // mLabel
      // 
      this.mLabel.AutoSize = true;
      this.mLabel.Location = new System.Drawing.Point(13, 13);
      this.mLabel.Name = "mLabel";
      this.mLabel.Size = new System.Drawing.Size(211, 14);
      this.mLabel.TabIndex = 2;
      this.mLabel.Text = "Enter a name for the profile:";
      // 
      // mName
      // 
      this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.mName.Location = new System.Drawing.Point(14, 38);
      this.mName.Name = "mName";
      this.mName.Size = new System.Drawing.Size(400, 20);
      this.mName.TabIndex = 3;
      // 
      // NewProfileDialog
      // 
      this.AcceptButton = this.mOK;
      this.CancelButton = this.mCancel;
      this.ClientSize = new System.Drawing.Size(426, 142);
      this.Controls.Add(this.mName);
      this.Controls.Add(this.mLabel);
      this.Controls.Add(this.mCancel);
      this.Controls.Add(this.mOK);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(329, 142);
      this.Name = "NewProfileDialog";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "New Profile";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Reads and writes the text box directly, so a value set before the dialog is shown pre-fills
    /// the field.
    /// </summary>
    public string ProfileName
    {
      get { return mName.Text; }
      set { mName.Text = value; }
    }

    private IUrl mUrl;
    /// <summary>
    /// Set by OnValidateInput once the name passes the file-name check, before the existence test,
    /// so it can also hold a path that was then rejected.
    /// </summary>
    public IUrl EnteredUrl
    {
      get { return mUrl; }
      set { mUrl = value; }
    }

    //--------------------------------------------------------------------------
    public NewProfileDialog()
    {
      InitializeComponent();
      HelpSystemCSHID = "New_Profile_Dialog";
    }

    //--------------------------------------------------------------------------
    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit(e);
    }

    //--------------------------------------------------------------------------
    protected override void OnDialogVisible(EventArgs e)
    {
      base.OnDialogVisible(e);
      // Focus goes to the name box when the dialog appears, so the user can type at once.
      mName.Select();
    }

    //--------------------------------------------------------------------------
    protected override void OnAcceptInput(EventArgs e)
    {
      base.OnAcceptInput(e);
    }

    //--------------------------------------------------------------------------
    protected override void OnValidateInput(CancelEventArgs e)
    {
      // A name that fails the file-name check cancels validation before any path is built.
      if (!ValidateFileName(mName, "Profile Name", false))
      {
        e.Cancel = true;
        return;
      }

      // Create the url in the user's profiles folder
      IUrl url = new Url(Url.UserDocumentsPath);
      // Example: the name "Demo" becomes Demo.capro inside a "My Profiles" folder under the user
      // documents path.
      url = url.AddFolder("My Profiles");
      url = url.AddFile(mName.Text);
      url = url.ToExtension("capro");
      mUrl = url;

      // An existing file is reported, the field is marked and validation is cancelled without
      // calling the base validation.
      if (url.DoesFileExist())
      {
        // Fail if file exists
        UA.Format("The profile {0} already exists.\n\nPlease enter another name.", url.ToFileSystemPath());
        UA.ReportException();
        ShowValidationError(mName);
        e.Cancel = true;
        return;
      }

      // Base validation runs only after both checks have passed.
      base.OnValidateInput(e);
    }
  }
} /* End of namespace */
