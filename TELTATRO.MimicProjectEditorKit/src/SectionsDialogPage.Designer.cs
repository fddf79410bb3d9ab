namespace TELTATRO.MimicProjectEditorKit
{
	partial class SectionsDialogPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mTable = new System.Windows.Forms.DataGridView();
			this.mUp = new System.Windows.Forms.Button();
			this.mDown = new System.Windows.Forms.Button();
			this.mOpen = new System.Windows.Forms.Button();
			this.mDelete = new System.Windows.Forms.Button();
			this.mTitle = new System.Windows.Forms.Button();
			this.mRename = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mTable
			// 
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.Location = new System.Drawing.Point(106, 12);
			this.mTable.Name = "mTable";
			this.mTable.Size = new System.Drawing.Size(339, 368);
			this.mTable.TabIndex = 4;
			// 
			// mUp
			// 
			this.mUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mUp.Location = new System.Drawing.Point(451, 12);
			this.mUp.Name = "mUp";
			this.mUp.Size = new System.Drawing.Size(64, 23);
			this.mUp.TabIndex = 5;
			this.mUp.Text = "Up";
			this.mUp.UseVisualStyleBackColor = true;
			// 
			// mDown
			// 
			this.mDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mDown.Location = new System.Drawing.Point(451, 41);
			this.mDown.Name = "mDown";
			this.mDown.Size = new System.Drawing.Size(64, 23);
			this.mDown.TabIndex = 6;
			this.mDown.Text = "Down";
			this.mDown.UseVisualStyleBackColor = true;
			// 
			// mOpen
			// 
			this.mOpen.Location = new System.Drawing.Point(9, 71);
			this.mOpen.Name = "mOpen";
			this.mOpen.Size = new System.Drawing.Size(91, 23);
			this.mOpen.TabIndex = 2;
			this.mOpen.Text = "Open";
			this.mOpen.UseVisualStyleBackColor = true;
			// 
			// mDelete
			// 
			this.mDelete.Location = new System.Drawing.Point(9, 100);
			this.mDelete.Name = "mDelete";
			this.mDelete.Size = new System.Drawing.Size(91, 23);
			this.mDelete.TabIndex = 3;
			this.mDelete.Text = "Delete...";
			this.mDelete.UseVisualStyleBackColor = true;
			// 
			// mTitle
			// 
			this.mTitle.Location = new System.Drawing.Point(9, 41);
			this.mTitle.Name = "mTitle";
			this.mTitle.Size = new System.Drawing.Size(91, 23);
			this.mTitle.TabIndex = 1;
			this.mTitle.Text = "Change Title...";
			this.mTitle.UseVisualStyleBackColor = true;
			// 
			// mRename
			// 
			this.mRename.Location = new System.Drawing.Point(9, 12);
			this.mRename.Name = "mRename";
			this.mRename.Size = new System.Drawing.Size(91, 23);
			this.mRename.TabIndex = 0;
			this.mRename.Text = "Rename...";
			this.mRename.UseVisualStyleBackColor = true;
			// 
			// SectionsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(549, 392);
			this.Controls.Add(this.mRename);
			this.Controls.Add(this.mTitle);
			this.Controls.Add(this.mDelete);
			this.Controls.Add(this.mOpen);
			this.Controls.Add(this.mDown);
			this.Controls.Add(this.mUp);
			this.Controls.Add(this.mTable);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "SectionsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Basic";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.DataGridView mTable;
		private System.Windows.Forms.Button mUp;
		private System.Windows.Forms.Button mDown;
		private System.Windows.Forms.Button mOpen;
		private System.Windows.Forms.Button mDelete;
		private System.Windows.Forms.Button mTitle;
		private System.Windows.Forms.Button mRename;
	}
}
