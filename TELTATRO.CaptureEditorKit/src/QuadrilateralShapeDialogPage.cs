/*
 * Builds a resizable page of three groups: four corner length inputs, a curved-sides check box
 * with a curve factor, and a preview box that stretches with the window. The Dialog base class
 * drives the page's lifecycle, and the other overrides simply defer to it. OnUpdateUI adds the
 * page's one behavior of its own: it asks the preview control to redraw the "Quadrilateral" shape
 * when UI updates arrive.
 */
namespace TELTATRO.CaptureEditorKit
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using TELTATRO;
	using TELTATRO.Xml;
	using TELTATRO.Graphs;
	using TELTATRO.Caching;
	using TELTATRO.AppKit;
	using TELTATRO.Geometry;
	using TELTATRO.CoreKit.Graphics;
	using TELTATRO.CoreKit.Graphics.GDI;
	using TELTATRO.CaptureEditor;
	using TELTATRO.CaptureEditor.Api;
	
	
	/// <summary>
	/// Dialog page that edits a quadrilateral's four corner offsets and its side curvature, and
	/// redraws a preview of the shape from those values.
	/// </summary>
	public class  QuadrilateralShapeDialogPage : Dialog
	{
		// Private members
		private IContainer components;
		private System.Windows.Forms.GroupBox mPointerGroup;
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// Anchored on all four sides inside groupBox4, so it grows and shrinks with the page;
		/// OnUpdateUI is what redraws it.
		/// </summary>
		private EditorShapePreviewControl mPreview;
		/// <summary>
		/// ThreeState lets the check box show an indeterminate state as well as on and off.
		/// </summary>
		private System.Windows.Forms.CheckBox sync_attribute_CurvedSides;
		/// <summary>
		/// Its range is -1000 to 1000, because the last int of the Minimum array sets the decimal's
		/// sign bit; its value starts at 0.
		/// </summary>
		private CustomNumericUpDown sync_attribute_CurveFactor;
		private System.Windows.Forms.Label label20;
		/// <summary>
		/// Each of the four corner inputs accepts a percentage or the as-is and default entries,
		/// but not auto, inherit, normal or a plain number; each defaults to "0" and starts with no
		/// value.
		/// </summary>
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_TopPoint;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_RightPoint;
		private System.Windows.Forms.Label label4;
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_LeftPoint;
		private System.Windows.Forms.Label label3;
		private TELTATRO.ControlsKit.CssLengthControl sync_attribute_BottomPoint;
		private System.Windows.Forms.Label label2;
		
		
		// Constructors
		public QuadrilateralShapeDialogPage()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}
		// Methods
		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);
			
			bool tPreviewMode = base.PreviewMode;
		}
		
		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput(e);

		}
		
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) 
		{
			base.OnValidateInput(e);
		}

		/// <summary>
		/// The control argument is never consulted; only the focus and preview-mode checks below
		/// decide whether a redraw happens.
		/// </summary>
		protected override void OnUpdateUI(System.Windows.Forms.Control e) 
		{

			// Skip the update while focus is moving between controls, so a focus change alone does
			// not trigger a preview redraw.
			if (CommandRouter.InChangedFocusUpdate)
				return;
			
			// The preview is redrawn only when the page is not in preview mode itself; in that
			// mode the preview control is left untouched.
			if (!base.PreviewMode)
				mPreview.UpdatePreview("Quadrilateral");

		}
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components may be null if the designer created no components that need disposal.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Runs on both disposing paths, after this page's own components have been released.
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mPointerGroup = new System.Windows.Forms.GroupBox();
			this.sync_attribute_CurvedSides = new System.Windows.Forms.CheckBox();
			this.sync_attribute_CurveFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label20 = new System.Windows.Forms.Label();
			this.sync_attribute_TopPoint = new TELTATRO.ControlsKit.CssLengthControl();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new EditorShapePreviewControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sync_attribute_RightPoint = new TELTATRO.ControlsKit.CssLengthControl();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_LeftPoint = new TELTATRO.ControlsKit.CssLengthControl();
			this.label3 = new System.Windows.Forms.Label();
			this.sync_attribute_BottomPoint = new TELTATRO.ControlsKit.CssLengthControl();
			this.label2 = new System.Windows.Forms.Label();
			this.mPointerGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mPointerGroup
			// 
			this.mPointerGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mPointerGroup.Controls.Add(this.sync_attribute_CurvedSides);
			this.mPointerGroup.Controls.Add(this.sync_attribute_CurveFactor);
			this.mPointerGroup.Controls.Add(this.label20);
			this.mPointerGroup.Location = new System.Drawing.Point(368, 12);
			this.mPointerGroup.Name = "mPointerGroup";
			this.mPointerGroup.Size = new System.Drawing.Size(209, 176);
			this.mPointerGroup.TabIndex = 2;
			this.mPointerGroup.TabStop = false;
			this.mPointerGroup.Text = "Sides";
			// 
			// sync_attribute_CurvedSides
			// 
			this.sync_attribute_CurvedSides.AutoSize = true;
			this.sync_attribute_CurvedSides.Location = new System.Drawing.Point(15, 27);
			this.sync_attribute_CurvedSides.Name = "sync_attribute_CurvedSides";
			this.sync_attribute_CurvedSides.Size = new System.Drawing.Size(89, 17);
			this.sync_attribute_CurvedSides.TabIndex = 19;
			this.sync_attribute_CurvedSides.Text = "Curved Sides";
			this.sync_attribute_CurvedSides.ThreeState = true;
			this.sync_attribute_CurvedSides.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_CurveFactor
			// 
			this.sync_attribute_CurveFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_CurveFactor.Location = new System.Drawing.Point(89, 50);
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
			this.sync_attribute_CurveFactor.TabIndex = 18;
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(12, 52);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(71, 13);
			this.label20.TabIndex = 17;
			this.label20.Text = "Curve Factor:";
			// 
			// sync_attribute_TopPoint
			// 
			this.sync_attribute_TopPoint.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_TopPoint.DefaultValue = "0";
			this.sync_attribute_TopPoint.IncludeAsIs = true;
			this.sync_attribute_TopPoint.IncludeAuto = false;
			this.sync_attribute_TopPoint.IncludeDefault = true;
			this.sync_attribute_TopPoint.IncludeInherit = false;
			this.sync_attribute_TopPoint.IncludeNormal = false;
			this.sync_attribute_TopPoint.IncludeNumber = false;
			this.sync_attribute_TopPoint.IncludePercentage = true;
			this.sync_attribute_TopPoint.Location = new System.Drawing.Point(132, 38);
			this.sync_attribute_TopPoint.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_TopPoint.Name = "sync_attribute_TopPoint";
			this.sync_attribute_TopPoint.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_TopPoint.TabIndex = 22;
			this.sync_attribute_TopPoint.Value = null;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(129, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(26, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "Top";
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
			this.mPreview.Size = new System.Drawing.Size(548, 172);
			this.mPreview.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.sync_attribute_RightPoint);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.sync_attribute_LeftPoint);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.sync_attribute_BottomPoint);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.sync_attribute_TopPoint);
			this.groupBox1.Location = new System.Drawing.Point(14, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(348, 176);
			this.groupBox1.TabIndex = 26;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Corners";
			// 
			// sync_attribute_RightPoint
			// 
			this.sync_attribute_RightPoint.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_RightPoint.DefaultValue = "0";
			this.sync_attribute_RightPoint.IncludeAsIs = true;
			this.sync_attribute_RightPoint.IncludeAuto = false;
			this.sync_attribute_RightPoint.IncludeDefault = true;
			this.sync_attribute_RightPoint.IncludeInherit = false;
			this.sync_attribute_RightPoint.IncludeNormal = false;
			this.sync_attribute_RightPoint.IncludeNumber = false;
			this.sync_attribute_RightPoint.IncludePercentage = true;
			this.sync_attribute_RightPoint.Location = new System.Drawing.Point(242, 69);
			this.sync_attribute_RightPoint.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_RightPoint.Name = "sync_attribute_RightPoint";
			this.sync_attribute_RightPoint.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_RightPoint.TabIndex = 28;
			this.sync_attribute_RightPoint.Value = null;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(239, 53);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 13);
			this.label4.TabIndex = 27;
			this.label4.Text = "Right";
			// 
			// sync_attribute_LeftPoint
			// 
			this.sync_attribute_LeftPoint.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_LeftPoint.DefaultValue = "0";
			this.sync_attribute_LeftPoint.IncludeAsIs = true;
			this.sync_attribute_LeftPoint.IncludeAuto = false;
			this.sync_attribute_LeftPoint.IncludeDefault = true;
			this.sync_attribute_LeftPoint.IncludeInherit = false;
			this.sync_attribute_LeftPoint.IncludeNormal = false;
			this.sync_attribute_LeftPoint.IncludeNumber = false;
			this.sync_attribute_LeftPoint.IncludePercentage = true;
			this.sync_attribute_LeftPoint.Location = new System.Drawing.Point(22, 69);
			this.sync_attribute_LeftPoint.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_LeftPoint.Name = "sync_attribute_LeftPoint";
			this.sync_attribute_LeftPoint.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_LeftPoint.TabIndex = 26;
			this.sync_attribute_LeftPoint.Value = null;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(19, 53);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(25, 13);
			this.label3.TabIndex = 25;
			this.label3.Text = "Left";
			// 
			// sync_attribute_BottomPoint
			// 
			this.sync_attribute_BottomPoint.BorderColor = System.Drawing.Color.LightGray;
			this.sync_attribute_BottomPoint.DefaultValue = "0";
			this.sync_attribute_BottomPoint.IncludeAsIs = true;
			this.sync_attribute_BottomPoint.IncludeAuto = false;
			this.sync_attribute_BottomPoint.IncludeDefault = true;
			this.sync_attribute_BottomPoint.IncludeInherit = false;
			this.sync_attribute_BottomPoint.IncludeNormal = false;
			this.sync_attribute_BottomPoint.IncludeNumber = false;
			this.sync_attribute_BottomPoint.IncludePercentage = true;
			this.sync_attribute_BottomPoint.Location = new System.Drawing.Point(132, 112);
			this.sync_attribute_BottomPoint.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_attribute_BottomPoint.Name = "sync_attribute_BottomPoint";
			this.sync_attribute_BottomPoint.Size = new System.Drawing.Size(90, 44);
			this.sync_attribute_BottomPoint.TabIndex = 24;
			this.sync_attribute_BottomPoint.Value = null;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(129, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 13);
			this.label2.TabIndex = 23;
			this.label2.Text = "Bottom";
			// 
			// QuadrilateralShapeDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(589, 403);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.mPointerGroup);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "QuadrilateralShapeDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Quadrilateral";
			this.mPointerGroup.ResumeLayout(false);
			this.mPointerGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_CurveFactor)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
