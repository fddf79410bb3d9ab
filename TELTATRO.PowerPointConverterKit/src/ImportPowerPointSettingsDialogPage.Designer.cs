namespace TELTATRO.PowerPointConverterKit
{
	partial class ImportPowerPointSettingsDialogPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button mBrowseForSource;
		private System.Windows.Forms.TextBox mSourceFile;
		private System.Windows.Forms.Label mSourceFileLabel;
		private System.Windows.Forms.CheckBox mImportSlidesAsStaticImages;
		private System.Windows.Forms.Label mMultiply;
		private System.Windows.Forms.Label mPixels;
		private TELTATRO.AppKit.CustomNumericUpDown mWidth;
		private TELTATRO.AppKit.CustomNumericUpDown mHeight;
		private System.Windows.Forms.Button mBrowseForTarget;
		private System.Windows.Forms.TextBox mTargetFolder;
		private System.Windows.Forms.Label mTargetFolderLabel;
		private System.Windows.Forms.TextBox mMovieName;
		private System.Windows.Forms.Label mMovieNameLabel;
		private System.Windows.Forms.Label mWarning;
		private System.Windows.Forms.CheckBox mChangeMovieSize;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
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
			this.mBrowseForSource = new System.Windows.Forms.Button();
			this.mSourceFile = new System.Windows.Forms.TextBox();
			this.mSourceFileLabel = new System.Windows.Forms.Label();
			this.mImportSlidesAsStaticImages = new System.Windows.Forms.CheckBox();
			this.mMultiply = new System.Windows.Forms.Label();
			this.mPixels = new System.Windows.Forms.Label();
			this.mWidth = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mHeight = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mBrowseForTarget = new System.Windows.Forms.Button();
			this.mTargetFolder = new System.Windows.Forms.TextBox();
			this.mTargetFolderLabel = new System.Windows.Forms.Label();
			this.mMovieName = new System.Windows.Forms.TextBox();
			this.mMovieNameLabel = new System.Windows.Forms.Label();
			this.mWarning = new System.Windows.Forms.Label();
			this.mChangeMovieSize = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.mWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mHeight)).BeginInit();
			this.SuspendLayout();
			// 
			// mBrowseForSource
			// 
			this.mBrowseForSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowseForSource.Location = new System.Drawing.Point(478, 49);
			this.mBrowseForSource.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mBrowseForSource.Name = "mBrowseForSource";
			this.mBrowseForSource.Size = new System.Drawing.Size(35, 20);
			this.mBrowseForSource.TabIndex = 6;
			this.mBrowseForSource.Text = "...";
			// 
			// mSourceFile
			// 
			this.mSourceFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mSourceFile.Location = new System.Drawing.Point(129, 49);
			this.mSourceFile.Name = "mSourceFile";
			this.mSourceFile.Size = new System.Drawing.Size(343, 20);
			this.mSourceFile.TabIndex = 5;
			// 
			// mSourceFileLabel
			// 
			this.mSourceFileLabel.Location = new System.Drawing.Point(12, 52);
			this.mSourceFileLabel.Name = "mSourceFileLabel";
			this.mSourceFileLabel.Size = new System.Drawing.Size(111, 13);
			this.mSourceFileLabel.TabIndex = 4;
			this.mSourceFileLabel.Text = "PowerPoint File:";
			this.mSourceFileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mImportSlidesAsStaticImages
			// 
			this.mImportSlidesAsStaticImages.AutoSize = true;
			this.mImportSlidesAsStaticImages.Checked = true;
			this.mImportSlidesAsStaticImages.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mImportSlidesAsStaticImages.Location = new System.Drawing.Point(129, 157);
			this.mImportSlidesAsStaticImages.Name = "mImportSlidesAsStaticImages";
			this.mImportSlidesAsStaticImages.Size = new System.Drawing.Size(167, 17);
			this.mImportSlidesAsStaticImages.TabIndex = 0;
			this.mImportSlidesAsStaticImages.Text = "Import Slides as Background Images";
			this.mImportSlidesAsStaticImages.UseVisualStyleBackColor = true;
			// 
			// mMultiply
			// 
			this.mMultiply.AutoSize = true;
			this.mMultiply.Location = new System.Drawing.Point(195, 221);
			this.mMultiply.Name = "mMultiply";
			this.mMultiply.Size = new System.Drawing.Size(13, 13);
			this.mMultiply.TabIndex = 2;
			this.mMultiply.Text = "×";
			// 
			// mPixels
			// 
			this.mPixels.AutoSize = true;
			this.mPixels.Location = new System.Drawing.Point(279, 221);
			this.mPixels.Name = "mPixels";
			this.mPixels.Size = new System.Drawing.Size(33, 13);
			this.mPixels.TabIndex = 4;
			this.mPixels.Text = "pixels";
			// 
			// mWidth
			// 
			this.mWidth.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.mWidth.Location = new System.Drawing.Point(129, 219);
			this.mWidth.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.mWidth.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.mWidth.Name = "mWidth";
			this.mWidth.Size = new System.Drawing.Size(60, 20);
			this.mWidth.TabIndex = 1;
			// 
			// mHeight
			// 
			this.mHeight.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.mHeight.Location = new System.Drawing.Point(213, 219);
			this.mHeight.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.mHeight.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.mHeight.Name = "mHeight";
			this.mHeight.Size = new System.Drawing.Size(60, 20);
			this.mHeight.TabIndex = 3;
			// 
			// mBrowseForTarget
			// 
			this.mBrowseForTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowseForTarget.Location = new System.Drawing.Point(478, 85);
			this.mBrowseForTarget.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mBrowseForTarget.Name = "mBrowseForTarget";
			this.mBrowseForTarget.Size = new System.Drawing.Size(35, 20);
			this.mBrowseForTarget.TabIndex = 13;
			this.mBrowseForTarget.Text = "...";
			// 
			// mTargetFolder
			// 
			this.mTargetFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mTargetFolder.Location = new System.Drawing.Point(129, 85);
			this.mTargetFolder.Name = "mTargetFolder";
			this.mTargetFolder.Size = new System.Drawing.Size(343, 20);
			this.mTargetFolder.TabIndex = 12;
			// 
			// mTargetFolderLabel
			// 
			this.mTargetFolderLabel.Location = new System.Drawing.Point(12, 88);
			this.mTargetFolderLabel.Name = "mTargetFolderLabel";
			this.mTargetFolderLabel.Size = new System.Drawing.Size(111, 13);
			this.mTargetFolderLabel.TabIndex = 11;
			this.mTargetFolderLabel.Text = "Target Folder:";
			this.mTargetFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mMovieName
			// 
			this.mMovieName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mMovieName.Location = new System.Drawing.Point(129, 121);
			this.mMovieName.Name = "mMovieName";
			this.mMovieName.Size = new System.Drawing.Size(343, 20);
			this.mMovieName.TabIndex = 15;
			// 
			// mMovieNameLabel
			// 
			this.mMovieNameLabel.Location = new System.Drawing.Point(12, 124);
			this.mMovieNameLabel.Name = "mMovieNameLabel";
			this.mMovieNameLabel.Size = new System.Drawing.Size(111, 13);
			this.mMovieNameLabel.TabIndex = 14;
			this.mMovieNameLabel.Text = "Movie Name:";
			this.mMovieNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mWarning
			// 
			this.mWarning.AutoSize = true;
			this.mWarning.ForeColor = System.Drawing.Color.Red;
			this.mWarning.Location = new System.Drawing.Point(41, 22);
			this.mWarning.Name = "mWarning";
			this.mWarning.Size = new System.Drawing.Size(167, 13);
			this.mWarning.TabIndex = 16;
			this.mWarning.Text = "This operation cannot be undone.";
			// 
			// mChangeMovieSize
			// 
			this.mChangeMovieSize.AutoSize = true;
			this.mChangeMovieSize.Location = new System.Drawing.Point(129, 196);
			this.mChangeMovieSize.Name = "mChangeMovieSize";
			this.mChangeMovieSize.Size = new System.Drawing.Size(118, 17);
			this.mChangeMovieSize.TabIndex = 17;
			this.mChangeMovieSize.Text = "Change Movie Size";
			this.mChangeMovieSize.UseVisualStyleBackColor = true;
			// 
			// ImportPowerPointSettingsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(525, 273);
			this.Controls.Add(this.mChangeMovieSize);
			this.Controls.Add(this.mWarning);
			this.Controls.Add(this.mMultiply);
			this.Controls.Add(this.mImportSlidesAsStaticImages);
			this.Controls.Add(this.mPixels);
			this.Controls.Add(this.mBrowseForTarget);
			this.Controls.Add(this.mWidth);
			this.Controls.Add(this.mHeight);
			this.Controls.Add(this.mTargetFolder);
			this.Controls.Add(this.mTargetFolderLabel);
			this.Controls.Add(this.mMovieName);
			this.Controls.Add(this.mMovieNameLabel);
			this.Controls.Add(this.mBrowseForSource);
			this.Controls.Add(this.mSourceFile);
			this.Controls.Add(this.mSourceFileLabel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(533, 270);
			this.Name = "ImportPowerPointSettingsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Start";
			((System.ComponentModel.ISupportInitialize)(this.mWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mHeight)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
