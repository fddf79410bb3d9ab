/*
 * Dialog with one numeric field for how many seconds a shape's message is shown, limited to at
 * most 1000 in InitializeComponent. All its overrides only pass through to the Dialog base class.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class ShapeMessageTimeSpanDialogPage : Dialog
	{
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    /// <summary>
    /// Seconds field; its upper limit of 1000 is the only range set in InitializeComponent.
    /// </summary>
    private CustomNumericUpDown sync_attribute_ShapeTimeSpanSeconds;
    private Label label3;
    public ShapeMessageTimeSpanDialogPage()
    {
      // required for Win Form Designer support
      InitializeComponent();
    }
    /// <summary>
    /// Adds nothing to the base dialog setup; every lifecycle step is left to Dialog.
    /// </summary>
    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit (e);
      
      
    }
    protected override void OnDialogVisible(EventArgs e)
    {
      base.OnDialogVisible(e);
    }
    protected override void OnAcceptInput(EventArgs e)
    {
      base.OnAcceptInput(e);
    }
    protected override void OnValidateInput(CancelEventArgs e)
    {
      base.OnValidateInput(e);
    }
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose (disposing);
    }
		
    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.label1 = new Label ();
      this.sync_attribute_ShapeTimeSpanSeconds = new CustomNumericUpDown ();
      this.label3 = new Label ();
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ShapeTimeSpanSeconds)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize=true;
      label1.Location = new Point (20, 21);
      label1.Name = "label1";
      label1.Size = new Size (104, 13);
      label1.TabIndex = 0;
      label1.Text = "Display message for:";
      // 
      // sync_attribute_ShapeTimeSpanSeconds
      // 
      sync_attribute_ShapeTimeSpanSeconds.Location = new Point (130, 19);
      this.sync_attribute_ShapeTimeSpanSeconds.Maximum = new decimal (new int[] {
      1000,
      0,
      0,
      0});
      sync_attribute_ShapeTimeSpanSeconds.Name = "sync_attribute_ShapeTimeSpanSeconds";
      sync_attribute_ShapeTimeSpanSeconds.Size = new Size (52, 20);
      sync_attribute_ShapeTimeSpanSeconds.TabIndex = 1;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      label3.Location = new Point (188, 21);
      label3.Name = "label3";
      label3.Size = new Size (47, 13);
      label3.TabIndex = 2;
      label3.Text = "seconds";
      // 
      // ShapeMessageTimeSpanDialogPage
      // 
      this.ClientSize = new Size (426, 165);
      this.Controls.Add (this.label3);
      this.Controls.Add (this.sync_attribute_ShapeTimeSpanSeconds);
      this.Controls.Add (this.label1);
      this.Name = "ShapeMessageTimeSpanDialogPage";
      this.MinimumSize = new Size (270, 92);
      this.SizeGripStyle = SizeGripStyle.Show;
      this.MinimizeBox = false;
      this.Text = "Time Span";
      ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ShapeTimeSpanSeconds)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
	}
}
