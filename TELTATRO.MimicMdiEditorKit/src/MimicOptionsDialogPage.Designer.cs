namespace TELTATRO.MimicMdiEditorKit
{
    public partial class MimicOptionsDialogPage
    {
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
	    {
            this.sync_rootregistry_KeepShapeTimeSpanRatio = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // sync_rootregistry_KeepShapeTimeSpanRatio
            // 
            this.sync_rootregistry_KeepShapeTimeSpanRatio.AutoSize = true;
            this.sync_rootregistry_KeepShapeTimeSpanRatio.Location = new System.Drawing.Point(27, 24);
            this.sync_rootregistry_KeepShapeTimeSpanRatio.Name = "sync_rootregistry_KeepShapeTimeSpanRatio";
            this.sync_rootregistry_KeepShapeTimeSpanRatio.Size = new System.Drawing.Size(343, 17);
            this.sync_rootregistry_KeepShapeTimeSpanRatio.TabIndex = 0;
            this.sync_rootregistry_KeepShapeTimeSpanRatio.Text = "Adjust shape timespans automatically when frame timespan changes";
            this.sync_rootregistry_KeepShapeTimeSpanRatio.UseVisualStyleBackColor = true;
            // 
            // MimicOptionsDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(467, 64);
            this.Controls.Add(this.sync_rootregistry_KeepShapeTimeSpanRatio);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(475, 100);
            this.Name = "MimicOptionsDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Mimic";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox sync_rootregistry_KeepShapeTimeSpanRatio;
    }
}
