/*
 * Lets the user choose the old movie file to set beside NewMovie, through a combo box or a file
 * browser. The caller sets NewMovie before showing; OnDialogInit then fills the combo with recent
 * files and, if NewMovie names an existing file, pre-fills the version
 * MimicMovieFile.AquireOldVersion finds. Validation requires the entered path to exist and to
 * differ from NewMovie before the dialog can close with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit
{
  public class SelectOldMovieDialog : Dialog
  {
    private IContainer components = null;
    private Button mOK;
    private Button mCancel;
    private Label mLabel;
    private Label label1;
    private ComboBox mOldMovie;
    private Button mBrowseOld;

    /// <summary>
    /// Path given by the caller; read in OnDialogInit for the pre-fill and in OnValidateInput for
    /// the sameness check.
    /// </summary>
    private string mNewMovie;
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    //=-------------------------------------------------------------------------= 

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.mOK = new Button ();
      this.mCancel = new Button ();
      this.mLabel = new Label ();
      this.label1 = new Label ();
      this.mOldMovie = new ComboBox ();
      this.mBrowseOld = new Button ();
      this.SuspendLayout();
            
      this.mOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      this.mOK.AutoEllipsis = true;
      this.mOK.Location = new Point (371, 159);
      this.mOK.Name = "mOK";
      this.mOK.Size = new Size (75, 23);
      this.mOK.TabIndex = 4;
      this.mOK.Text = "OK";
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      this.mCancel.AutoEllipsis = true;
      this.mCancel.DialogResult = DialogResult.Cancel;
      this.mCancel.Location = new Point (453, 159);
      this.mCancel.Name = "mCancel";
      this.mCancel.Size = new Size (75, 23);
      this.mCancel.TabIndex = 5;
      this.mCancel.Text = "Cancel";
      // 
      // mLabel
      // 
      this.mLabel.AutoSize = true;
      this.mLabel.Location = new Point (13, 13);
      this.mLabel.Name = "mLabel";
      this.mLabel.Size = new Size (478, 13);
      this.mLabel.TabIndex = 0;
      this.mLabel.Text = "After selecting a different old movie, all alignment information will be lost. (This CANNOT be undone.)";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new Point (13, 53);
      this.label1.Name = "label1";
      this.label1.Size = new Size (101, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = "Enter the old movie:";
      // 
      // mOldMovie
      // 
      this.mOldMovie.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
        | AnchorStyles.Right)));
      this.mOldMovie.FormattingEnabled = true;
      this.mOldMovie.Location = new Point (16, 69);
      this.mOldMovie.Margin = new Padding (3, 3, 3, 2);
      this.mOldMovie.Name = "mOldMovie";
      this.mOldMovie.Size = new Size (475, 21);
      this.mOldMovie.TabIndex = 2;
      // 
      // mBrowseOld
      // 
      this.mBrowseOld.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.mBrowseOld.Location = new Point (498, 68);
      this.mBrowseOld.Name = "mBrowseOld";
      this.mBrowseOld.Size = new Size (30, 21);
      this.mBrowseOld.TabIndex = 3;
      this.mBrowseOld.Text = "...";
      // 
      // SelectOldMovieDialog
      // 
      this.AcceptButton = this.mOK;
      this.CancelButton = this.mCancel;
      this.ClientSize = new Size (540, 194);
      this.Controls.Add (this.mBrowseOld);
      this.Controls.Add (this.mOldMovie);
      this.Controls.Add (this.label1);
      this.Controls.Add (this.mLabel);
      this.Controls.Add (this.mCancel);
      this.Controls.Add (this.mOK);
      this.MinimizeBox = false;
      this.MinimumSize = new Size (515, 176);
      this.Name = "SelectOldMovieDialog";
      this.SizeGripStyle = SizeGripStyle.Show;
      this.Text = "Select Old Movie";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public string NewMovie
    {
      get
      {
        return mNewMovie;
      }
      set
      {
        mNewMovie = value ;
      }
    }
    
    /// <summary>
    /// Reads and writes the combo text itself, so it returns whatever was typed, picked from the
    /// recent list or browsed.
    /// </summary>
    public string OldMovie
    {
      get
      {
        return mOldMovie.Text;
      }
      set
      {
        mOldMovie.Text = value;
      }
    }
    
    public SelectOldMovieDialog()
    {
      InitializeComponent ();
      HelpSystemCSHID = "Select_Old_Movie_Dialog";
    }

    protected override bool OnControlClicked (Control c)
    {
      if (c == mBrowseOld)
      {
        using (OpenFileDialog dialog = new OpenFileDialog ())
        {
            dialog.Title = "Select Old Movie";
            dialog.RestoreDirectory = true;
            dialog.Filter = String.Empty;
            AddFilterExtensionList (dialog, 
              "Mimic Movie Files", 
              MimicMovieFile.Extension);
            // The file dialog's state is restored before showing and stored only on OK, both under
            // the key "SelectOldMovie".
            RestoreFileDialog (dialog, "SelectOldMovie");
            DialogResult result = dialog.ShowDialog (this);

            if (result == DialogResult.OK)
            {
                StoreFileDialog (dialog, "SelectOldMovie");
                mOldMovie.Text = dialog.FileName;
                OnUpdateUI (mOldMovie);
            }
        }
        
        // Returns true even when the file dialog was cancelled, so the base class never handles
        // the browse button.
        return true;
      }
      else 
      {
        return base.OnControlClicked (c);
      }
    }

    protected override void OnDialogInit (EventArgs e)
    {
      base.OnDialogInit (e);

      LoadRecentFiles
      (
        "Mimic/MimicMdiEditor/RecentFiles",
        mOldMovie,
        MimicMovieFile.Extension
      );
      
      // Runs after the recent files are loaded, so a found old version is what ends up in the
      // combo text.
      if (!string.IsNullOrEmpty (NewMovie))
      {
        IUrl newMovie = new Url (NewMovie);
        
        if (newMovie != null && newMovie.DoesFileExist ())
        {
          IUrl oldMovie = MimicMovieFile.AquireOldVersion (newMovie);

          if (oldMovie != null)
          {
            mOldMovie.Text = oldMovie.ToFileSystemPath ();
          }
        }
      }
    }

    protected override void OnDialogVisible (EventArgs e)
    {
      base.OnDialogVisible (e);

      mOldMovie.Select ();
    }

    protected override void OnValidateInput (CancelEventArgs e)
    {
      Validator v;
      
      v = new PathValidator ("Old Movie", false);
      ((PathValidator) v).CheckExistFile = true;

      // The existence check runs first; the sameness check below only sees a path that passed it.
      if (!v.TryValidateWithUI (GetControlString (mOldMovie)))
      {
        e.Cancel = true;
        return;
      }

      // Plain string equality: the same file written with different case or as a relative path
      // counts as different.
      if (NewMovie == GetControlString (mOldMovie))
      {
        TELTATRO.AppKit.UserAssistent ua = new TELTATRO.AppKit.UserAssistent ();
        ua.ReportException
        (
          "The new and the old must be different movies."
        );
        
        // Cancelling keeps the dialog open so the user can enter another movie.
        e.Cancel = true;
        return;
      }

      base.OnValidateInput (e);
    }
  }
}
