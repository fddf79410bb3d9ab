/*
 * Two dialog pages that edit shape attributes through controls named sync_attribute_*, each of
 * which the base Dialog maps to a property path via GetSyncName. MouseHoverDialogPage edits fill,
 * line and font settings for one shape state named by a prefix. It puts that prefix in front of
 * every synced property name and draws a live preview from the caller editor's primary shape.
 * BlurEffectDialogPage toggles image effects. It keeps the two blur modes from both being checked
 * and enables the blur factor only for blur-inside.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.CaptureEditorKit
{
    public class MouseHoverDialogPage : Dialog
	{
		private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label2;
        private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_BackgroundColor;
        private System.Windows.Forms.Label label5;
        private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_LineColor;
        private System.Windows.Forms.Label label3;
        private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_LineWidth;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ListBox sync_attribute_BackgroundType;
        private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_BackgroundColorAlt;
        private GroupBox groupBox2;
        private CheckBox sync_attribute_FontItalic;
        private CheckBox sync_attribute_FontBold;
        private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_Color;
        private Label label1;
        private GroupBox groupBox3;
        private CheckBox sync_attribute_Underline;
        private GroupBox groupBox4;
        private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
        private Label label9;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_BackgroundColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.label5 = new System.Windows.Forms.Label();
            this.sync_attribute_LineColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_LineWidth = new TELTATRO.AppKit.CustomNumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_BackgroundColorAlt = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.label12 = new System.Windows.Forms.Label();
            this.sync_attribute_BackgroundType = new System.Windows.Forms.ListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.sync_attribute_FontItalic = new System.Windows.Forms.CheckBox();
            this.sync_attribute_FontBold = new System.Windows.Forms.CheckBox();
            this.sync_attribute_Color = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_Underline = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LineWidth)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 164);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Fill Start:";
            // 
            // sync_attribute_BackgroundColor
            // 
            this.sync_attribute_BackgroundColor.AddDefault = true;
            this.sync_attribute_BackgroundColor.AddTransparent = false;
            this.sync_attribute_BackgroundColor.AllowMerge = false;
            this.sync_attribute_BackgroundColor.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_BackgroundColor.ColorSource = null;
            this.sync_attribute_BackgroundColor.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_BackgroundColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_BackgroundColor.Location = new System.Drawing.Point(64, 160);
            this.sync_attribute_BackgroundColor.Name = "sync_attribute_BackgroundColor";
            this.sync_attribute_BackgroundColor.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_BackgroundColor.TabIndex = 32;
            this.sync_attribute_BackgroundColor.TabStop = true;
            this.sync_attribute_BackgroundColor.Text = "colorToolStripDropDownButtonToolStrip1";
            this.sync_attribute_BackgroundColor.Value = null;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 26;
            this.label5.Text = "Color:";
            // 
            // sync_attribute_LineColor
            // 
            this.sync_attribute_LineColor.AddDefault = true;
            this.sync_attribute_LineColor.AddTransparent = false;
            this.sync_attribute_LineColor.AllowMerge = false;
            this.sync_attribute_LineColor.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_LineColor.ColorSource = null;
            this.sync_attribute_LineColor.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_LineColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_LineColor.Location = new System.Drawing.Point(51, 19);
            this.sync_attribute_LineColor.Name = "sync_attribute_LineColor";
            this.sync_attribute_LineColor.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_LineColor.TabIndex = 35;
            this.sync_attribute_LineColor.TabStop = true;
            this.sync_attribute_LineColor.Text = "colorToolStripDropDownButtonToolStrip1";
            this.sync_attribute_LineColor.Value = null;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 28;
            this.label3.Text = "Width:";
            // 
            // sync_attribute_LineWidth
            // 
            this.sync_attribute_LineWidth.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_LineWidth.Location = new System.Drawing.Point(58, 47);
            this.sync_attribute_LineWidth.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
            this.sync_attribute_LineWidth.Name = "sync_attribute_LineWidth";
            this.sync_attribute_LineWidth.Size = new System.Drawing.Size(43, 20);
            this.sync_attribute_LineWidth.TabIndex = 36;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.sync_attribute_BackgroundColorAlt);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.sync_attribute_BackgroundType);
            this.groupBox1.Controls.Add(this.sync_attribute_BackgroundColor);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(206, 298);
            this.groupBox1.TabIndex = 30;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Background";
            // 
            // sync_attribute_BackgroundColorAlt
            // 
            this.sync_attribute_BackgroundColorAlt.AddDefault = true;
            this.sync_attribute_BackgroundColorAlt.AddTransparent = false;
            this.sync_attribute_BackgroundColorAlt.AllowMerge = false;
            this.sync_attribute_BackgroundColorAlt.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_BackgroundColorAlt.ColorSource = null;
            this.sync_attribute_BackgroundColorAlt.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_BackgroundColorAlt.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_BackgroundColorAlt.Location = new System.Drawing.Point(64, 185);
            this.sync_attribute_BackgroundColorAlt.Name = "sync_attribute_BackgroundColorAlt";
            this.sync_attribute_BackgroundColorAlt.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_BackgroundColorAlt.TabIndex = 33;
            this.sync_attribute_BackgroundColorAlt.TabStop = true;
            this.sync_attribute_BackgroundColorAlt.Text = "colorToolStripDropDownButtonToolStrip1";
            this.sync_attribute_BackgroundColorAlt.Value = null;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(14, 190);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(44, 13);
            this.label12.TabIndex = 27;
            this.label12.Text = "Fill End:";
            // 
            // sync_attribute_BackgroundType
            // 
            this.sync_attribute_BackgroundType.FormattingEnabled = true;
            this.sync_attribute_BackgroundType.Location = new System.Drawing.Point(17, 19);
            this.sync_attribute_BackgroundType.Name = "sync_attribute_BackgroundType";
            this.sync_attribute_BackgroundType.Size = new System.Drawing.Size(172, 134);
            this.sync_attribute_BackgroundType.TabIndex = 31;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.sync_attribute_LineColor);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.sync_attribute_LineWidth);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(224, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(201, 83);
            this.groupBox2.TabIndex = 34;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Line";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(107, 49);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(33, 13);
            this.label9.TabIndex = 40;
            this.label9.Text = "pixels";
            // 
            // sync_attribute_FontItalic
            // 
            this.sync_attribute_FontItalic.AutoSize = true;
            this.sync_attribute_FontItalic.Location = new System.Drawing.Point(17, 79);
            this.sync_attribute_FontItalic.Name = "sync_attribute_FontItalic";
            this.sync_attribute_FontItalic.Size = new System.Drawing.Size(48, 17);
            this.sync_attribute_FontItalic.TabIndex = 40;
            this.sync_attribute_FontItalic.Text = "Italic";
            this.sync_attribute_FontItalic.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_FontBold
            // 
            this.sync_attribute_FontBold.AutoSize = true;
            this.sync_attribute_FontBold.Location = new System.Drawing.Point(17, 56);
            this.sync_attribute_FontBold.Name = "sync_attribute_FontBold";
            this.sync_attribute_FontBold.Size = new System.Drawing.Size(47, 17);
            this.sync_attribute_FontBold.TabIndex = 39;
            this.sync_attribute_FontBold.Text = "Bold";
            this.sync_attribute_FontBold.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_Color
            // 
            this.sync_attribute_Color.AddDefault = true;
            this.sync_attribute_Color.AddTransparent = false;
            this.sync_attribute_Color.AllowMerge = false;
            this.sync_attribute_Color.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_Color.ColorSource = null;
            this.sync_attribute_Color.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_Color.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_Color.Location = new System.Drawing.Point(51, 16);
            this.sync_attribute_Color.Name = "sync_attribute_Color";
            this.sync_attribute_Color.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_Color.TabIndex = 38;
            this.sync_attribute_Color.TabStop = true;
            this.sync_attribute_Color.Text = "colorToolStripDropDownButtonToolStrip1";
            this.sync_attribute_Color.Value = null;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 32;
            this.label1.Text = "Color:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.sync_attribute_Underline);
            this.groupBox3.Controls.Add(this.sync_attribute_Color);
            this.groupBox3.Controls.Add(this.sync_attribute_FontItalic);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.sync_attribute_FontBold);
            this.groupBox3.Location = new System.Drawing.Point(12, 316);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(413, 134);
            this.groupBox3.TabIndex = 37;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Font";
            // 
            // sync_attribute_Underline
            // 
            this.sync_attribute_Underline.AutoSize = true;
            this.sync_attribute_Underline.Location = new System.Drawing.Point(17, 102);
            this.sync_attribute_Underline.Name = "sync_attribute_Underline";
            this.sync_attribute_Underline.Size = new System.Drawing.Size(71, 17);
            this.sync_attribute_Underline.TabIndex = 41;
            this.sync_attribute_Underline.Text = "Underline";
            this.sync_attribute_Underline.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.mPreview);
            this.groupBox4.Location = new System.Drawing.Point(224, 101);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(201, 209);
            this.groupBox4.TabIndex = 45;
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
            this.mPreview.Size = new System.Drawing.Size(189, 184);
            this.mPreview.TabIndex = 43;
            // 
            // MouseHoverDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(456, 478);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(462, 512);
            this.Name = "MouseHoverDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Mouse Hover";
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LineWidth)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Prefix added to the last token of every synced property path and passed to the preview's
        /// SetState; it defaults to "Hover" when the parameterless constructor is used.
        /// </summary>
        string mPrefix = "Hover";

        public MouseHoverDialogPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets one page class serve several states. For example, the prefix "Down" gives the title
        /// "Mouse Down", and property names such as "DownLineColor" once GetSyncName runs.
        /// </summary>
        public MouseHoverDialogPage(string prefix)
        {
            InitializeComponent();

            mPrefix = prefix;
            Text = "Mouse " + prefix;
        }

        /// <summary>
        /// Widens the line-width range to 0–1000 and offers a transparent choice only on the fill
        /// start color. It then fills the background type list with the shared helper on
        /// AppearanceDialogPage.
        /// </summary>
        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            sync_attribute_LineWidth.Minimum = 0;
            sync_attribute_LineWidth.Maximum = 1000;

            sync_attribute_BackgroundColor.AddTransparent = true;
            AppearanceDialogPage.LoadBackgroundTypeControl(this, sync_attribute_BackgroundType, true, true);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        /// <summary>
        /// A null path from the base passes through unchanged. Otherwise the same path object is
        /// changed in place: if the base yields the last token "LineWidth", the result ends in
        /// "HoverLineWidth".
        /// </summary>
        public override DialogPropertyPath GetSyncName(Control c)
        {
            DialogPropertyPath path = base.GetSyncName(c);

            if (path == null) return path;

            string component = path.Last;

            component = mPrefix + component;

            path.Tokens[path.Tokens.Length - 1] = component;

            return path;
        }

        /// <summary>
        /// Needs RootDialog.Caller to be a CaptureEditorPaneView, because the cast throws
        /// otherwise. The shape type is set only on the first call, from the primary shape's "Type"
        /// attribute, with "Rectangle" as the default. Later calls reuse that shape.
        /// </summary>
        protected void UpdatePreview()
        {
            CaptureEditorPaneView editor = (CaptureEditorPaneView)RootDialog.Caller;

            if (mPreview.Shape == null)
                mPreview.SetShapeType(editor.DialogSelection.PrimaryShape.GetSourceAttributeString("Type", "Rectangle"));

            // A deep clone each time, so changes made to the preview never reach the selected
            // shape's XML.
            mPreview.Shape.XmlSource = editor.DialogSelection.PrimaryShape.XmlSource.CloneNode(true);
            mPreview.Shape.Shapes.VariableFormatter = editor.Shapes.VariableFormatter;

            // The root dialog's pending bag is read first, and this page's own values second.
            // Where both hold a property, the page's values win.
            mPreview.Shape.ReadBag(this.RootDialog.NewPropertyBag);

            PropertyBag bag = new PropertyBag();
            SaveAllToPropertyBag(bag);
            mPreview.Shape.ReadBag(bag);

            mPreview.Shape.Normalize(5, 5);
            // Shows the preview in the state this page edits, so prefixed properties such as the
            // hover colors are the ones drawn.
            mPreview.Shape.SetState(mPrefix);
        }

        /// <summary>
        /// No preview is drawn while focus-change updates run or in preview mode. It is also
        /// skipped when the line width is outside 0–100, even though the control accepts up to
        /// 1000.
        /// </summary>
        protected override void OnUpdateUI(Control e)
        {
            if (CommandRouter.InChangedFocusUpdate) return;

            if (!PreviewMode && sync_attribute_LineWidth.Value >= 0 && sync_attribute_LineWidth.Value <= 100)
            {
                UpdatePreview();
            }
        }
	}

    public class BlurEffectDialogPage : Dialog
    {
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox sync_attribute_EnableBlurEffect;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox sync_attribute_EnableShadeEffect;
        private System.Windows.Forms.CheckBox sync_attribute_EnableGrayScaleEffect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox sync_attribute_EnableBlurInsideEffect;
        private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageBlurFactor;
        private System.Windows.Forms.Label label5;

        public BlurEffectDialogPage() : base()
        {
            InitializeComponent();

        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        /// <summary>
        /// Acts only when the changed control is the one that just became checked. Checking either
        /// blur mode clears the other, and unchecking one leaves the other alone. For example, if
        /// blur is checked and the user checks blur-inside, blur is cleared and the factor becomes
        /// enabled. The base handler runs after these adjustments.
        /// </summary>
        protected override void OnUpdateUI(Control e)
        {
            if (e == sync_attribute_EnableBlurEffect && sync_attribute_EnableBlurEffect.Checked)
            {
                sync_attribute_EnableBlurInsideEffect.Checked = false;
            }
            else if (e == sync_attribute_EnableBlurInsideEffect && sync_attribute_EnableBlurInsideEffect.Checked)
            {
                sync_attribute_EnableBlurEffect.Checked = false;
            }

            // Evaluated on every UI update, not just on blur-inside changes, so the factor's
            // enabled state always follows the blur-inside box.
            sync_attribute_ImageBlurFactor.Enabled = sync_attribute_EnableBlurInsideEffect.Checked;

            base.OnUpdateUI(e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlurEffectDialogPage));
            this.sync_attribute_EnableBlurEffect = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_EnableShadeEffect = new System.Windows.Forms.CheckBox();
            this.sync_attribute_EnableGrayScaleEffect = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.sync_attribute_EnableBlurInsideEffect = new System.Windows.Forms.CheckBox();
            this.sync_attribute_ImageBlurFactor = new TELTATRO.AppKit.CustomNumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).BeginInit();
            this.SuspendLayout();
            // 
            // sync_attribute_EnableBlurEffect
            // 
            this.sync_attribute_EnableBlurEffect.AutoSize = true;
            this.sync_attribute_EnableBlurEffect.Location = new System.Drawing.Point(23, 24);
            this.sync_attribute_EnableBlurEffect.Name = "sync_attribute_EnableBlurEffect";
            this.sync_attribute_EnableBlurEffect.Size = new System.Drawing.Size(111, 17);
            this.sync_attribute_EnableBlurEffect.TabIndex = 0;
            this.sync_attribute_EnableBlurEffect.Text = "Enable Blur Effect";
            this.sync_attribute_EnableBlurEffect.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(20, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(165, 97);
            this.label1.TabIndex = 2;
            this.label1.Text = "When the blur effect is enabled, the whole image is blurred and the inside of the " +
                "shape displays that part of the image unblurred.";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(20, 164);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(336, 97);
            this.label2.TabIndex = 7;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // sync_attribute_EnableShadeEffect
            // 
            this.sync_attribute_EnableShadeEffect.AutoSize = true;
            this.sync_attribute_EnableShadeEffect.Location = new System.Drawing.Point(23, 144);
            this.sync_attribute_EnableShadeEffect.Name = "sync_attribute_EnableShadeEffect";
            this.sync_attribute_EnableShadeEffect.Size = new System.Drawing.Size(124, 17);
            this.sync_attribute_EnableShadeEffect.TabIndex = 6;
            this.sync_attribute_EnableShadeEffect.Text = "Enable Shade Effect";
            this.sync_attribute_EnableShadeEffect.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_EnableGrayScaleEffect
            // 
            this.sync_attribute_EnableGrayScaleEffect.AutoSize = true;
            this.sync_attribute_EnableGrayScaleEffect.Location = new System.Drawing.Point(23, 264);
            this.sync_attribute_EnableGrayScaleEffect.Name = "sync_attribute_EnableGrayScaleEffect";
            this.sync_attribute_EnableGrayScaleEffect.Size = new System.Drawing.Size(145, 17);
            this.sync_attribute_EnableGrayScaleEffect.TabIndex = 8;
            this.sync_attribute_EnableGrayScaleEffect.Text = "Enable Gray Scale Effect";
            this.sync_attribute_EnableGrayScaleEffect.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(20, 284);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(336, 77);
            this.label3.TabIndex = 9;
            this.label3.Text = "When the gray scale effect is enabled, the whole image is displayed in gray scale" +
                " and the inside of the shape displays that part of the image in color.";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(191, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(165, 71);
            this.label4.TabIndex = 5;
            this.label4.Text = "When the blur-inside effect is enabled, the part of the image bound by the shape " +
                "is blurred.";
            // 
            // sync_attribute_EnableBlurInsideEffect
            // 
            this.sync_attribute_EnableBlurInsideEffect.AutoSize = true;
            this.sync_attribute_EnableBlurInsideEffect.Location = new System.Drawing.Point(194, 24);
            this.sync_attribute_EnableBlurInsideEffect.Name = "sync_attribute_EnableBlurInsideEffect";
            this.sync_attribute_EnableBlurInsideEffect.Size = new System.Drawing.Size(142, 17);
            this.sync_attribute_EnableBlurInsideEffect.TabIndex = 1;
            this.sync_attribute_EnableBlurInsideEffect.Text = "Enable Blur-Inside Effect";
            this.sync_attribute_EnableBlurInsideEffect.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_ImageBlurFactor
            // 
            this.sync_attribute_ImageBlurFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_ImageBlurFactor.Location = new System.Drawing.Point(258, 47);
            this.sync_attribute_ImageBlurFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
            this.sync_attribute_ImageBlurFactor.Name = "sync_attribute_ImageBlurFactor";
            this.sync_attribute_ImageBlurFactor.Size = new System.Drawing.Size(61, 20);
            this.sync_attribute_ImageBlurFactor.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(191, 49);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Blur Factor:";
            // 
            // BlurEffectDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(426, 380);
            this.Controls.Add(this.sync_attribute_ImageBlurFactor);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.sync_attribute_EnableBlurInsideEffect);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sync_attribute_EnableGrayScaleEffect);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.sync_attribute_EnableShadeEffect);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sync_attribute_EnableBlurEffect);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(386, 383);
            this.Name = "BlurEffectDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Image Effects";
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
