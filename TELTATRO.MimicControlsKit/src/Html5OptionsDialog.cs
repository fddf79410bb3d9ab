/*
 * Shows a dialog for choosing HTML5 video output formats (WebM and H.264) and, for H.264, the path
 * to an encoder executable. When the dialog becomes visible, it makes sure at least one format is
 * checked and disables the path controls if H.264 is off. Clicking the H.264 box turns those
 * controls on or off, and if the path is empty it runs the file picker instead. The path is read
 * from the shared registry key "UI/FFmpegEncoder" in LoadSettings and is written back in
 * OnValidateInput only after both input checks pass.
 */
namespace TELTATRO.MimicControlsKit {
using System;
using TELTATRO.CoreKit;

public class Html5OptionsDialog : TELTATRO.AppKit.Dialog
{
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.CheckBox sync_attribute_h264;
  private System.Windows.Forms.Button mOpenFFmpeg;
  private System.Windows.Forms.CheckBox sync_attribute_webM;
  private System.Windows.Forms.GroupBox groupBox1;
  private System.Windows.Forms.Label mPathLabel; 
  private System.Windows.Forms.TextBox mFFmpegEncoderPath;
  private System.Windows.Forms.Button mOK;
  private System.Windows.Forms.Button mCancel;
  private System.Windows.Forms.Label label1;

  private void InitializeComponent()
  {
    this.sync_attribute_h264 = new System.Windows.Forms.CheckBox();
    this.mOpenFFmpeg = new System.Windows.Forms.Button();
    this.sync_attribute_webM = new System.Windows.Forms.CheckBox();
    this.groupBox1 = new System.Windows.Forms.GroupBox();
    this.mPathLabel = new System.Windows.Forms.Label();
    this.mFFmpegEncoderPath = new System.Windows.Forms.TextBox();
    this.mOK = new System.Windows.Forms.Button();
    this.mCancel = new System.Windows.Forms.Button();
    this.label1 = new System.Windows.Forms.Label();
    this.groupBox1.SuspendLayout();
    this.SuspendLayout();
    //
    // sync_attribute_h264
    //
    this.sync_attribute_h264.AutoSize = true;
    this.sync_attribute_h264.Location = new System.Drawing.Point(15, 56);
    this.sync_attribute_h264.Name = "sync_attribute_h264";
    this.sync_attribute_h264.Size = new System.Drawing.Size(183, 17);
    this.sync_attribute_h264.TabIndex = 1;
    this.sync_attribute_h264.Text = "MP4/H.264 - Apple Video Format";
    this.sync_attribute_h264.UseVisualStyleBackColor = true;
    //
    // mOpenFFmpeg
    //
    this.mOpenFFmpeg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
    this.mOpenFFmpeg.Location = new System.Drawing.Point(401, 80);
    this.mOpenFFmpeg.Name = "mOpenFFmpeg";
    this.mOpenFFmpeg.Size = new System.Drawing.Size(27, 23);
    this.mOpenFFmpeg.TabIndex = 4;
    this.mOpenFFmpeg.Text = "...";
    this.mOpenFFmpeg.UseVisualStyleBackColor = true;
    //
    // sync_attribute_webM
    //
    this.sync_attribute_webM.AutoSize = true;
    this.sync_attribute_webM.Checked = true;
    this.sync_attribute_webM.CheckState = System.Windows.Forms.CheckState.Checked;
    this.sync_attribute_webM.Location = new System.Drawing.Point(15, 32);
    this.sync_attribute_webM.Name = "sync_attribute_webM";
    this.sync_attribute_webM.Size = new System.Drawing.Size(166, 17);
    this.sync_attribute_webM.TabIndex = 0;
    this.sync_attribute_webM.Text = "WebM - Google Video Format";
    this.sync_attribute_webM.UseVisualStyleBackColor = true;
    //
    // groupBox1
    //
    this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.groupBox1.Controls.Add(this.label1);
    this.groupBox1.Controls.Add(this.mPathLabel);
    this.groupBox1.Controls.Add(this.mFFmpegEncoderPath);
    this.groupBox1.Controls.Add(this.mOpenFFmpeg);
    this.groupBox1.Controls.Add(this.sync_attribute_webM);
    this.groupBox1.Controls.Add(this.sync_attribute_h264);
    this.groupBox1.Location = new System.Drawing.Point(13, 12);
    this.groupBox1.Name = "groupBox1";
    this.groupBox1.Size = new System.Drawing.Size(434, 183);
    this.groupBox1.TabIndex = 0;
    this.groupBox1.TabStop = false;
    this.groupBox1.Text = "Format";
    //
    // mPathLabel
    //
    this.mPathLabel.AutoSize = true;
    this.mPathLabel.Location = new System.Drawing.Point(30, 84);
    this.mPathLabel.Name = "mPathLabel";
    this.mPathLabel.Size = new System.Drawing.Size(87, 13);
    this.mPathLabel.TabIndex = 2;
    this.mPathLabel.Text = "Path to Encoder:";
    //
    // mFFmpegEncoderPath
    //
    this.mFFmpegEncoderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.mFFmpegEncoderPath.Location = new System.Drawing.Point(127, 82);
    this.mFFmpegEncoderPath.Name = "mFFmpegEncoderPath";
    this.mFFmpegEncoderPath.Size = new System.Drawing.Size(268, 20);
    this.mFFmpegEncoderPath.TabIndex = 3;
    //
    // mOK
    //
    this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.mOK.Location = new System.Drawing.Point(291, 201);
    this.mOK.Name = "mOK";
    this.mOK.Size = new System.Drawing.Size(75, 23);
    this.mOK.TabIndex = 1;
    this.mOK.Text = "OK";
    this.mOK.UseVisualStyleBackColor = true;
    //
    // mCancel
    //
    this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.mCancel.Location = new System.Drawing.Point(372, 201);
    this.mCancel.Name = "mCancel";
    this.mCancel.Size = new System.Drawing.Size(75, 23);
    this.mCancel.TabIndex = 2;
    this.mCancel.Text = "Cancel";
    this.mCancel.UseVisualStyleBackColor = true;
    //
    // label1
    //
    this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.label1.AutoEllipsis = true;
    this.label1.Location = new System.Drawing.Point(15, 119);
    this.label1.Name = "label1";
    this.label1.Size = new System.Drawing.Size(405, 48);
    this.label1.TabIndex = 5;
    this.label1.Text = "For complete cross-browser platform compatibility, select all options.  See the H" +
        "elp for more information.";
    //
    // Html5OptionsDialog
    //
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.ClientSize = new System.Drawing.Size(459, 236);
    this.Controls.Add(this.mCancel);
    this.Controls.Add(this.mOK);
    this.Controls.Add(this.groupBox1);
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.MinimumSize = new System.Drawing.Size(475, 274);
    this.Name = "Html5OptionsDialog";
    this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
    this.Text = "HTML5 Options";
    this.groupBox1.ResumeLayout(false);
    this.groupBox1.PerformLayout();
    this.ResumeLayout(false);

  }

