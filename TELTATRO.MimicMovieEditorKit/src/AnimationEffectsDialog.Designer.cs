#pragma warning disable 1591


namespace TELTATRO.MimicMovieEditorKit
{
	partial class AnimationEffectsDialog
	{
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_DeltaX = new TELTATRO.AppKit.CustomNumericUpDown();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mStop = new System.Windows.Forms.Button();
			this.mPlay = new System.Windows.Forms.Button();
			this.mPreview = new TELTATRO.MoviePlayerKit.MoviePreviewControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_Duration = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_DeltaY = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_DeltaX)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Duration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_DeltaY)).BeginInit();
			this.SuspendLayout();
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(369, 259);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 2;
			this.mOK.Text = "OK";
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(450, 259);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 3;
			this.mCancel.Text = "Cancel";
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(15, 25);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(102, 13);
			this.mLabel.TabIndex = 0;
			this.mLabel.Text = "Horizontal Distance:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(193, 25);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "pixels";
			// 
			// sync_attribute_DeltaX
			// 
			this.sync_attribute_DeltaX.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_DeltaX.Location = new System.Drawing.Point(123, 23);
			this.sync_attribute_DeltaX.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.sync_attribute_DeltaX.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_DeltaX.Name = "sync_attribute_DeltaX";
			this.sync_attribute_DeltaX.Size = new System.Drawing.Size(64, 20);
			this.sync_attribute_DeltaX.TabIndex = 1;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mStop);
			this.groupBox4.Controls.Add(this.mPlay);
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(272, 12);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(253, 231);
			this.groupBox4.TabIndex = 1;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mStop
			// 
			this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mStop.Location = new System.Drawing.Point(88, 197);
			this.mStop.Name = "mStop";
			this.mStop.Size = new System.Drawing.Size(75, 23);
			this.mStop.TabIndex = 2;
			this.mStop.Text = "Stop";
			this.mStop.UseVisualStyleBackColor = true;
			// 
			// mPlay
			// 
			this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mPlay.Location = new System.Drawing.Point(7, 198);
			this.mPlay.Name = "mPlay";
			this.mPlay.Size = new System.Drawing.Size(75, 23);
			this.mPlay.TabIndex = 1;
			this.mPlay.Text = "Play";
			this.mPlay.UseVisualStyleBackColor = true;
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.EnableAnimations = false;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.MovieUrl = null;
			this.mPreview.Name = "mPreview";
			this.mPreview.ScaleToFit = true;
			this.mPreview.Size = new System.Drawing.Size(241, 172);
			this.mPreview.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.sync_attribute_Duration);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.sync_attribute_DeltaY);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.mLabel);
			this.groupBox1.Controls.Add(this.sync_attribute_DeltaX);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(254, 231);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(193, 93);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "seconds";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(64, 93);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(50, 13);
			this.label5.TabIndex = 6;
			this.label5.Text = "Duration:";
			// 
			// sync_attribute_Duration
			// 
			this.sync_attribute_Duration.DecimalPlaces = 2;
			this.sync_attribute_Duration.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Duration.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.sync_attribute_Duration.Location = new System.Drawing.Point(123, 91);
			this.sync_attribute_Duration.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Duration.Name = "sync_attribute_Duration";
			this.sync_attribute_Duration.Size = new System.Drawing.Size(64, 20);
			this.sync_attribute_Duration.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(193, 51);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(33, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "pixels";
			// 
			// sync_attribute_DeltaY
			// 
			this.sync_attribute_DeltaY.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_DeltaY.Location = new System.Drawing.Point(123, 49);
			this.sync_attribute_DeltaY.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.sync_attribute_DeltaY.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_DeltaY.Name = "sync_attribute_DeltaY";
			this.sync_attribute_DeltaY.Size = new System.Drawing.Size(64, 20);
			this.sync_attribute_DeltaY.TabIndex = 4;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(15, 51);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Vertical Distance:";
			// 
			// AnimationEffectsDialog
			// 
			this.ClientSize = new System.Drawing.Size(537, 294);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(506, 328);
			this.Name = "AnimationEffectsDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Effect Properties";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_DeltaX)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Duration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_DeltaY)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Label mLabel;
		private System.Windows.Forms.Label label1;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_DeltaX;
		private System.Windows.Forms.GroupBox groupBox4;
		private TELTATRO.MoviePlayerKit.MoviePreviewControl mPreview;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button mPlay;
		private System.Windows.Forms.Label label4;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_DeltaY;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button mStop;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_Duration;
	}
}
#pragma warning restore 1591
