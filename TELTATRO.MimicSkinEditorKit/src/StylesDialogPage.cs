/*
 * Embeds a full XmlStylesEditor in the Styles page, in the slot that the designer fills with a
 * placeholder list box. The editor is created only on the first OnDialogInit and stripped of save
 * and open abilities. Every init outside preview mode then opens the calling skin editor's
 * computed stylesheet in it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.XmlStylesEditorKit;

namespace TELTATRO.MimicSkinEditorKit
{
	public class StylesDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// mProxy exists only to fix the embedded editor's place and anchoring in the designer. It
		/// is replaced on first init.
		/// </summary>
		private System.Windows.Forms.ListBox mProxy;
		private XmlStylesEditor mStylesEditor;

		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.mProxy = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// mProxy
			// 
			this.mProxy.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			 | System.Windows.Forms.AnchorStyles.Left) 
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.mProxy.FormattingEnabled = true;
			this.mProxy.Location = new System.Drawing.Point(12, 12);
			this.mProxy.Name = "mProxy";
			this.mProxy.Size = new System.Drawing.Size(512, 342);
			this.mProxy.TabIndex = 0;
			// 
			// StylesDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(536, 369);
			this.Controls.Add(this.mProxy);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(552, 405);
			this.Name = "StylesDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Styles";
			this.ResumeLayout(false);
		}
		#endregion

		public StylesDialogPage()
		{
			InitializeComponent();
		}

		protected override void OnAcceptInput (EventArgs e) {
			base.OnAcceptInput (e);
		}

		protected override void OnDialogInit (EventArgs e) {
			base.OnDialogInit (e);
			// The null check means the embedded editor is built once per page, even if init runs
			// again.
			if (mStylesEditor == null) {
				mStylesEditor = new XmlStylesEditor ();
				mStylesEditor.PreInitAsComponent ();
				mStylesEditor.CanUsePanes = false;
				mStylesEditor.CanUseToolStrips = false;
				// The swap happens before Init and Run, so the editor starts in its final place in
				// the page.
				ReplaceControl (mProxy,mStylesEditor);
				mStylesEditor.Init ();
				mStylesEditor.Run ();
				mStylesEditor.CanSave = false;
				mStylesEditor.CanSaveAs = false;
				mStylesEditor.CanSaveTo = false;
				mStylesEditor.CanOpenFiles = false;
				mStylesEditor.CanReload = false;
				mStylesEditor.CanAutoReload = false;
				if (!PreviewMode) {
					MimicSkinEditor editor = FindCallerEditor() as MimicSkinEditor;
					// The undo history is shared only when the skin editor is not modal.
					if (!editor.Modal)
						mStylesEditor.OperationManager = editor.OperationManager;
				}
			}
			// This runs on every init, so the page always shows the current skin file's computed
			// stylesheet.
			if (!PreviewMode) {
				MimicSkinEditor editor = FindCallerEditor() as MimicSkinEditor;
				XmlComputedStylesDocument doc = editor.SkinFile.ComputedStylesheet;
				mStylesEditor.Open (doc);
			}
		}

		protected override void OnDialogVisible (EventArgs e) {
			base.OnDialogVisible (e);
		}

		protected override void OnUpdateUI (Control c) {
			base.OnUpdateUI (c);
		}

	}
}