  public Html5OptionsDialog()
  {
    InitializeComponent();
    HelpSystemCSHID = "HTML5_Options_Dialog";
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  protected override void OnDialogInit(EventArgs e)
  {
    base.OnDialogInit(e);

    bool isPreviewMode = PreviewMode;
  }

  protected override void OnDialogVisible(EventArgs e)
  {
    base.OnDialogVisible(e);

    // SetMovieFormats runs first, so if both boxes are clear WebM gets checked; H.264 stays
    // unchecked, so the path controls below are still disabled.
    SetMovieFormats();
    if(!sync_attribute_h264.Checked)
    {
      mFFmpegEncoderPath.Enabled = false;
      mOpenFFmpeg.Enabled = false;
      mPathLabel.Enabled = false;

    }
  }

  protected override bool OnControlClicked(System.Windows.Forms.Control c)
  {
    if(c == mOpenFFmpeg)
    {
      OpenSelectFileDialog();
    }
    else if(c == sync_attribute_h264)
    {
      // If H.264 is checked with an empty path, the picker decides the result: a valid file fills
      // the path and enables the controls, and a cancel unchecks the box. With a path already
      // present, the controls are simply enabled again.
      if (sync_attribute_h264.Checked &&
          mFFmpegEncoderPath.Text == String.Empty)
      {
        OpenSelectFileDialog();
      }
      else if(!sync_attribute_h264.Checked)
      {
        mFFmpegEncoderPath.Enabled = false;
        mOpenFFmpeg.Enabled = false;
        mPathLabel.Enabled = false;
      }
      else
      {
        mFFmpegEncoderPath.Enabled = true;
        mOpenFFmpeg.Enabled = true;
        mPathLabel.Enabled = true;
      }
    }

    return base.OnControlClicked(c);
  }

  protected override void LoadSettings()
  {
    base.LoadSettings();

    // The key defaults to null when absent; the stored value is wrapped as a Url and shown as a
    // file-system path.
    TELTATRO.CoreKit.Url storedUrl = new TELTATRO.CoreKit.Url(TELTATRO.CoreKit.Registry.Shared.GetString("UI/FFmpegEncoder", null));
    SetControl(mFFmpegEncoderPath, storedUrl.ToFileSystemPath());
  }

  protected override void SaveSettings()
  {
    base.SaveSettings();
  }

  protected override void OnAcceptInput(EventArgs e)
  {
    base.OnAcceptInput(e);
  }

  protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
  {
    // Two rules: at least one format must be checked, and H.264 needs a path that is not blank or
    // whitespace-only. Either failure cancels the close, and the registry is left untouched.
    if (!sync_attribute_h264.Checked && !sync_attribute_webM.Checked)
    {
      string text = "At least one output video format must be checked.";
      UA.Format(text);
      UA.ReportException();
      e.Cancel = true;
      return;
    }
    if (sync_attribute_h264.Checked &&
        mFFmpegEncoderPath.Text.IsNullOrWhiteSpace())
    {
      string text = "A path to a valid H.264-enabled FFMPEG encoder must be provided.";
      UA.Format(text);
      UA.ReportException();
      e.Cancel = true;
      return;
    }

    // The raw text is saved as typed, without checking that the file exists; that check happens
    // only in the picker.
    TELTATRO.CoreKit.Registry.Shared.Set("UI/FFmpegEncoder", mFFmpegEncoderPath.Text.ToString());

    base.OnValidateInput(e);
  }

  private void OpenSelectFileDialog()
  {
    // This notice appears before every file pick, whether the picker was started from the "..."
    // button or from the H.264 box.
    UA.Prompt("For the H.264/MPEG-4 format, you need to download an encoder. Some encoders may require a small fee. You can obtain a free encoder by visiting the following website and selecting a 'static' build.\n\n http://ffmpeg.zeranoe.com/builds \n\nFor more details, click ? in the top-right.", "H.264/MPEG-4 Encoder Required", "HTML5_Options_Dialog", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

    using (System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog())
    {
      fd.Multiselect = false;
      fd.Filter = "Executable File (.exe)|*.exe";
      System.Windows.Forms.DialogResult result = fd.ShowDialog();

      // The Url is built before the result is checked, but on cancel it is never used because of
      // the return below.
      TELTATRO.CoreKit.IUrl fdFilename = new TELTATRO.CoreKit.Url(fd.FileName);

      //if filedialog cancel then do nothing
      if (result == System.Windows.Forms.DialogResult.Cancel)
      {
        // On cancel, H.264 is unchecked only when there is no path at all, so an earlier path
        // keeps the option on.
        if (mFFmpegEncoderPath.Text == String.Empty)
		{
	        sync_attribute_h264.Checked = false;
	      }
        return;
      }

      if (!fdFilename.DoesFileExist())
      {
        // A file that does not exist unchecks H.264 and leaves the text box holding whatever path
        // it had before.
        sync_attribute_h264.Checked = false;
        string text = "Please select a valid FFmpeg encoder";
        UA.Format(text);
        UA.ReportException();
        return;
      }
      else
      {
        mFFmpegEncoderPath.Enabled = true;
        mOpenFFmpeg.Enabled = true;
        mPathLabel.Enabled = true; 
        mFFmpegEncoderPath.Text = fdFilename.ToFileSystemPath();
      }   
    }
  }

  /// <summary>
  /// WebM is the fallback format whenever neither box is checked.
  /// </summary>
  private void SetMovieFormats()
  {
    if(!sync_attribute_h264.Checked
       && !sync_attribute_webM.Checked)
    {
      sync_attribute_webM.Checked = true;
    }
  }

}
}
