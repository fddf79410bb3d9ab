using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMdiEditorKit
{
	public partial class MimicNewMovieWizardDialog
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
            this.SuspendLayout();
            //
            // MimicNewMovieWizardDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 293);
            this.MinimumSize = new System.Drawing.Size(445, 327);
            this.Name = "MimicNewMovieWizardDialog";
            this.Text = "New";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion

		private System.ComponentModel.IContainer components = null;
	}
}
