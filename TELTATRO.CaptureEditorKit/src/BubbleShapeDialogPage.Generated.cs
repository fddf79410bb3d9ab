/*
 * Builds a resizable dialog page with pointer tip, curve and base settings plus a shape preview.
 * The constructor runs InitializeComponent, which creates the controls, places them in three group
 * boxes and sets their designer ranges. OnDialogInit then fills the base edge list and widens both
 * tip ranges. On each UI update, the page enables the minimum width box according to the unit of
 * the base width and, outside focus-change passes and preview mode, redraws the preview. Dispose
 * releases the components container when one exists.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;

namespace TELTATRO.CaptureEditorKit {

    /// <summary>
    /// Settings page for the bubble pointer: tip position, curved sides, curve factor, and base
    /// edge and width, with a live preview.
    /// </summary>
    public class BubbleShapeDialogPage : TELTATRO.AppKit.Dialog {
        
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label mLabelTipX;
        private System.Windows.Forms.Label mLabelTipY;

	    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TipX;
	    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TipY;

	    private System.Windows.Forms.GroupBox mPointerGroup;
	    private System.Windows.Forms.Label mTipYPixels;
	    private System.Windows.Forms.Label mTipXPixels;
	    private System.Windows.Forms.GroupBox groupBox4;
	    private EditorShapePreviewControl mPreview;
	    /// <summary>
	    /// ThreeState lets this box show an indeterminate state as well as checked and unchecked.
	    /// </summary>
	    private System.Windows.Forms.CheckBox sync_attribute_CurvedPointer;
	    /// <summary>
	    /// InitializeComponent limits this box to -1000 through 1000; the minimum's int array has
	    /// the sign bit set in its last element, which makes that decimal negative.
	    /// </summary>
	    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_CurveFactor;
	    private System.Windows.Forms.Label label20;
	    /// <summary>
	    /// Allows percentage, as-is and default entries with percentage as the default unit;
	    /// OnUpdateUI reads its unit to decide whether the minimum width box is enabled.
	    /// </summary>
	    private TELTATRO.ControlsKit.CssLengthControl sync_attribute_BaseWidth;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.Label label5;
	    private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_BaseMinWidth;
	    private System.Windows.Forms.Label label4;
	    private System.Windows.Forms.GroupBox groupBox1;
	    private System.Windows.Forms.Label label2;
	    private System.Windows.Forms.ComboBox sync_attribute_BaseEdge;

	    public BubbleShapeDialogPage() {
		    InitializeComponent();
	    }

	    protected override void OnDialogInit(EventArgs e) {
		    base.OnDialogInit(e);

		    // Clear before adding so a repeated init does not duplicate the edge entries.
		    ClearList(sync_attribute_BaseEdge);
		    // The list is a DropDownList, so these five entries are the only choices the user can
		    // pick.
		    AddList(sync_attribute_BaseEdge, "Auto", "Auto");
		    AddList(sync_attribute_BaseEdge, "Left", "Left");
		    AddList(sync_attribute_BaseEdge, "Right", "Right");
		    AddList(sync_attribute_BaseEdge, "Top", "Top");
		    AddList(sync_attribute_BaseEdge, "Bottom", "Bottom");
		    // Start on "Auto", the first entry added above.
		    sync_attribute_BaseEdge.SelectedIndex = 0;

		    // The tip may sit outside the bubble on any side, so both axes accept negative offsets
		    // within plus or minus 10000 pixels.
		    sync_attribute_TipY.Minimum = -10000;
		    sync_attribute_TipY.Maximum = 10000;
		    sync_attribute_TipX.Minimum = -10000;
		    sync_attribute_TipX.Maximum = 10000;
	    }

	    protected override void OnDialogVisible(EventArgs e) {
		    base.OnDialogVisible(e);
	    }

	    protected override void OnAcceptInput(EventArgs e) {
		    base.OnAcceptInput(e);
	    }

	    protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
		    base.OnValidateInput(e);
	    }

	    protected override void OnUpdateUI(Control e) {
		    // Skip the update during a focus-change pass so enabling controls and redrawing the
		    // preview happen only on real updates.
		    if (CommandRouter.InChangedFocusUpdate) {
			    return;
		    }
		
		    // Min width is a pixel count (its label reads "pixels"), so it only applies when the
		    // base width is a percentage; for pixel widths and other units it stays disabled.
		    sync_attribute_BaseMinWidth.Enabled = new Value(sync_attribute_BaseWidth.Value).Unit == Unit.Percentage;
		
		    // In preview mode the preview is not refreshed from here.
		    if (!PreviewMode) {
			    UpdatePreview();
		    }
	    }

	    protected void UpdatePreview() {
	        mPreview.UpdatePreview();
	    }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and SuspendLayout defer value checks and layout until every property is set;
        /// EndInit and ResumeLayout at the end apply them together.
        /// </summary>
        private void InitializeComponent()
        {
        	this.mLabelTipX = new System.Windows.Forms.Label();
        	this.mLabelTipY = new System.Windows.Forms.Label();
        	this.sync_attribute_TipX = new TELTATRO.AppKit.CustomNumericUpDown();
        	this.sync_attribute_TipY = new TELTATRO.AppKit.CustomNumericUpDown();
        	this.mPointerGroup = new System.Windows.Forms.GroupBox();
        	this.sync_attribute_CurvedPointer = new System.Windows.Forms.CheckBox();
        	this.sync_attribute_CurveFactor = new TELTATRO.AppKit.CustomNumericUpDown();
        	this.label20 = new System.Windows.Forms.Label();
        	this.mTipYPixels = new System.Windows.Forms.Label();
        	this.mTipXPixels = new System.Windows.Forms.Label();
        	this.label5 = new System.Windows.Forms.Label();
        	this.sync_attribute_BaseMinWidth = new TELTATRO.AppKit.CustomNumericUpDown();
        	this.label4 = new System.Windows.Forms.Label();
        	this.sync_attribute_BaseWidth = new TELTATRO.ControlsKit.CssLengthControl();
        	this.label1 = new System.Windows.Forms.Label();
        	this.groupBox4 = new System.Windows.Forms.GroupBox();
        	this.groupBox1 = new System.Windows.Forms.GroupBox();
        	this.sync_attribute_BaseEdge = new System.Windows.Forms.ComboBox();
        	this.label2 = new System.Windows.Forms.Label();
        	this.mPreview = new EditorShapePreviewControl();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipX)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipY)).BeginInit();
        	this.mPointerGroup.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BaseMinWidth)).BeginInit();
        	this.groupBox4.SuspendLayout();
        	this.groupBox1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// mLabelTipX
        	// 
        	this.mLabelTipX.AutoSize = true;
        	this.mLabelTipX.Location = new System.Drawing.Point(12, 31);
        	this.mLabelTipX.Name = "mLabelTipX";
        	this.mLabelTipX.Size = new System.Drawing.Size(57, 13);
        	this.mLabelTipX.TabIndex = 0;
        	this.mLabelTipX.Text = "X Position:";
        	// 
        	// mLabelTipY
        	// 
        	this.mLabelTipY.AutoSize = true;
        	this.mLabelTipY.Location = new System.Drawing.Point(12, 55);
        	this.mLabelTipY.Name = "mLabelTipY";
        	this.mLabelTipY.Size = new System.Drawing.Size(57, 13);
        	this.mLabelTipY.TabIndex = 3;
        	this.mLabelTipY.Text = "Y Position:";
        	// 
        	// sync_attribute_TipX
        	// 
        	this.sync_attribute_TipX.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
        	this.sync_attribute_TipX.Location = new System.Drawing.Point(81, 29);
        	this.sync_attribute_TipX.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
        	this.sync_attribute_TipX.Name = "sync_attribute_TipX";
        	this.sync_attribute_TipX.Size = new System.Drawing.Size(50, 20);
        	this.sync_attribute_TipX.TabIndex = 1;
        	// 
        	// sync_attribute_TipY
        	// 
        	this.sync_attribute_TipY.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
        	this.sync_attribute_TipY.Location = new System.Drawing.Point(81, 53);
        	this.sync_attribute_TipY.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
        	this.sync_attribute_TipY.Name = "sync_attribute_TipY";
        	this.sync_attribute_TipY.Size = new System.Drawing.Size(50, 20);
        	this.sync_attribute_TipY.TabIndex = 4;
        	// 
        	// mPointerGroup
        	// 
        	this.mPointerGroup.Controls.Add(this.sync_attribute_CurvedPointer);
        	this.mPointerGroup.Controls.Add(this.sync_attribute_CurveFactor);
        	this.mPointerGroup.Controls.Add(this.label20);
        	this.mPointerGroup.Controls.Add(this.mTipYPixels);
        	this.mPointerGroup.Controls.Add(this.mTipXPixels);
        	this.mPointerGroup.Controls.Add(this.sync_attribute_TipX);
        	this.mPointerGroup.Controls.Add(this.mLabelTipX);
        	this.mPointerGroup.Controls.Add(this.mLabelTipY);
        	this.mPointerGroup.Controls.Add(this.sync_attribute_TipY);
        	this.mPointerGroup.Location = new System.Drawing.Point(18, 12);
        	this.mPointerGroup.Name = "mPointerGroup";
        	this.mPointerGroup.Size = new System.Drawing.Size(182, 176);
        	this.mPointerGroup.TabIndex = 0;
        	this.mPointerGroup.TabStop = false;
        	this.mPointerGroup.Text = "Pointer";
        	// 
        	// sync_attribute_CurvedPointer
        	// 
        	this.sync_attribute_CurvedPointer.AutoSize = true;
        	this.sync_attribute_CurvedPointer.Location = new System.Drawing.Point(15, 103);
        	this.sync_attribute_CurvedPointer.Name = "sync_attribute_CurvedPointer";
        	this.sync_attribute_CurvedPointer.Size = new System.Drawing.Size(89, 17);
        	this.sync_attribute_CurvedPointer.TabIndex = 6;
        	this.sync_attribute_CurvedPointer.Text = "Curved Sides";
        	this.sync_attribute_CurvedPointer.ThreeState = true;
        	this.sync_attribute_CurvedPointer.UseVisualStyleBackColor = true;
        	// 
        	// sync_attribute_CurveFactor
        	// 
        	this.sync_attribute_CurveFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
        	this.sync_attribute_CurveFactor.Location = new System.Drawing.Point(89, 126);
        	this.sync_attribute_CurveFactor.Maximum = new decimal(new int[] {
			1000,
			0,
			0,
			0});
        	this.sync_attribute_CurveFactor.Minimum = new decimal(new int[] {
			1000,
			0,
			0,
			-2147483648});
        	this.sync_attribute_CurveFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
        	this.sync_attribute_CurveFactor.Name = "sync_attribute_CurveFactor";
        	this.sync_attribute_CurveFactor.Size = new System.Drawing.Size(50, 20);
        	this.sync_attribute_CurveFactor.TabIndex = 8;
        	// 
        	// label20
        	// 
        	this.label20.AutoSize = true;
        	this.label20.Location = new System.Drawing.Point(12, 128);
        	this.label20.Name = "label20";
        	this.label20.Size = new System.Drawing.Size(71, 13);
        	this.label20.TabIndex = 7;
        	this.label20.Text = "Curve Factor:";
        	// 
        	// mTipYPixels
        	// 
        	this.mTipYPixels.AutoSize = true;
        	this.mTipYPixels.Location = new System.Drawing.Point(134, 55);
        	this.mTipYPixels.Name = "mTipYPixels";
        	this.mTipYPixels.Size = new System.Drawing.Size(33, 13);
        	this.mTipYPixels.TabIndex = 5;
        	this.mTipYPixels.Text = "pixels";
        	// 
        	// mTipXPixels
        	// 
        	this.mTipXPixels.AutoSize = true;
        	this.mTipXPixels.Location = new System.Drawing.Point(134, 31);
        	this.mTipXPixels.Name = "mTipXPixels";
        	this.mTipXPixels.Size = new System.Drawing.Size(33, 13);
        	this.mTipXPixels.TabIndex = 2;
        	this.mTipXPixels.Text = "pixels";
        	// 
        	// label5
        	// 
        	this.label5.AutoSize = true;
        	this.label5.Location = new System.Drawing.Point(281, 96);
        	this.label5.Name = "label5";
        	this.label5.Size = new System.Drawing.Size(33, 13);
        	this.label5.TabIndex = 6;
        	this.label5.Text = "pixels";
        	// 
        	// sync_attribute_BaseMinWidth
        	// 
        	this.sync_attribute_BaseMinWidth.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
        	this.sync_attribute_BaseMinWidth.Location = new System.Drawing.Point(225, 94);
        	this.sync_attribute_BaseMinWidth.MultiPropertyValue = ((object)(new decimal(new int[] {
			0,
			0,
			0,
			0})));
        	this.sync_attribute_BaseMinWidth.Name = "sync_attribute_BaseMinWidth";
        	this.sync_attribute_BaseMinWidth.Size = new System.Drawing.Size(50, 20);
        	this.sync_attribute_BaseMinWidth.TabIndex = 5;
        	// 
        	// label4
        	// 
        	this.label4.AutoSize = true;
        	this.label4.Location = new System.Drawing.Point(205, 73);
        	this.label4.Name = "label4";
        	this.label4.Size = new System.Drawing.Size(109, 13);
        	this.label4.TabIndex = 4;
        	this.label4.Text = "Base Minimum Width:";
        	// 
        	// sync_attribute_BaseWidth
        	// 
        	this.sync_attribute_BaseWidth.BorderColor = System.Drawing.Color.LightGray;
        	this.sync_attribute_BaseWidth.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
        	this.sync_attribute_BaseWidth.DefaultUnit = Unit.Percentage;
        	this.sync_attribute_BaseWidth.DefaultValue = "0";
        	this.sync_attribute_BaseWidth.IncludeAsIs = true;
        	this.sync_attribute_BaseWidth.IncludeAuto = false;
        	this.sync_attribute_BaseWidth.IncludeDefault = true;
        	this.sync_attribute_BaseWidth.IncludeInherit = false;
        	this.sync_attribute_BaseWidth.IncludeNormal = false;
        	this.sync_attribute_BaseWidth.IncludeNumber = false;
        	this.sync_attribute_BaseWidth.IncludePercentage = true;
        	this.sync_attribute_BaseWidth.Location = new System.Drawing.Point(97, 70);
        	this.sync_attribute_BaseWidth.MinimumSize = new System.Drawing.Size(90, 44);
        	this.sync_attribute_BaseWidth.Name = "sync_attribute_BaseWidth";
        	this.sync_attribute_BaseWidth.Size = new System.Drawing.Size(90, 44);
        	this.sync_attribute_BaseWidth.TabIndex = 3;
        	this.sync_attribute_BaseWidth.Value = null;
        	// 
        	// label1
        	// 
        	this.label1.AutoSize = true;
        	this.label1.Location = new System.Drawing.Point(20, 73);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(65, 13);
        	this.label1.TabIndex = 2;
        	this.label1.Text = "Base Width:";
        	// 
        	// groupBox4
        	// 
        	this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.groupBox4.Controls.Add(this.mPreview);
        	this.groupBox4.Location = new System.Drawing.Point(12, 194);
        	this.groupBox4.Name = "groupBox4";
        	this.groupBox4.Size = new System.Drawing.Size(565, 197);
        	this.groupBox4.TabIndex = 2;
        	this.groupBox4.TabStop = false;
        	this.groupBox4.Text = "Preview";
        	// 
        	// groupBox1
        	// 
        	this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.groupBox1.Controls.Add(this.label2);
        	this.groupBox1.Controls.Add(this.sync_attribute_BaseEdge);
        	this.groupBox1.Controls.Add(this.label5);
        	this.groupBox1.Controls.Add(this.label1);
        	this.groupBox1.Controls.Add(this.sync_attribute_BaseMinWidth);
        	this.groupBox1.Controls.Add(this.sync_attribute_BaseWidth);
        	this.groupBox1.Controls.Add(this.label4);
        	this.groupBox1.Location = new System.Drawing.Point(206, 12);
        	this.groupBox1.Name = "groupBox1";
        	this.groupBox1.Size = new System.Drawing.Size(371, 176);
        	this.groupBox1.TabIndex = 1;
        	this.groupBox1.TabStop = false;
        	this.groupBox1.Text = "Pointer Base";
        	// 
        	// sync_attribute_BaseEdge
        	// 
        	this.sync_attribute_BaseEdge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	this.sync_attribute_BaseEdge.FormattingEnabled = true;
        	this.sync_attribute_BaseEdge.Location = new System.Drawing.Point(61, 28);
        	this.sync_attribute_BaseEdge.Name = "sync_attribute_BaseEdge";
        	this.sync_attribute_BaseEdge.Size = new System.Drawing.Size(168, 21);
        	this.sync_attribute_BaseEdge.TabIndex = 1;
        	// 
        	// label2
        	// 
        	this.label2.AutoSize = true;
        	this.label2.Location = new System.Drawing.Point(20, 31);
        	this.label2.Name = "label2";
        	this.label2.Size = new System.Drawing.Size(35, 13);
        	this.label2.TabIndex = 0;
        	this.label2.Text = "Edge:";
        	// 
        	// mPreview
        	// 
        	this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.mPreview.Location = new System.Drawing.Point(6, 19);
        	this.mPreview.Name = "mPreview";
        	this.mPreview.SimulatePrint = false;
        	this.mPreview.Size = new System.Drawing.Size(548, 156);
        	this.mPreview.TabIndex = 0;
        	// 
        	// BubbleShapeDialogPage
        	// 
        	this.ClientSize = new System.Drawing.Size(589, 403);
        	this.Controls.Add(this.groupBox1);
        	this.Controls.Add(this.groupBox4);
        	this.Controls.Add(this.mPointerGroup);
        	this.MinimizeBox = false;
        	this.MinimumSize = new System.Drawing.Size(605, 439);
        	this.Name = "BubbleShapeDialogPage";
        	this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        	this.Text = "Pointer";
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipX)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TipY)).EndInit();
        	this.mPointerGroup.ResumeLayout(false);
        	this.mPointerGroup.PerformLayout();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BaseMinWidth)).EndInit();
        	this.groupBox4.ResumeLayout(false);
        	this.groupBox1.ResumeLayout(false);
        	this.groupBox1.PerformLayout();
        	this.ResumeLayout(false);

        }
        #endregion
    }
}
