/*
 * Lays out the dialog: three effect groups (in, out and animation), each a list box above an
 * "Effect Properties..." button, over a Preview group with Play and Stop buttons and a preview
 * control. The Animation group stretches horizontally, and the Preview group and its control
 * stretch in both directions when the dialog is resized.
 */
using TELTATRO.AppKit;
namespace TELTATRO.MimicMovieEditorKit
{
  partial class ShapeAnimationsDialogPage 
  {
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Child components are disposed only on an explicit dispose, not from a finalizer.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.mInEffect = new System.Windows.Forms.ListBox();
      this.mInProperties = new System.Windows.Forms.Button();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.mOutEffect = new System.Windows.Forms.ListBox();
      this.mOutProperties = new System.Windows.Forms.Button();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.mEffect = new System.Windows.Forms.ListBox();
      this.mProperties = new System.Windows.Forms.Button();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.mStop = new System.Windows.Forms.Button();
      this.mPlay = new System.Windows.Forms.Button();
      this.mPreview = new TELTATRO.MoviePlayerKit.MoviePreviewControl();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.SuspendLayout();
      // 
      // mInEffect
      // 
      this.mInEffect.FormattingEnabled = true;
      this.mInEffect.Location = new System.Drawing.Point(21, 30);
      this.mInEffect.Name = "mInEffect";
      this.mInEffect.Size = new System.Drawing.Size(129, 95);
      this.mInEffect.TabIndex = 36;
      // 
      // mInProperties
      // 
      this.mInProperties.Location = new System.Drawing.Point(21, 131);
      this.mInProperties.Name = "mInProperties";
      this.mInProperties.Size = new System.Drawing.Size(129, 23);
      this.mInProperties.TabIndex = 41;
      this.mInProperties.Text = "Effect Properties...";
      this.mInProperties.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.mInEffect);
      this.groupBox1.Controls.Add(this.mInProperties);
      this.groupBox1.Location = new System.Drawing.Point(12, 12);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(178, 172);
      this.groupBox1.TabIndex = 42;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "In Effect";
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.mOutEffect);
      this.groupBox2.Controls.Add(this.mOutProperties);
      this.groupBox2.Location = new System.Drawing.Point(196, 12);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(178, 172);
      this.groupBox2.TabIndex = 43;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Out Effect";
      // 
      // mOutEffect
      // 
      this.mOutEffect.FormattingEnabled = true;
      this.mOutEffect.Location = new System.Drawing.Point(21, 30);
      this.mOutEffect.Name = "mOutEffect";
      this.mOutEffect.Size = new System.Drawing.Size(129, 95);
      this.mOutEffect.TabIndex = 36;
      // 
      // mOutProperties
      // 
      this.mOutProperties.Location = new System.Drawing.Point(21, 131);
      this.mOutProperties.Name = "mOutProperties";
      this.mOutProperties.Size = new System.Drawing.Size(129, 23);
      this.mOutProperties.TabIndex = 41;
      this.mOutProperties.Text = "Effect Properties...";
      this.mOutProperties.UseVisualStyleBackColor = true;
      // 
      // groupBox3
      // 
      this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.groupBox3.Controls.Add(this.mEffect);
      this.groupBox3.Controls.Add(this.mProperties);
      this.groupBox3.Location = new System.Drawing.Point(380, 12);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(178, 172);
      this.groupBox3.TabIndex = 44;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Animation";
      // 
      // mEffect
      // 
      this.mEffect.FormattingEnabled = true;
      this.mEffect.Location = new System.Drawing.Point(21, 30);
      this.mEffect.Name = "mEffect";
      this.mEffect.Size = new System.Drawing.Size(129, 95);
      this.mEffect.TabIndex = 36;
      // 
      // mProperties
      // 
      this.mProperties.Location = new System.Drawing.Point(21, 131);
      this.mProperties.Name = "mProperties";
      this.mProperties.Size = new System.Drawing.Size(129, 23);
      this.mProperties.TabIndex = 41;
      this.mProperties.Text = "Effect Properties...";
      this.mProperties.UseVisualStyleBackColor = true;
      // 
      // groupBox4
      // 
      this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox4.Controls.Add(this.mStop);
      this.groupBox4.Controls.Add(this.mPlay);
      this.groupBox4.Controls.Add(this.mPreview);
      this.groupBox4.Location = new System.Drawing.Point(12, 190);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(546, 178);
      this.groupBox4.TabIndex = 50;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Preview";
      // 
      // mStop
      // 
      this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.mStop.Location = new System.Drawing.Point(88, 145);
      this.mStop.Name = "mStop";
      this.mStop.Size = new System.Drawing.Size(75, 23);
      this.mStop.TabIndex = 45;
      this.mStop.Text = "Stop";
      this.mStop.UseVisualStyleBackColor = true;
      // 
      // mPlay
      // 
      this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.mPlay.Location = new System.Drawing.Point(7, 145);
      this.mPlay.Name = "mPlay";
      this.mPlay.Size = new System.Drawing.Size(75, 23);
      this.mPlay.TabIndex = 44;
      this.mPlay.Text = "Play";
      this.mPlay.UseVisualStyleBackColor = true;
      // 
      // mPreview
      // 
      this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mPreview.EnableAnimations = false;
      this.mPreview.Location = new System.Drawing.Point(6, 19);
      this.mPreview.MovieUrl = null;
      this.mPreview.Name = "mPreview";
      this.mPreview.ScaleToFit = false;
      this.mPreview.Size = new System.Drawing.Size(534, 119);
      this.mPreview.TabIndex = 43;
      // 
      // ShapeAnimationsDialogPage
      // 
      this.ClientSize = new System.Drawing.Size(581, 392);
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBox3);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(589, 426);
      this.Name = "ShapeAnimationsDialogPage";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Animation Effects";
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ListBox mInEffect;
    private System.Windows.Forms.Button mInProperties;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.ListBox mOutEffect;
    private System.Windows.Forms.Button mOutProperties;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.ListBox mEffect;
    private System.Windows.Forms.Button mProperties;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Button mPlay;
    private TELTATRO.MoviePlayerKit.MoviePreviewControl mPreview;
    private System.Windows.Forms.Button mStop;

    /// <summary>
    /// Set once by the constructor. When true, the Reveal entries and the Shake entry are left out
    /// of the lists.
    /// </summary>
    private readonly bool mDisableRevealEffect;
  }
}
