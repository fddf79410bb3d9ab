/*
 * Edits the start and sweep angles of a semi-oval shape, using two numeric boxes each capped at
 * 360, above a preview control. Every event except UI updates is passed to the Dialog base class.
 * OnUpdateUI redraws the preview instead, skipping the redraw while a focus-change update is in
 * progress or in preview mode. It never calls the base implementation.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using System.ComponentModel;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;

namespace TELTATRO.CaptureEditorKit
{
    public class SemiOvalShapeDialogPage : Dialog
    {
		public SemiOvalShapeDialogPage()
        {
            InitializeComponent();
        }

        #region SyncEvents

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit( e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible( e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control e)
        {
            // Returning here skips the redraw for updates triggered only by focus moving between
            // controls.
            if (CommandRouter.InChangedFocusUpdate) return;

            // In preview mode the preview control is left untouched.
            if (!PreviewMode)
            {
                mPreview.UpdatePreview();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both angle boxes set a Maximum of 360 and an initial value of 0; no Minimum is set here.
        /// </summary>
        private void InitializeComponent()
        {
			this.mPointerGroup = new System.Windows.Forms.GroupBox();
			this.sync_attribute_SweepAngle = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_StartAngle = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.mPointerGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_SweepAngle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartAngle)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			//
			// mPointerGroup
			//
			this.mPointerGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
			System.Windows.Forms.AnchorStyles.Right)));
			this.mPointerGroup.Controls.Add(this.sync_attribute_SweepAngle);
			this.mPointerGroup.Controls.Add(this.sync_attribute_StartAngle);
			this.mPointerGroup.Controls.Add(this.label1);
			this.mPointerGroup.Controls.Add(this.label20);
			this.mPointerGroup.Location = new System.Drawing.Point(12, 12);
			this.mPointerGroup.Name = "mPointerGroup";
			this.mPointerGroup.Size = new System.Drawing.Size(565, 100);
			this.mPointerGroup.TabIndex = 2;
			this.mPointerGroup.TabStop = false;
			this.mPointerGroup.Text = "Options";
			//
			// sync_attribute_SweepAngle
			//
			this.sync_attribute_SweepAngle.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_SweepAngle.Location = new System.Drawing.Point(115, 58);
			this.sync_attribute_SweepAngle.Maximum = new decimal(new int[] {
			360,
			0,
			0,
			0});
			this.sync_attribute_SweepAngle.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_SweepAngle.Name = "sync_attribute_SweepAngle";
			this.sync_attribute_SweepAngle.Size = new System.Drawing.Size(74, 20);
			this.sync_attribute_SweepAngle.TabIndex = 22;
			//
			// sync_attribute_StartAngle
			//
			this.sync_attribute_StartAngle.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_StartAngle.Location = new System.Drawing.Point(115, 29);
			this.sync_attribute_StartAngle.Maximum = new decimal(new int[] {
			360,
			0,
			0,
			0});
			this.sync_attribute_StartAngle.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_StartAngle.Name = "sync_attribute_StartAngle";
			this.sync_attribute_StartAngle.Size = new System.Drawing.Size(74, 20);
			this.sync_attribute_StartAngle.TabIndex = 21;
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 31);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(62, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "Start Angle:";
			//
			// label20
			//
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(13, 60);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(73, 13);
			this.label20.TabIndex = 17;
			this.label20.Text = "Sweep Angle:";
			//
			// groupBox4
			//
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) |
			System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 118);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(565, 273);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			//
			// mPreview
			//
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) |
			System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(548, 248);
			this.mPreview.TabIndex = 0;
			//
			// SemiOvalShapeDialogPage
			//
			this.ClientSize = new System.Drawing.Size(589, 403);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.mPointerGroup);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "SemiOvalShapeDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Semi-oval";
			this.mPointerGroup.ResumeLayout(false);
			this.mPointerGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_SweepAngle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_StartAngle)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

        }

		private IContainer components;
		private GroupBox mPointerGroup;
		private CustomNumericUpDown sync_attribute_SweepAngle;
		private CustomNumericUpDown sync_attribute_StartAngle;
		private Label label1;
		private Label label20;
		private GroupBox groupBox4;
		private EditorShapePreviewControl mPreview;
    }
}
