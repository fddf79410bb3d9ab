namespace TELTATRO.MimicMdiEditorKit
{
	public partial class MimicNewMovieWizardDialogPage
	{
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mRecordNewButton = new System.Windows.Forms.Button();
			this.mNewMovieCollectionButton = new System.Windows.Forms.Button();
			this.mNewMovieFromImageFileButton = new System.Windows.Forms.Button();
			this.mNewMovieFromScreenImageButton = new System.Windows.Forms.Button();
			this.mImportPowerPointButton = new System.Windows.Forms.Button();
			this.mNewBlankMovie = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// mRecordNewButton
			//
			this.mRecordNewButton.BackColor = System.Drawing.SystemColors.Control;
			this.mRecordNewButton.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.recordNewIcon;
			this.mRecordNewButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mRecordNewButton.Location = new System.Drawing.Point(12, 12);
			this.mRecordNewButton.Name = "mRecordNewButton";
			this.mRecordNewButton.Size = new System.Drawing.Size(130, 130);
			this.mRecordNewButton.TabIndex = 2;
			this.mRecordNewButton.UseVisualStyleBackColor = false;
			//
			// mNewMovieCollectionButton
			//
			this.mNewMovieCollectionButton.BackColor = System.Drawing.SystemColors.Control;
			this.mNewMovieCollectionButton.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.fromCollectionIcon;
			this.mNewMovieCollectionButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mNewMovieCollectionButton.Location = new System.Drawing.Point(148, 12);
			this.mNewMovieCollectionButton.Name = "mNewMovieCollectionButton";
			this.mNewMovieCollectionButton.Size = new System.Drawing.Size(130, 130);
			this.mNewMovieCollectionButton.TabIndex = 3;
			this.mNewMovieCollectionButton.UseVisualStyleBackColor = false;
			//
			// mNewMovieFromImageFileButton
			//
			this.mNewMovieFromImageFileButton.BackColor = System.Drawing.SystemColors.Control;
			this.mNewMovieFromImageFileButton.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.newMovieFromImage;
			this.mNewMovieFromImageFileButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mNewMovieFromImageFileButton.Location = new System.Drawing.Point(284, 12);
			this.mNewMovieFromImageFileButton.Name = "mNewMovieFromImageFileButton";
			this.mNewMovieFromImageFileButton.Size = new System.Drawing.Size(130, 130);
			this.mNewMovieFromImageFileButton.TabIndex = 4;
			this.mNewMovieFromImageFileButton.UseVisualStyleBackColor = false;
			//
			// mNewMovieFromScreenImageButton
			//
			this.mNewMovieFromScreenImageButton.BackColor = System.Drawing.SystemColors.Control;
			this.mNewMovieFromScreenImageButton.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.newMovieFromScreen;
			this.mNewMovieFromScreenImageButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mNewMovieFromScreenImageButton.Location = new System.Drawing.Point(12, 148);
			this.mNewMovieFromScreenImageButton.Name = "mNewMovieFromScreenImageButton";
			this.mNewMovieFromScreenImageButton.Size = new System.Drawing.Size(130, 130);
			this.mNewMovieFromScreenImageButton.TabIndex = 5;

			this.mNewMovieFromScreenImageButton.UseVisualStyleBackColor = false;
			//
			// mImportPowerPointButton
			//
			this.mImportPowerPointButton.BackColor = System.Drawing.SystemColors.Control;
			this.mImportPowerPointButton.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.importPowerPoint;
			this.mImportPowerPointButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mImportPowerPointButton.Location = new System.Drawing.Point(148, 148);
			this.mImportPowerPointButton.Name = "mImportPowerPointButton";
			this.mImportPowerPointButton.Size = new System.Drawing.Size(130, 130);
			this.mImportPowerPointButton.TabIndex = 6;
			this.mImportPowerPointButton.UseVisualStyleBackColor = false;
			//
			// mNewBlankMovie
			//
			this.mNewBlankMovie.BackColor = System.Drawing.SystemColors.Control;
			this.mNewBlankMovie.BackgroundImage = global::TELTATRO.MimicMdiEditorKit.Properties.Resources.newBlankMovie;
			this.mNewBlankMovie.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.mNewBlankMovie.Location = new System.Drawing.Point(284, 148);
			this.mNewBlankMovie.Name = "mNewBlankMovie";
			this.mNewBlankMovie.Size = new System.Drawing.Size(130, 130);
			this.mNewBlankMovie.TabIndex = 7;			
			this.mNewBlankMovie.UseVisualStyleBackColor = false;
			//
			// MimicNewMovieWizardDialogPage
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(426, 296);
			this.Controls.Add(this.mNewBlankMovie);
			this.Controls.Add(this.mImportPowerPointButton);
			this.Controls.Add(this.mNewMovieFromScreenImageButton);
			this.Controls.Add(this.mNewMovieFromImageFileButton);
			this.Controls.Add(this.mNewMovieCollectionButton);
			this.Controls.Add(this.mRecordNewButton);
			this.Name = "MimicNewMovieWizardDialogPage";
			this.Text = "MimicNewMovieDialogPage";
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button mRecordNewButton;
		private System.Windows.Forms.Button mNewMovieCollectionButton;
		private System.Windows.Forms.Button mNewMovieFromImageFileButton;
		private System.Windows.Forms.Button mNewMovieFromScreenImageButton;
		private System.Windows.Forms.Button mImportPowerPointButton;
		private System.Windows.Forms.Button mNewBlankMovie;
    }
}
