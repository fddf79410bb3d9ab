/*
 * Dialog page where a line's start cap, end cap and join are chosen from three list boxes, with a
 * preview of the editor's selected shape below them. OnDialogInit fills each list box with its
 * item list. Every UI update then redraws the preview as a polyline, unless the dialog is in
 * preview mode or focus is changing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.X.Drawing;
using TELTATRO.AppKit.Attributes;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Dialog page for line start cap, end cap and join options
	/// </summary>
	public class LineOptionsDialogPage : Dialog
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBox4;
		private EditorShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListBox sync_ndattribute_LineStartCap;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ListBox sync_ndattribute_LineJoin;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ListBox sync_ndattribute_LineEndCap;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Releases the resources used by the DialogPage.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.sync_ndattribute_LineJoin = new System.Windows.Forms.ListBox();
			this.label6 = new System.Windows.Forms.Label();
			this.sync_ndattribute_LineEndCap = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.sync_ndattribute_LineStartCap = new System.Windows.Forms.ListBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 216);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(565, 175);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(548, 150);
			this.mPreview.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.sync_ndattribute_LineJoin);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.sync_ndattribute_LineEndCap);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.sync_ndattribute_LineStartCap);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(565, 198);
			this.groupBox2.TabIndex = 33;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Line Options";
			// 
			// sync_ndattribute_LineJoin
			// 
			this.sync_ndattribute_LineJoin.FormattingEnabled = true;
			this.sync_ndattribute_LineJoin.IntegralHeight = false;
			this.sync_ndattribute_LineJoin.Location = new System.Drawing.Point(344, 55);
			this.sync_ndattribute_LineJoin.Name = "sync_ndattribute_LineJoin";
			this.sync_ndattribute_LineJoin.Size = new System.Drawing.Size(118, 126);
			this.sync_ndattribute_LineJoin.TabIndex = 28;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(341, 39);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(49, 13);
			this.label6.TabIndex = 27;
			this.label6.Text = "Line Join";
			// 
			// sync_ndattribute_LineEndCap
			// 
			this.sync_ndattribute_LineEndCap.FormattingEnabled = true;
			this.sync_ndattribute_LineEndCap.IntegralHeight = false;
			this.sync_ndattribute_LineEndCap.Location = new System.Drawing.Point(187, 55);
			this.sync_ndattribute_LineEndCap.Name = "sync_ndattribute_LineEndCap";
			this.sync_ndattribute_LineEndCap.Size = new System.Drawing.Size(118, 126);
			this.sync_ndattribute_LineEndCap.TabIndex = 26;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(184, 39);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 25;
			this.label3.Text = "End Cap:";
			// 
			// sync_ndattribute_LineStartCap
			// 
			this.sync_ndattribute_LineStartCap.FormattingEnabled = true;
			this.sync_ndattribute_LineStartCap.IntegralHeight = false;
			this.sync_ndattribute_LineStartCap.Location = new System.Drawing.Point(28, 55);
			this.sync_ndattribute_LineStartCap.Name = "sync_ndattribute_LineStartCap";
			this.sync_ndattribute_LineStartCap.Size = new System.Drawing.Size(118, 126);
			this.sync_ndattribute_LineStartCap.TabIndex = 24;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(25, 39);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(54, 13);
			this.label5.TabIndex = 23;
			this.label5.Text = "Start Cap:";
			// 
			// LineOptionsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(589, 403);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox4);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "LineOptionsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Line Options";
			this.groupBox4.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
	
		public LineOptionsDialogPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		protected override void OnDialogInit( EventArgs e )
		{
			base.OnDialogInit(e);

			// Each list box gets its own item list instance; the two cap lists do not share one.
			AddList( this.sync_ndattribute_LineEndCap, new LineCapDialogItemList(true, true), true );
			AddList( this.sync_ndattribute_LineStartCap, new LineCapDialogItemList(true, true), true );
			AddList( this.sync_ndattribute_LineJoin, new LineJoinDialogItemList(true, true), true );
		}
	
		protected override void OnDialogVisible( EventArgs e )
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnAcceptInput( EventArgs e )
		{
			base.OnAcceptInput(e);
		}
		
		protected override void OnValidateInput( CancelEventArgs e )
		{
			base.OnValidateInput(e);
		}
		
		protected override void OnUpdateUI(Control e)
		{
			// Skipped during focus-change updates, so moving between controls does not rebuild the
			// preview.
			if ( CommandRouter.InChangedFocusUpdate )
			{
				return;
			}
			
			if ( !PreviewMode )
			{
				// Passing "Polyline" makes a newly created preview shape a polyline, whatever the
				// selected shape's Type attribute says. Its XML still comes from the editor's
				// selection whenever an editor is found.
				this.mPreview.UpdatePreview("Polyline");
			}
		}
		
		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}
		
	}
}
