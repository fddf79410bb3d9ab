/*
 * Shows a toolbar's custom script in a disabled, read-only text box and changes it only through a
 * separate editor dialog. Clicking Edit... opens ToolbarScriptDialog with the current text, and on
 * OK copies the result back into the box and commits it with RunOperation. Every other override
 * only forwards to the base Dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicSkinEditorKit
{
	public class ToolbarScriptDialogPage : Dialog
	{
		#region -- Constructors --
		public ToolbarScriptDialogPage() : base()
		{
			InitializeComponent();
		}
		#endregion

		#region -- Dialog events --
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
            if (c == mEditScript)
            {
                // The using block disposes the editor dialog whatever it returns; a result other
                // than OK leaves the text box and the stored script unchanged.
                using (ToolbarScriptDialog dlg = new ToolbarScriptDialog())
                {
                    dlg.Script.Text = sync_innerText_Toolbar_Script.Text;
                    DialogResult result = dlg.Run(this);
                    if (result == DialogResult.OK)
                    {
                        sync_innerText_Toolbar_Script.Text = dlg.Script.Text;
						// The text box is updated first, so the operation commits the edited
						// script.
						RunOperation(sync_innerText_Toolbar_Script);
                    }
                }
                // Returning true marks the click as handled, so the base class never sees the Edit
                // button.
                return true;
 			}
			return base.OnControlClicked(c);
		}

		protected override void OnDialogActivated(EventArgs e)
		{
			base.OnDialogActivated(e);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI (c);
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
		}
        
		protected override void OnSetPath(PropertyPath path, object val)
		{
			base.OnSetPath(path, val);
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
		}

		#endregion

		#region -- Windows Form Designer generated code --
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if (components != null) 
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
	 		}

		private void InitializeComponent()
		{
			this.sync_innerText_Toolbar_Script = new System.Windows.Forms.TextBox();
			this.mEditScript = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sync_innerText_Toolbar_Script
			// 
			this.sync_innerText_Toolbar_Script.AcceptsReturn = true;
			this.sync_innerText_Toolbar_Script.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_innerText_Toolbar_Script.Enabled = false;
			this.sync_innerText_Toolbar_Script.Font = new System.Drawing.Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			this.sync_innerText_Toolbar_Script.Location = new System.Drawing.Point(16, 27);
			this.sync_innerText_Toolbar_Script.Multiline = true;
			this.sync_innerText_Toolbar_Script.Name = "sync_innerText_Toolbar_Script";
			this.sync_innerText_Toolbar_Script.ReadOnly = true;
			this.sync_innerText_Toolbar_Script.Size = new System.Drawing.Size(260, 161);
			this.sync_innerText_Toolbar_Script.TabIndex = 10;
            this.sync_innerText_Toolbar_Script.WordWrap = false;
			// 
			// mEditScript
			// 
			this.mEditScript.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left))));
			this.mEditScript.Location = new System.Drawing.Point(17, 197);
			this.mEditScript.Name = "mEditScript";
			this.mEditScript.Size = new System.Drawing.Size(66, 23);
			this.mEditScript.TabIndex = 11;
			this.mEditScript.Text = "Edit...";
			this.mEditScript.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.mEditScript);
			this.groupBox1.Controls.Add(this.sync_innerText_Toolbar_Script);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(291, 232);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Custom JavaScript to include in Toolbar page:";
			// 
			// ToolbarScriptDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(315, 256);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(331, 292);
			this.Name = "ToolbarScriptDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Custom Script";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private System.ComponentModel.IContainer components;
		private TextBox sync_innerText_Toolbar_Script;
		private Button mEditScript;
		private GroupBox groupBox1;
	}
}
