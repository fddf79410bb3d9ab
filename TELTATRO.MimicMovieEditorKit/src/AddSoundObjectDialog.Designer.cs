using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.MimicMovieEditorKit
{
   partial class AddSoundObjectDialog
   {
      #region Instance Variables

      private System.ComponentModel.IContainer components = null;
      private Button mOK;
      private Button mCancel;
      private ListBox mSoundList;
      private Button mPlay;
      private Button mImport;
      private SplitContainer splitContainer1;
      private SplitContainer splitContainer2;
      private Button mPause;
      private Button mRecordStop;
      private Dalretro.Audio.SoundLevelMeter mSoundLevelMeter;
      private ToolTip mToolTip;
      private ComboBox mAudioInput;
      private ComboBox mSoundLibrarySource;
      private Button mStop;

      #endregion

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.mOK = new System.Windows.Forms.Button();
         this.mCancel = new System.Windows.Forms.Button();
         this.mSoundList = new System.Windows.Forms.ListBox();
         this.mPlay = new System.Windows.Forms.Button();
         this.mImport = new System.Windows.Forms.Button();
         this.splitContainer1 = new System.Windows.Forms.SplitContainer();
         this.mStop = new System.Windows.Forms.Button();
         this.mSoundLibrarySource = new System.Windows.Forms.ComboBox();
         this.splitContainer2 = new System.Windows.Forms.SplitContainer();
         this.mAudioInput = new System.Windows.Forms.ComboBox();
         this.mSoundLevelMeter = new Dalretro.Audio.SoundLevelMeter();
         this.mPause = new System.Windows.Forms.Button();
         this.mRecordStop = new System.Windows.Forms.Button();
         this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
         this.splitContainer1.Panel1.SuspendLayout();
         this.splitContainer1.Panel2.SuspendLayout();
         this.splitContainer1.SuspendLayout();
         this.splitContainer2.Panel1.SuspendLayout();
         this.splitContainer2.Panel2.SuspendLayout();
         this.splitContainer2.SuspendLayout();
         this.SuspendLayout();
         // 
         // mOK
         // 
         this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.mOK.Location = new System.Drawing.Point(483, 235);
         this.mOK.Name = "mOK";
         this.mOK.Size = new System.Drawing.Size(75, 23);
         this.mOK.TabIndex = 1;
         this.mOK.Text = "OK";
         // 
         // mCancel
         // 
         this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.mCancel.Location = new System.Drawing.Point(565, 235);
         this.mCancel.Name = "mCancel";
         this.mCancel.Size = new System.Drawing.Size(75, 23);
         this.mCancel.TabIndex = 2;
         this.mCancel.Text = "Cancel";
         // 
         // mSoundList
         // 
         this.mSoundList.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.mSoundList.Location = new System.Drawing.Point(9, 42);
         this.mSoundList.Name = "mSoundList";
         this.mSoundList.Size = new System.Drawing.Size(372, 121);
         this.mSoundList.TabIndex = 1;
         // 
         // mPlay
         // 
         this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.mPlay.BackColor = System.Drawing.SystemColors.Control;
         this.mPlay.Location = new System.Drawing.Point(9, 175);
         this.mPlay.Name = "mPlay";
         this.mPlay.Size = new System.Drawing.Size(30, 30);
         this.mPlay.TabIndex = 2;
         this.mToolTip.SetToolTip(this.mPlay, "Preview the selected sound.");
         this.mPlay.UseVisualStyleBackColor = false;
         // 
         // mImport
         // 
         this.mImport.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mImport.BackColor = System.Drawing.SystemColors.Control;
         this.mImport.Location = new System.Drawing.Point(0, 0);
         this.mImport.Name = "mImport";
         this.mImport.Size = new System.Drawing.Size(220, 35);
         this.mImport.TabIndex = 0;
         this.mImport.Text = "Import new sound...";
         this.mToolTip.SetToolTip(this.mImport, "Import an external sound file into the movie sound library.");
         this.mImport.UseVisualStyleBackColor = false;
         // 
         // splitContainer1
         // 
         this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
         this.splitContainer1.IsSplitterFixed = true;
         this.splitContainer1.Location = new System.Drawing.Point(12, 12);
         this.splitContainer1.Name = "splitContainer1";
         // 
         // splitContainer1.Panel1
         // 
         this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.splitContainer1.Panel1.Controls.Add(this.mStop);
         this.splitContainer1.Panel1.Controls.Add(this.mSoundLibrarySource);
         this.splitContainer1.Panel1.Controls.Add(this.mPlay);
         this.splitContainer1.Panel1.Controls.Add(this.mSoundList);
         this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(6);
         this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.splitContainer1.Panel1MinSize = 125;
         // 
         // splitContainer1.Panel2
         // 
         this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
         this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(4);
         this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.splitContainer1.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.splitContainer1.Size = new System.Drawing.Size(628, 212);
         this.splitContainer1.SplitterDistance = 390;
         this.splitContainer1.TabIndex = 0;
         // 
         // mStop
         // 
         this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.mStop.BackColor = System.Drawing.SystemColors.Control;
         this.mStop.Location = new System.Drawing.Point(45, 175);
         this.mStop.Name = "mStop";
         this.mStop.Size = new System.Drawing.Size(30, 30);
         this.mStop.TabIndex = 5;
         this.mToolTip.SetToolTip(this.mStop, "Stop the preview.");
         this.mStop.UseVisualStyleBackColor = false;
         // 
         // mSoundLibrarySource
         // 
         this.mSoundLibrarySource.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mSoundLibrarySource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.mSoundLibrarySource.FormattingEnabled = true;
         this.mSoundLibrarySource.Location = new System.Drawing.Point(9, 11);
         this.mSoundLibrarySource.Name = "mSoundLibrarySource";
         this.mSoundLibrarySource.Size = new System.Drawing.Size(374, 21);
         this.mSoundLibrarySource.TabIndex = 4;
         // 
         // splitContainer2
         // 
         this.splitContainer2.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.splitContainer2.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.splitContainer2.Location = new System.Drawing.Point(7, 7);
         this.splitContainer2.Name = "splitContainer2";
         this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
         // 
         // splitContainer2.Panel1
         // 
         this.splitContainer2.Panel1.BackColor = System.Drawing.SystemColors.Control;
         this.splitContainer2.Panel1.Controls.Add(this.mImport);
         this.splitContainer2.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
         // 
         // splitContainer2.Panel2
         // 
         this.splitContainer2.Panel2.BackColor = System.Drawing.SystemColors.Control;
         this.splitContainer2.Panel2.Controls.Add(this.mAudioInput);
         this.splitContainer2.Panel2.Controls.Add(this.mSoundLevelMeter);
         this.splitContainer2.Panel2.Controls.Add(this.mPause);
         this.splitContainer2.Panel2.Controls.Add(this.mRecordStop);
         this.splitContainer2.Panel2.Padding = new System.Windows.Forms.Padding(2);
         this.splitContainer2.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.splitContainer2.Panel2MinSize = 100;
         this.splitContainer2.Size = new System.Drawing.Size(220, 198);
         this.splitContainer2.SplitterDistance = 38;
         this.splitContainer2.SplitterWidth = 6;
         this.splitContainer2.TabIndex = 9;
         // 
         // mAudioInput
         // 
         this.mAudioInput.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.mAudioInput.FormattingEnabled = true;
         this.mAudioInput.Location = new System.Drawing.Point(5, 11);
         this.mAudioInput.Name = "mAudioInput";
         this.mAudioInput.Size = new System.Drawing.Size(140, 21);
         this.mAudioInput.TabIndex = 3;
         // 
         // mSoundLevelMeter
         // 
         this.mSoundLevelMeter.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mSoundLevelMeter.BackColor = System.Drawing.Color.Black;
         this.mSoundLevelMeter.ForeColor = System.Drawing.Color.Lime;
         this.mSoundLevelMeter.Location = new System.Drawing.Point(5, 41);
         this.mSoundLevelMeter.Name = "mSoundLevelMeter";
         this.mSoundLevelMeter.OwnerDraw = false;
         this.mSoundLevelMeter.Size = new System.Drawing.Size(210, 108);
         this.mSoundLevelMeter.TabIndex = 2;
         this.mSoundLevelMeter.Text = "soundLevelMeter1";
         // 
         // mPause
         // 
         this.mPause.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mPause.BackColor = System.Drawing.SystemColors.Control;
         this.mPause.Location = new System.Drawing.Point(185, 5);
         this.mPause.MinimumSize = new System.Drawing.Size(30, 30);
         this.mPause.Name = "mPause";
         this.mPause.Size = new System.Drawing.Size(30, 30);
         this.mPause.TabIndex = 1;
         this.mToolTip.SetToolTip(this.mPause, "Pause recording.");
         this.mPause.UseVisualStyleBackColor = false;
         // 
         // mRecordStop
         // 
         this.mRecordStop.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mRecordStop.BackColor = System.Drawing.SystemColors.Control;
         this.mRecordStop.Location = new System.Drawing.Point(152, 5);
         this.mRecordStop.Name = "mRecordStop";
         this.mRecordStop.Size = new System.Drawing.Size(30, 30);
         this.mRecordStop.TabIndex = 0;
         this.mToolTip.SetToolTip(this.mRecordStop, "Record a new sound and save it to the movie sound library.");
         this.mRecordStop.UseVisualStyleBackColor = false;
         // 
         // AddSoundObjectDialog
         // 
         this.AcceptButton = this.mOK;
         this.CancelButton = this.mCancel;
         this.ClientSize = new System.Drawing.Size(652, 270);
         this.Controls.Add(this.splitContainer1);
         this.Controls.Add(this.mCancel);
         this.Controls.Add(this.mOK);
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(420, 270);
         this.Name = "AddSoundObjectDialog";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.Text = "Add Sound to Frame";
         this.splitContainer1.Panel1.ResumeLayout(false);
         this.splitContainer1.Panel2.ResumeLayout(false);
         this.splitContainer1.ResumeLayout(false);
         this.splitContainer2.Panel1.ResumeLayout(false);
         this.splitContainer2.Panel2.ResumeLayout(false);
         this.splitContainer2.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      #endregion
   }
}
