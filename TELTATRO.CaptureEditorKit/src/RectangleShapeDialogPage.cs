/*
 * A dialog page for editing a shape's position, size, edge distances, corner radius, rotation and
 * anchors, with a live preview. OnDialogInit sets the numeric ranges and hides the fields that do
 * not apply to the shape type. It also swaps the anchors placeholder for an AnchorsControl. On
 * each UI update, OnUpdateUI calls UpdateAnchorRelatedControls, which reads the anchor string and
 * shows or enables the position fields it allows, and then redraws the preview with the type
 * string. OnDialogInit has to run before any UI update, because the anchor cast only succeeds once
 * the placeholder has been replaced.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO;
using TELTATRO.Xml;
using TELTATRO.Types;
using TELTATRO.AppKit;
using TELTATRO.CommonInterfaces;
using TELTATRO.CommonDialogs;
using TELTATRO.ControlsKit;

namespace TELTATRO.CaptureEditorKit
{
	public class RectangleShapeDialogPage : TELTATRO.AppKit.Dialog
	{
		/// <summary>
		/// Matched by suffix with EndsWith: a type ending in "Oval", for example, hides the corner
		/// radius fields.
		/// </summary>
		private string mType;

		/// <summary>
		/// "Rectangle" ends with none of the suffixes checked in OnDialogInit, so this page keeps
		/// its corner radius fields.
		/// </summary>
		public RectangleShapeDialogPage () : base ()
		{
			InitializeComponent ();
			mType = "Rectangle";
		}
		
		/// <summary>
		/// The type string selects which fields are hidden and is passed to the preview for
		/// drawing.
		/// </summary>
		public RectangleShapeDialogPage (string type) : base ()
		{
			// The type is only stored here and is first read in OnDialogInit.
			InitializeComponent ();
			mType = type;
		}
		
		protected override void OnDialogInit (EventArgs e)
		{
			base.OnDialogInit (e);
			// In preview mode this block is skipped, so the rotation box and radius fields keep
			// their designer visibility. The anchor swap and the ranges below still apply.
			if (! PreviewMode)
			{
				// The corner radius range is 0 to 10000.
				sync_attribute_CornerRadius.Minimum = 0M;
				sync_attribute_CornerRadius.Maximum = 10000M;
				
				// Rotation is shown by default when the property bag has no CanRotate entry.
				mRotationBox.Visible = RootDialog.GetBoolFromPropertyBag (new DialogPropertyPath ("prop", "CanRotate"), true);
				
				// Round shapes, cursors and images have no corner radius
				if (mType.EndsWith ("Loop") || mType.EndsWith ("Oval") || mType.EndsWith ("Cursor") || mType.EndsWith ("Image"))
				{
					sync_attribute_CornerRadius.Hide ();
					mLabelRadius.Hide ();
					mRadiusPixelsLabel.Hide ();
				}
				else
				{
					sync_attribute_CornerRadius.Visible = true;
					mLabelRadius.Visible = true;
				}
			}
			// The designer places a plain UserControl here; it is swapped for an AnchorsControl at
			// run time. The field is reassigned so later casts to AnchorsControl succeed.
			AnchorsControl anchorsControl = new AnchorsControl ();
			ReplaceControl (sync_attribute_Anchors, anchorsControl);
			sync_attribute_Anchors = anchorsControl;
			anchorsControl.BorderStyle = BorderStyle.FixedSingle;

			// Width and Height keep the designer range of 1 to 10000, so only the edge distances
			// and the position get ranges here.
			sync_attribute_Left.Minimum = 0M;
			sync_attribute_Left.Maximum = 10000M;
			sync_attribute_Top.Minimum = 0M;
			sync_attribute_Top.Maximum = 10000M;
			sync_attribute_Right.Minimum = 0M;
			sync_attribute_Right.Maximum = 10000M;
			sync_attribute_Bottom.Minimum = 0M;
			sync_attribute_Bottom.Maximum = 10000M;

			// X and Y may be negative, down to -10000, while the edge distances start at 0.
			sync_attribute_X.Minimum = -10000M;
			sync_attribute_X.Maximum = 10000M;
			sync_attribute_Y.Minimum = -10000M;
			sync_attribute_Y.Maximum = 10000M;
		}
		
		/// <summary>
		/// Adds nothing to the base behavior.
		/// </summary>
		protected override void OnDialogVisible (EventArgs e)
		{
			base.OnDialogVisible (e);
		}

		/// <summary>
		/// Adds nothing to the base behavior.
		/// </summary>
		protected override void OnAcceptInput (EventArgs e)
		{
			base.OnAcceptInput (e);
		}		

		/// <summary>
		/// Adds nothing to the base behavior, so validation rests entirely on the base dialog.
		/// </summary>
		protected override void OnValidateInput (CancelEventArgs e)
		{
			base.OnValidateInput (e);
		}
		
		protected override void OnUpdateUI (Control e)
		{
			// Updates are skipped during a focus-change update and in preview mode, and the
			// preview is redrawn only after the anchor-driven controls have been refreshed.
			if (CommandRouter.InChangedFocusUpdate)
				return;
			if (! PreviewMode)
			{
				UpdateAnchorRelatedControls ();
				// A null type falls back to "Rectangle", which matches the default set by the
				// parameterless constructor.
				mPreview.UpdatePreview (mType != null ? mType : "Rectangle");
			}
		}
		
		/// <summary>
		/// Starts null. If the first anchor value is also null, the block below is skipped and the
		/// designer state stays: Left and Top hidden, Right and Bottom disabled, X, Y, Width and
		/// Height enabled. That matches what all-false flags would set.
		/// </summary>
		private string mLastAnchors;

		protected void UpdateAnchorRelatedControls ()
		{
			// The cast throws if OnDialogInit has not yet replaced the placeholder. A non-string
			// Value becomes null through "as".
			string anchors = ((AnchorsControl) sync_attribute_Anchors).Value as string;
			
			// The controls are rebuilt only when the anchor string differs from the last one
			// applied, so repeated UI updates with unchanged anchors cost nothing. A null string
			// compares unequal to an earlier non-null one and turns every anchor flag off.
			if (mLastAnchors != anchors)
			{
				// Contains is a case-sensitive substring test, so a token matches anywhere in the
				// string.
				bool isLeft = anchors != null && anchors.Contains ("Left");
				bool isRight = anchors != null && anchors.Contains ("Right");
				// Fixed width counts only when neither Left nor Right is in the anchor string; a
				// horizontal edge anchor always takes precedence over a Width token.
				bool isFixedWidth = anchors != null && (! isLeft && ! isRight && anchors.Contains ("Width"));
				bool isTop = anchors != null && anchors.Contains ("Top");
				bool isBottom = anchors != null && anchors.Contains ("Bottom");
				bool isFixedHeight = anchors != null && (! isTop && ! isBottom && anchors.Contains ("Height"));

				// Left and Top fields are shown or hidden because they sit at the same positions
				// as the X and Y fields. Right and Bottom have their own rows, so they are only
				// enabled or disabled.
				mShapeLeftLabel.Visible = isLeft;
				mShapeLeftPixels.Visible = isLeft;
				sync_attribute_Left.Visible = isLeft;
				
				mShapeTopLabel.Visible = isTop;
				mShapeTopPixels.Visible = isTop;
				sync_attribute_Top.Visible = isTop;
				
				mShapeRightLabel.Enabled = isRight;
				mShapeRightPixels.Enabled = isRight;
				sync_attribute_Right.Enabled = isRight;
				
				mShapeBottomLabel.Enabled = isBottom;
				mShapeBottomPixels.Enabled = isBottom;
				sync_attribute_Bottom.Enabled = isBottom;
				
				// X is editable only when nothing fixes the horizontal placement: no Left, no
				// Right and no fixed Width.
				mShapeXLabel.Enabled = ! isLeft && ! isRight && ! isFixedWidth;
				mShapeXPixels.Enabled = ! isLeft && ! isRight && ! isFixedWidth;
				sync_attribute_X.Enabled = ! isLeft && ! isRight && ! isFixedWidth;
				
				mShapeYLabel.Enabled = ! isTop && ! isBottom && ! isFixedHeight;
				mShapeYPixels.Enabled = ! isTop && ! isBottom && ! isFixedHeight;
				sync_attribute_Y.Enabled = ! isTop && ! isBottom && ! isFixedHeight;
				
				// Width is disabled only when both Left and Right are anchored, because the two
				// edge distances then determine it. With one edge or none it stays editable.
				mShapeWidthLabel.Enabled = ! isLeft || ! isRight;
				mShapeWidthPixels.Enabled = ! isLeft || ! isRight;
				sync_attribute_Width.Enabled = ! isLeft || ! isRight;
				
				mShapeHeightLabel.Enabled = ! isTop || ! isBottom;
				mShapeHeightPixels.Enabled = ! isTop || ! isBottom;
				sync_attribute_Height.Enabled = ! isTop || ! isBottom;

				// Stored last so that the next call can skip the work when the anchors have not
				// changed.
				mLastAnchors = anchors;
			}
		}

		#region Windows Forms Designer generated code
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it stays null and only the base
			// disposal runs.
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.mShapeXLabel = new System.Windows.Forms.Label();
			this.sync_attribute_X = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeYLabel = new System.Windows.Forms.Label();
			this.sync_attribute_Y = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeWidthLabel = new System.Windows.Forms.Label();
			this.sync_attribute_Width = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeHeightLabel = new System.Windows.Forms.Label();
			this.sync_attribute_Height = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mLabelRadius = new System.Windows.Forms.Label();
			this.sync_attribute_CornerRadius = new TELTATRO.AppKit.CustomNumericUpDown();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.mShapeBottomPixels = new System.Windows.Forms.Label();
			this.mShapeTopPixels = new System.Windows.Forms.Label();
			this.mShapeRightLabel = new System.Windows.Forms.Label();
			this.mRadiusPixelsLabel = new System.Windows.Forms.Label();
			this.mShapeBottomLabel = new System.Windows.Forms.Label();
			this.mShapeLeftLabel = new System.Windows.Forms.Label();
			this.mShapeRightPixels = new System.Windows.Forms.Label();
			this.mShapeLeftPixels = new System.Windows.Forms.Label();
			this.sync_attribute_Bottom = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeHeightPixels = new System.Windows.Forms.Label();
			this.sync_attribute_Right = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_Left = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeWidthPixels = new System.Windows.Forms.Label();
			this.sync_attribute_Top = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mShapeYPixels = new System.Windows.Forms.Label();
			this.mShapeTopLabel = new System.Windows.Forms.Label();
			this.mShapeXPixels = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.mAnchorsGroup = new System.Windows.Forms.GroupBox();
			this.sync_attribute_Anchors = new System.Windows.Forms.UserControl();
			this.mRotationBox = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_Rotate = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CornerRadius)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Bottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Right)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Left)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Top)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.mAnchorsGroup.SuspendLayout();
			this.mRotationBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Rotate)).BeginInit();
			this.SuspendLayout();
			// 
			// mShapeXLabel
			// 
			this.mShapeXLabel.AutoSize = true;
			this.mShapeXLabel.Location = new System.Drawing.Point(18, 31);
			this.mShapeXLabel.Name = "mShapeXLabel";
			this.mShapeXLabel.Size = new System.Drawing.Size(57, 13);
			this.mShapeXLabel.TabIndex = 0;
			this.mShapeXLabel.Text = "X Position:";
			// 
			// sync_attribute_X
			// 
			this.sync_attribute_X.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_X.Location = new System.Drawing.Point(111, 29);
			this.sync_attribute_X.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_X.Name = "sync_attribute_X";
			this.sync_attribute_X.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_X.TabIndex = 1;
			// 
			// mShapeYLabel
			// 
			this.mShapeYLabel.AutoSize = true;
			this.mShapeYLabel.Location = new System.Drawing.Point(18, 55);
			this.mShapeYLabel.Name = "mShapeYLabel";
			this.mShapeYLabel.Size = new System.Drawing.Size(57, 13);
			this.mShapeYLabel.TabIndex = 3;
			this.mShapeYLabel.Text = "Y Position:";
			// 
			// sync_attribute_Y
			// 
			this.sync_attribute_Y.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Y.Location = new System.Drawing.Point(111, 53);
			this.sync_attribute_Y.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Y.Name = "sync_attribute_Y";
			this.sync_attribute_Y.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Y.TabIndex = 4;
			// 
			// mShapeWidthLabel
			// 
			this.mShapeWidthLabel.AutoSize = true;
			this.mShapeWidthLabel.Location = new System.Drawing.Point(18, 82);
			this.mShapeWidthLabel.Name = "mShapeWidthLabel";
			this.mShapeWidthLabel.Size = new System.Drawing.Size(38, 13);
			this.mShapeWidthLabel.TabIndex = 6;
			this.mShapeWidthLabel.Text = "Width:";
			// 
			// sync_attribute_Width
			// 
			this.sync_attribute_Width.DecimalValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_Width.Location = new System.Drawing.Point(111, 80);
			this.sync_attribute_Width.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_Width.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_Width.MultiPropertyValue = ((object)(new decimal(new int[] {
            1,
            0,
            0,
            0})));
			this.sync_attribute_Width.Name = "sync_attribute_Width";
			this.sync_attribute_Width.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Width.TabIndex = 7;
			this.sync_attribute_Width.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// mShapeHeightLabel
			// 
			this.mShapeHeightLabel.AutoSize = true;
			this.mShapeHeightLabel.Location = new System.Drawing.Point(18, 107);
			this.mShapeHeightLabel.Name = "mShapeHeightLabel";
			this.mShapeHeightLabel.Size = new System.Drawing.Size(41, 13);
			this.mShapeHeightLabel.TabIndex = 9;
			this.mShapeHeightLabel.Text = "Height:";
			// 
			// sync_attribute_Height
			// 
			this.sync_attribute_Height.DecimalValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_Height.Location = new System.Drawing.Point(111, 105);
			this.sync_attribute_Height.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_Height.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_Height.MultiPropertyValue = ((object)(new decimal(new int[] {
            1,
            0,
            0,
            0})));
			this.sync_attribute_Height.Name = "sync_attribute_Height";
			this.sync_attribute_Height.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Height.TabIndex = 10;
			this.sync_attribute_Height.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// mLabelRadius
			// 
			this.mLabelRadius.AutoSize = true;
			this.mLabelRadius.Location = new System.Drawing.Point(18, 203);
			this.mLabelRadius.Name = "mLabelRadius";
			this.mLabelRadius.Size = new System.Drawing.Size(77, 13);
			this.mLabelRadius.TabIndex = 12;
			this.mLabelRadius.Text = "Corner Radius:";
			// 
			// sync_attribute_CornerRadius
			// 
			this.sync_attribute_CornerRadius.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_CornerRadius.Location = new System.Drawing.Point(111, 201);
			this.sync_attribute_CornerRadius.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_CornerRadius.Name = "sync_attribute_CornerRadius";
			this.sync_attribute_CornerRadius.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_CornerRadius.TabIndex = 13;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.mShapeBottomPixels);
			this.groupBox2.Controls.Add(this.mShapeTopPixels);
			this.groupBox2.Controls.Add(this.mShapeRightLabel);
			this.groupBox2.Controls.Add(this.mRadiusPixelsLabel);
			this.groupBox2.Controls.Add(this.mShapeBottomLabel);
			this.groupBox2.Controls.Add(this.mShapeLeftLabel);
			this.groupBox2.Controls.Add(this.mShapeRightPixels);
			this.groupBox2.Controls.Add(this.mShapeLeftPixels);
			this.groupBox2.Controls.Add(this.sync_attribute_Bottom);
			this.groupBox2.Controls.Add(this.mShapeHeightPixels);
			this.groupBox2.Controls.Add(this.sync_attribute_Right);
			this.groupBox2.Controls.Add(this.sync_attribute_Left);
			this.groupBox2.Controls.Add(this.mShapeWidthPixels);
			this.groupBox2.Controls.Add(this.sync_attribute_Top);
			this.groupBox2.Controls.Add(this.mShapeYPixels);
			this.groupBox2.Controls.Add(this.mShapeTopLabel);
			this.groupBox2.Controls.Add(this.mShapeXPixels);
			this.groupBox2.Controls.Add(this.sync_attribute_CornerRadius);
			this.groupBox2.Controls.Add(this.mLabelRadius);
			this.groupBox2.Controls.Add(this.sync_attribute_Height);
			this.groupBox2.Controls.Add(this.mShapeHeightLabel);
			this.groupBox2.Controls.Add(this.sync_attribute_Width);
			this.groupBox2.Controls.Add(this.mShapeWidthLabel);
			this.groupBox2.Controls.Add(this.sync_attribute_Y);
			this.groupBox2.Controls.Add(this.mShapeYLabel);
			this.groupBox2.Controls.Add(this.sync_attribute_X);
			this.groupBox2.Controls.Add(this.mShapeXLabel);
			this.groupBox2.Location = new System.Drawing.Point(174, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(392, 232);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Shape";
			// 
			// mShapeBottomPixels
			// 
			this.mShapeBottomPixels.AutoSize = true;
			this.mShapeBottomPixels.Enabled = false;
			this.mShapeBottomPixels.Location = new System.Drawing.Point(164, 157);
			this.mShapeBottomPixels.Name = "mShapeBottomPixels";
			this.mShapeBottomPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeBottomPixels.TabIndex = 26;
			this.mShapeBottomPixels.Text = "pixels";
			// 
			// mShapeTopPixels
			// 
			this.mShapeTopPixels.AutoSize = true;
			this.mShapeTopPixels.Location = new System.Drawing.Point(164, 55);
			this.mShapeTopPixels.Name = "mShapeTopPixels";
			this.mShapeTopPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeTopPixels.TabIndex = 20;
			this.mShapeTopPixels.Text = "pixels";
			this.mShapeTopPixels.Visible = false;
			// 
			// mShapeRightLabel
			// 
			this.mShapeRightLabel.AutoSize = true;
			this.mShapeRightLabel.Enabled = false;
			this.mShapeRightLabel.Location = new System.Drawing.Point(18, 133);
			this.mShapeRightLabel.Name = "mShapeRightLabel";
			this.mShapeRightLabel.Size = new System.Drawing.Size(80, 13);
			this.mShapeRightLabel.TabIndex = 21;
			this.mShapeRightLabel.Text = "Right Distance:";
			// 
			// mRadiusPixelsLabel
			// 
			this.mRadiusPixelsLabel.AutoSize = true;
			this.mRadiusPixelsLabel.Location = new System.Drawing.Point(164, 203);
			this.mRadiusPixelsLabel.Name = "mRadiusPixelsLabel";
			this.mRadiusPixelsLabel.Size = new System.Drawing.Size(33, 13);
			this.mRadiusPixelsLabel.TabIndex = 14;
			this.mRadiusPixelsLabel.Text = "pixels";
			// 
			// mShapeBottomLabel
			// 
			this.mShapeBottomLabel.AutoSize = true;
			this.mShapeBottomLabel.Enabled = false;
			this.mShapeBottomLabel.Location = new System.Drawing.Point(18, 157);
			this.mShapeBottomLabel.Name = "mShapeBottomLabel";
			this.mShapeBottomLabel.Size = new System.Drawing.Size(88, 13);
			this.mShapeBottomLabel.TabIndex = 24;
			this.mShapeBottomLabel.Text = "Bottom Distance:";
			// 
			// mShapeLeftLabel
			// 
			this.mShapeLeftLabel.AutoSize = true;
			this.mShapeLeftLabel.Location = new System.Drawing.Point(18, 31);
			this.mShapeLeftLabel.Name = "mShapeLeftLabel";
			this.mShapeLeftLabel.Size = new System.Drawing.Size(73, 13);
			this.mShapeLeftLabel.TabIndex = 15;
			this.mShapeLeftLabel.Text = "Left Distance:";
			this.mShapeLeftLabel.Visible = false;
			// 
			// mShapeRightPixels
			// 
			this.mShapeRightPixels.AutoSize = true;
			this.mShapeRightPixels.Enabled = false;
			this.mShapeRightPixels.Location = new System.Drawing.Point(164, 133);
			this.mShapeRightPixels.Name = "mShapeRightPixels";
			this.mShapeRightPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeRightPixels.TabIndex = 23;
			this.mShapeRightPixels.Text = "pixels";
			// 
			// mShapeLeftPixels
			// 
			this.mShapeLeftPixels.AutoSize = true;
			this.mShapeLeftPixels.Location = new System.Drawing.Point(164, 31);
			this.mShapeLeftPixels.Name = "mShapeLeftPixels";
			this.mShapeLeftPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeLeftPixels.TabIndex = 17;
			this.mShapeLeftPixels.Text = "pixels";
			this.mShapeLeftPixels.Visible = false;
			// 
			// sync_attribute_Bottom
			// 
			this.sync_attribute_Bottom.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Bottom.Enabled = false;
			this.sync_attribute_Bottom.Location = new System.Drawing.Point(111, 155);
			this.sync_attribute_Bottom.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Bottom.Name = "sync_attribute_Bottom";
			this.sync_attribute_Bottom.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Bottom.TabIndex = 25;
			// 
			// mShapeHeightPixels
			// 
			this.mShapeHeightPixels.AutoSize = true;
			this.mShapeHeightPixels.Location = new System.Drawing.Point(164, 107);
			this.mShapeHeightPixels.Name = "mShapeHeightPixels";
			this.mShapeHeightPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeHeightPixels.TabIndex = 11;
			this.mShapeHeightPixels.Text = "pixels";
			// 
			// sync_attribute_Right
			// 
			this.sync_attribute_Right.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Right.Enabled = false;
			this.sync_attribute_Right.Location = new System.Drawing.Point(111, 131);
			this.sync_attribute_Right.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Right.Name = "sync_attribute_Right";
			this.sync_attribute_Right.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Right.TabIndex = 22;
			// 
			// sync_attribute_Left
			// 
			this.sync_attribute_Left.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Left.Location = new System.Drawing.Point(111, 29);
			this.sync_attribute_Left.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Left.Name = "sync_attribute_Left";
			this.sync_attribute_Left.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Left.TabIndex = 16;
			this.sync_attribute_Left.Visible = false;
			// 
			// mShapeWidthPixels
			// 
			this.mShapeWidthPixels.AutoSize = true;
			this.mShapeWidthPixels.Location = new System.Drawing.Point(164, 82);
			this.mShapeWidthPixels.Name = "mShapeWidthPixels";
			this.mShapeWidthPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeWidthPixels.TabIndex = 8;
			this.mShapeWidthPixels.Text = "pixels";
			// 
			// sync_attribute_Top
			// 
			this.sync_attribute_Top.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Top.Location = new System.Drawing.Point(111, 53);
			this.sync_attribute_Top.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Top.Name = "sync_attribute_Top";
			this.sync_attribute_Top.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Top.TabIndex = 19;
			this.sync_attribute_Top.Visible = false;
			// 
			// mShapeYPixels
			// 
			this.mShapeYPixels.AutoSize = true;
			this.mShapeYPixels.Location = new System.Drawing.Point(167, 55);
			this.mShapeYPixels.Name = "mShapeYPixels";
			this.mShapeYPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeYPixels.TabIndex = 5;
			this.mShapeYPixels.Text = "pixels";
			// 
			// mShapeTopLabel
			// 
			this.mShapeTopLabel.AutoSize = true;
			this.mShapeTopLabel.Location = new System.Drawing.Point(18, 55);
			this.mShapeTopLabel.Name = "mShapeTopLabel";
			this.mShapeTopLabel.Size = new System.Drawing.Size(74, 13);
			this.mShapeTopLabel.TabIndex = 18;
			this.mShapeTopLabel.Text = "Top Distance:";
			this.mShapeTopLabel.Visible = false;
			// 
			// mShapeXPixels
			// 
			this.mShapeXPixels.AutoSize = true;
			this.mShapeXPixels.Location = new System.Drawing.Point(167, 31);
			this.mShapeXPixels.Name = "mShapeXPixels";
			this.mShapeXPixels.Size = new System.Drawing.Size(33, 13);
			this.mShapeXPixels.TabIndex = 2;
			this.mShapeXPixels.Text = "pixels";
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 318);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(565, 129);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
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
			this.mPreview.Size = new System.Drawing.Size(548, 88);
			this.mPreview.TabIndex = 0;
			// 
			// mAnchorsGroup
			// 
			this.mAnchorsGroup.Controls.Add(this.sync_attribute_Anchors);
			this.mAnchorsGroup.Location = new System.Drawing.Point(12, 12);
			this.mAnchorsGroup.Name = "mAnchorsGroup";
			this.mAnchorsGroup.Size = new System.Drawing.Size(156, 300);
			this.mAnchorsGroup.TabIndex = 0;
			this.mAnchorsGroup.TabStop = false;
			this.mAnchorsGroup.Text = "Anchors";
			// 
			// sync_attribute_Anchors
			// 
			this.sync_attribute_Anchors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Anchors.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.sync_attribute_Anchors.Location = new System.Drawing.Point(6, 19);
			this.sync_attribute_Anchors.Name = "sync_attribute_Anchors";
			this.sync_attribute_Anchors.Size = new System.Drawing.Size(144, 275);
			this.sync_attribute_Anchors.TabIndex = 0;
			// 
			// mRotationBox
			// 
			this.mRotationBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mRotationBox.Controls.Add(this.label2);
			this.mRotationBox.Controls.Add(this.sync_attribute_Rotate);
			this.mRotationBox.Controls.Add(this.label3);
			this.mRotationBox.Location = new System.Drawing.Point(174, 250);
			this.mRotationBox.Name = "mRotationBox";
			this.mRotationBox.Size = new System.Drawing.Size(392, 62);
			this.mRotationBox.TabIndex = 6;
			this.mRotationBox.TabStop = false;
			this.mRotationBox.Text = "Rotation";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(134, 31);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "degrees";
			// 
			// sync_attribute_Rotate
			// 
			this.sync_attribute_Rotate.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Rotate.Location = new System.Drawing.Point(81, 29);
			this.sync_attribute_Rotate.Maximum = new decimal(new int[] {
            359,
            0,
            0,
            0});
			this.sync_attribute_Rotate.Minimum = new decimal(new int[] {
            359,
            0,
            0,
            -2147483648});
			this.sync_attribute_Rotate.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_Rotate.Name = "sync_attribute_Rotate";
			this.sync_attribute_Rotate.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_Rotate.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 31);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(50, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Rotation:";
			// 
			// RectangleShapeDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(597, 459);
			this.Controls.Add(this.mRotationBox);
			this.Controls.Add(this.mAnchorsGroup);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "RectangleShapeDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Rectangle";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CornerRadius)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Bottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Right)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Left)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Top)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.mAnchorsGroup.ResumeLayout(false);
			this.mRotationBox.ResumeLayout(false);
			this.mRotationBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Rotate)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Never assigned, so it stays null for the life of the page.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label mShapeXLabel;
		private CustomNumericUpDown sync_attribute_X;
		private System.Windows.Forms.Label mShapeYLabel;
		private CustomNumericUpDown sync_attribute_Y;
		private System.Windows.Forms.Label mShapeWidthLabel;
		private CustomNumericUpDown sync_attribute_Width;
		private System.Windows.Forms.Label mShapeHeightLabel;
		private CustomNumericUpDown sync_attribute_Height;
		private System.Windows.Forms.Label mLabelRadius;
		private CustomNumericUpDown sync_attribute_CornerRadius;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label mRadiusPixelsLabel;
		private System.Windows.Forms.Label mShapeHeightPixels;
		private System.Windows.Forms.Label mShapeWidthPixels;
		private System.Windows.Forms.Label mShapeYPixels;
		private System.Windows.Forms.Label mShapeXPixels;
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// Receives the type string through UpdatePreview on every non-preview UI update.
		/// </summary>
		private EditorShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox mAnchorsGroup;
		/// <summary>
		/// Declared as UserControl for the designer. After OnDialogInit it holds the AnchorsControl
		/// whose Value drives UpdateAnchorRelatedControls.
		/// </summary>
		private System.Windows.Forms.UserControl sync_attribute_Anchors;
		private System.Windows.Forms.Label mShapeTopPixels;
		private System.Windows.Forms.Label mShapeLeftLabel;
		private System.Windows.Forms.Label mShapeLeftPixels;
		/// <summary>
		/// Hidden by default and shown at the X field's position when the anchors contain "Left".
		/// </summary>
		private CustomNumericUpDown sync_attribute_Left;
		/// <summary>
		/// Hidden by default and shown at the Y field's position when the anchors contain "Top".
		/// </summary>
		private CustomNumericUpDown sync_attribute_Top;
		private System.Windows.Forms.Label mShapeTopLabel;
		private System.Windows.Forms.Label mShapeBottomPixels;
		private System.Windows.Forms.Label mShapeRightLabel;
		private System.Windows.Forms.Label mShapeBottomLabel;
		private System.Windows.Forms.Label mShapeRightPixels;
		private CustomNumericUpDown sync_attribute_Bottom;
		/// <summary>
		/// Disabled by default and enabled only when the anchors contain "Right".
		/// </summary>
		private CustomNumericUpDown sync_attribute_Right;
		/// <summary>
		/// Its visibility comes from the CanRotate property bag entry in OnDialogInit.
		/// </summary>
		private System.Windows.Forms.GroupBox mRotationBox;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// The designer range runs from -359 to 359 degrees. The sign bit in the decimal
		/// constructor's last element makes the minimum negative.
		/// </summary>
		private CustomNumericUpDown sync_attribute_Rotate;
		private System.Windows.Forms.Label label3;

	}

}
