/*
 * Edits a shape's appearance (background type and colours, transparency, line colour and width,
 * padding) as one page of the app's Dialog framework. OnDialogInit sets numeric ranges and fills
 * the background-type list. Outside preview mode it also decides which advanced buttons and
 * whether the padding group are shown. OnControlClicked handles the Copy Down button and opens
 * nested PropertiesDialog windows seeded from the root dialog's combined property bag, applying
 * any changes through RunOperation. OnUpdateUI and those handlers redraw the preview with the
 * current selection's shape type, and OnValidateInput rejects a line width outside 0 to 100.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.GradientEditorKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;

namespace TELTATRO.CaptureEditorKit {
	public class AppearanceDialogPage : TELTATRO.AppKit.Dialog {

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TransparencyPercentage;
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
		private System.Windows.Forms.GroupBox mPaddingGroup;
		private System.Windows.Forms.Button mCopyDown;
		private System.Windows.Forms.Label label4;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_PaddingLeft;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_PaddingRight;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_PaddingTop;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_PaddingBottom;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private EditorShapePreviewControl mPreview;
		private GroupBox groupBox4;
		private Label label9;
		private Label label10;
		private Label label11;
		private Label label15;
		private Label label14;
		private Label label13;
		/// <summary>
		/// The Tag names the numeric transparency box, and its Maximum of 100 matches that box's
		/// range set in OnDialogInit.
		/// </summary>
		private TrackBar read_attribute_TransparencyPercentage;
		private Button mAdvancedLineOptions;
		private Button mAdvancedBrush;
		private Button mGradient;

		public AppearanceDialogPage() {

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

		}

		protected override void OnDialogInit(EventArgs e) {
			
			// The base initialisation runs before the ranges and list below are set.
			base.OnDialogInit(e);

			// These 0 to 100 ranges match the line-width bounds tested in OnValidateInput and
			// OnUpdateUI.
			sync_attribute_TransparencyPercentage.Minimum = 0;
			sync_attribute_TransparencyPercentage.Maximum = 100;
			sync_attribute_LineWidth.Minimum = 0;
			sync_attribute_LineWidth.Maximum = 100;
			// This overrides the designer's false value, so only the fill start colour offers a
			// transparent choice.
			sync_attribute_BackgroundColor.AddTransparent = true;

			// Both the default and the as-is entries are included in the background-type list.
			LoadBackgroundTypeControl(this,
				sync_attribute_BackgroundType,
				/* includeDefault: */ true,
				/* includeAsIs: */	  true
				);

			// In preview mode the advanced buttons and the padding group keep the visibility set
			// by the designer.
			if (this.PreviewMode == false) {

				// Enable advanced UI.
				mAdvancedLineOptions.Visible =
					(Branding.Name == Brand.Intraware || Branding.Name == Brand.CaptureBuilder);
				mAdvancedBrush.Visible = mAdvancedLineOptions.Visible;
				mGradient.Visible = mAdvancedLineOptions.Visible;

				// Make the padding group visible only when editing shapes with text.
				if (RootDialog.Caller as CaptureEditorPaneView is CaptureEditorPaneView cepv) {
					mPaddingGroup.Visible = cepv.DialogSelection.SupportsText;
				}
			}

		}

		/// <summary>
		/// Clears the list, then adds an optional as-is entry, then an optional default entry, then
		/// nine fixed border styles as value and display-text pairs, in that order.
		/// </summary>
		public static void LoadBorderTypeControl(TELTATRO.AppKit.Dialog dlg,
			Control c,
			bool includeDefault,
			bool includeAsIs
			) {

			dlg.ClearList(c);

			if (includeAsIs) {
				dlg.AddAsIsList(c);
			}

			if (includeDefault) {
				dlg.AddDefaultList(c);
			}

			dlg.AddList(c, "none", "(no border)");
			dlg.AddList(c, "solid", "Solid");
			dlg.AddList(c, "double", "Double");
			dlg.AddList(c, "dashed", "Dashed");
			dlg.AddList(c, "dotted", "Dotted");
			dlg.AddList(c, "groove", "Groove");
			dlg.AddList(c, "ridge", "Ridge");
			dlg.AddList(c, "inset", "Inset");
			dlg.AddList(c, "outset", "Outset");

		}

		public static void LoadBackgroundTypeControl(TELTATRO.AppKit.Dialog dlg,
			Control c,
			bool includeDefault,
			bool includeAsIs
			) {

			// Unlike LoadBorderTypeControl, this does not call ClearList; it adds the whole
			// BackgroundDialogItemList in one call.
			dlg.AddList(c, new TELTATRO.CaptureEditorApi.BackgroundDialogItemList(includeDefault, includeAsIs), true);

		}

		protected override void OnDialogVisible(EventArgs e) { 

			base.OnDialogVisible(e);

		}

		protected override void OnAcceptInput(EventArgs e) {

			base.OnAcceptInput(e);

		}

		protected override void OnValidateInput(CancelEventArgs e) {
			
			// Cancelling and returning before the base call stops the base validation from running
			// for a bad width such as 150.
			if (sync_attribute_LineWidth.Value < 0 || sync_attribute_LineWidth.Value > 100) {
				UA.ReportException("Invalid line width. Value must be between 0 and 100.");
				ShowValidationError(sync_attribute_LineWidth);
				e.Cancel = true;
				return;
			}
			
			base.OnValidateInput(e);

		}
		
		/// <summary>
		/// Returns true when this page handled the click; any other control falls through to the
		/// base handler.
		/// </summary>
		protected override bool OnControlClicked(Control e) {
			
			if (e == mCopyDown) {
				// Copies left padding to bottom, right and top, calling RunOperation after each
				// assignment so each side is applied separately. For example, left 8 gives all
				// four sides the value 8.
				sync_attribute_PaddingBottom.Value = sync_attribute_PaddingLeft.Value;
				RunOperation(sync_attribute_PaddingBottom);
				sync_attribute_PaddingRight.Value = sync_attribute_PaddingLeft.Value;
				RunOperation(sync_attribute_PaddingRight);
				sync_attribute_PaddingTop.Value = sync_attribute_PaddingLeft.Value;
				RunOperation(sync_attribute_PaddingTop);
				return true;
			}
			else
			if (e == mAdvancedLineOptions) {
				// The nested dialog edits the combined new-and-existing property bag. Cancel
				// returns without applying anything, and only a non-empty NewPropertyBag is
				// applied, as one named operation.
				using (PropertiesDialog dlg = new PropertiesDialog()) {
					dlg.InitLocalizedStrings();
					dlg.Text = "Advanced Line Options";
					dlg.HelpSystemCSHID = "CSHIDXXX";

					dlg.PropertyBag = RootDialog.CombinedNewAndPropertyBag;
					dlg.AddPage(new LineDashDialogPage());
					dlg.AddPage(new LineOptionsDialogPage());

					DialogResult result = dlg.Run(this);

					if (result == DialogResult.Cancel) {
						return true;
					}

					if (dlg.NewPropertyBag.Count > 0) {
						RunOperation(dlg.NewPropertyBag, "Set Line Options");
						// Here the preview is redrawn only when something changed. The fill and
						// gradient branches redraw after any run that was not cancelled.
						UpdatePreview();
					}
				}
				return true;
			}
			else
			if (e == mAdvancedBrush) {
				using (PropertiesDialog dlg = new PropertiesDialog()) {
					dlg.InitLocalizedStrings();
					dlg.Text = "Advanced Fill Options";
					dlg.HelpSystemCSHID = "CSHIDXXX";

					dlg.PropertyBag = RootDialog.CombinedNewAndPropertyBag;
					dlg.AddPage(new InnerShadowDialogPage());
					dlg.AddPage(new LightEffectDialogPage());
					dlg.AddPage(new AppearanceHatchBrushDialogPage());
					dlg.AddPage(new AppearanceTextureBrushDialogPage());
					dlg.AddPage(new AppearanceTextureSystemBrushDialogPage());

					DialogResult result = dlg.Run(this);

					if (result == DialogResult.Cancel) {
						return true;
					}

					if (dlg.NewPropertyBag.Count > 0) {
						RunOperation(dlg.NewPropertyBag, "Set Fill Options");
					}

					UpdatePreview();
				}
				return true;
			}
			else
			if (e == mGradient) {
				using (PropertiesDialog dlg = new PropertiesDialog()) {
					dlg.InitLocalizedStrings();
					dlg.Text = "Advanced Gradient Options";
					dlg.HelpSystemCSHID = "CSHIDXXX";

					// The gradient dialog adds a preview page at the bottom and a splitter whose
					// layout is not changed automatically.
					dlg.BottomPage = new PreviewShapeDialogPage();
					dlg.AddPage(new GradientBasicDialogPage(), "Basic");
					dlg.AddPage(new GradientAdvancedDialogPage(), "Advanced");
					dlg.EnableSplitter = true;
					dlg.Splitter.AutoChangeLayout = false;

					dlg.PropertyBag = RootDialog.CombinedNewAndPropertyBag;

					DialogResult result = dlg.Run(this);

					if (result == DialogResult.Cancel) {
						return true;
					}

					if (dlg.NewPropertyBag.Count > 0) {
						RunOperation(dlg.NewPropertyBag, "Set Gradient Options");
					}

					UpdatePreview();

				}
				return true;
			}
			
			return base.OnControlClicked(e);

		}

		/// <summary>
		/// Falls back to "Rectangle" when the caller is not a pane view, nothing is selected, or
		/// the selection's ShapeType is null.
		/// </summary>
		protected void UpdatePreview() {
			string shapeType = "Rectangle";
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
			if (RootDialog.Caller as CaptureEditorPaneView is CaptureEditorPaneView c && c.Selection != null && c.Selection.ShapeType != null) {
				shapeType = c.Selection.ShapeType.ToString();
			}
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
			this.mPreview.UpdatePreview(shapeType);
		}

		protected override void OnUpdateUI(Control e) {
			
			// Updates raised while focus is changing, and calls with no control, are ignored.
			if (CommandRouter.InChangedFocusUpdate == true) return;
			
			if (e == null) return;

			if (this.PreviewMode == false) {
				// The preview is redrawn only while the width is within the same 0 to 100 range
				// that validation enforces.
				if (sync_attribute_LineWidth.Value >= 0 && sync_attribute_LineWidth.Value <= 100) {
					UpdatePreview();
				}
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {

			// Only an explicit dispose releases the designer's components container; the base
			// class disposes in either case.
			if( disposing ) {
				if (components != null) {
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
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_TransparencyPercentage = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_LineColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.label3 = new System.Windows.Forms.Label();
			this.sync_attribute_LineWidth = new TELTATRO.AppKit.CustomNumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mAdvancedBrush = new System.Windows.Forms.Button();
			this.read_attribute_TransparencyPercentage = new System.Windows.Forms.TrackBar();
			this.label10 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundColorAlt = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
			this.label12 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundType = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.mAdvancedLineOptions = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.mPaddingGroup = new System.Windows.Forms.GroupBox();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.mCopyDown = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_PaddingLeft = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_PaddingRight = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_PaddingTop = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_PaddingBottom = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mGradient = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TransparencyPercentage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LineWidth)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_TransparencyPercentage)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.mPaddingGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingBottom)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 245);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 22;
			this.label1.Text = "Transparency:";
			// 
			// sync_attribute_TransparencyPercentage
			// 
			this.sync_attribute_TransparencyPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sync_attribute_TransparencyPercentage.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_TransparencyPercentage.Location = new System.Drawing.Point(95, 243);
			this.sync_attribute_TransparencyPercentage.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_TransparencyPercentage.Name = "sync_attribute_TransparencyPercentage";
			this.sync_attribute_TransparencyPercentage.Size = new System.Drawing.Size(50, 20);
			this.sync_attribute_TransparencyPercentage.TabIndex = 29;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(14, 189);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 24;
			this.label2.Text = "Fill Start:";
			// 
			// sync_attribute_BackgroundColor
			// 
			this.sync_attribute_BackgroundColor.AddAsIs = true;
			this.sync_attribute_BackgroundColor.AddDefault = true;
			this.sync_attribute_BackgroundColor.AddTransparent = false;
			this.sync_attribute_BackgroundColor.AllowMerge = false;
			this.sync_attribute_BackgroundColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sync_attribute_BackgroundColor.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
			this.sync_attribute_BackgroundColor.ColorSource = null;
			this.sync_attribute_BackgroundColor.Dock = System.Windows.Forms.DockStyle.None;
			this.sync_attribute_BackgroundColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.sync_attribute_BackgroundColor.Location = new System.Drawing.Point(64, 186);
			this.sync_attribute_BackgroundColor.Name = "sync_attribute_BackgroundColor";
			this.sync_attribute_BackgroundColor.Size = new System.Drawing.Size(35, 25);
			this.sync_attribute_BackgroundColor.TabIndex = 27;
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
			this.sync_attribute_LineColor.AddAsIs = true;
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
			this.sync_attribute_LineColor.TabIndex = 37;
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
			this.sync_attribute_LineWidth.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_LineWidth.Name = "sync_attribute_LineWidth";
			this.sync_attribute_LineWidth.Size = new System.Drawing.Size(43, 20);
			this.sync_attribute_LineWidth.TabIndex = 38;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox1.Controls.Add(this.mAdvancedBrush);
			this.groupBox1.Controls.Add(this.mGradient);
			this.groupBox1.Controls.Add(this.read_attribute_TransparencyPercentage);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.sync_attribute_BackgroundColorAlt);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.sync_attribute_BackgroundType);
			this.groupBox1.Controls.Add(this.sync_attribute_BackgroundColor);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.sync_attribute_TransparencyPercentage);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(206, 339);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Background";
			// 
			// mAdvancedBrush
			// 
			this.mAdvancedBrush.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mAdvancedBrush.Location = new System.Drawing.Point(17, 308);
			this.mAdvancedBrush.Name = "mAdvancedBrush";
			this.mAdvancedBrush.Size = new System.Drawing.Size(170, 25);
			this.mAdvancedBrush.TabIndex = 45;
			this.mAdvancedBrush.Text = "Effects, Textures and more...";
			this.mAdvancedBrush.UseVisualStyleBackColor = true;
			// 
			// read_attribute_TransparencyPercentage
			// 
			this.read_attribute_TransparencyPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.read_attribute_TransparencyPercentage.LargeChange = 10;
			this.read_attribute_TransparencyPercentage.Location = new System.Drawing.Point(6, 269);
			this.read_attribute_TransparencyPercentage.Maximum = 100;
			this.read_attribute_TransparencyPercentage.Name = "read_attribute_TransparencyPercentage";
			this.read_attribute_TransparencyPercentage.Size = new System.Drawing.Size(186, 45);
			this.read_attribute_TransparencyPercentage.TabIndex = 36;
			this.read_attribute_TransparencyPercentage.Tag = "autosync:sync_attribute_TransparencyPercentage";
			this.read_attribute_TransparencyPercentage.TickFrequency = 5;
			this.read_attribute_TransparencyPercentage.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			// 
			// label10
			// 
			this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(151, 245);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(43, 13);
			this.label10.TabIndex = 31;
			this.label10.Text = "percent";
			// 
			// sync_attribute_BackgroundColorAlt
			// 
			this.sync_attribute_BackgroundColorAlt.AddAsIs = true;
			this.sync_attribute_BackgroundColorAlt.AddDefault = true;
			this.sync_attribute_BackgroundColorAlt.AddTransparent = false;
			this.sync_attribute_BackgroundColorAlt.AllowMerge = false;
			this.sync_attribute_BackgroundColorAlt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sync_attribute_BackgroundColorAlt.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
			this.sync_attribute_BackgroundColorAlt.ColorSource = null;
			this.sync_attribute_BackgroundColorAlt.Dock = System.Windows.Forms.DockStyle.None;
			this.sync_attribute_BackgroundColorAlt.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.sync_attribute_BackgroundColorAlt.Location = new System.Drawing.Point(64, 211);
			this.sync_attribute_BackgroundColorAlt.Name = "sync_attribute_BackgroundColorAlt";
			this.sync_attribute_BackgroundColorAlt.Size = new System.Drawing.Size(35, 25);
			this.sync_attribute_BackgroundColorAlt.TabIndex = 28;
			this.sync_attribute_BackgroundColorAlt.TabStop = true;
			this.sync_attribute_BackgroundColorAlt.Text = "colorToolStripDropDownButtonToolStrip1";
			this.sync_attribute_BackgroundColorAlt.Value = null;
			// 
			// label12
			// 
			this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(14, 214);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(44, 13);
			this.label12.TabIndex = 27;
			this.label12.Text = "Fill End:";
			// 
			// sync_attribute_BackgroundType
			// 
			this.sync_attribute_BackgroundType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sync_attribute_BackgroundType.FormattingEnabled = true;
			this.sync_attribute_BackgroundType.IntegralHeight = false;
			this.sync_attribute_BackgroundType.Location = new System.Drawing.Point(17, 19);
			this.sync_attribute_BackgroundType.Name = "sync_attribute_BackgroundType";
			this.sync_attribute_BackgroundType.Size = new System.Drawing.Size(172, 160);
			this.sync_attribute_BackgroundType.TabIndex = 26;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.mAdvancedLineOptions);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.sync_attribute_LineColor);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.sync_attribute_LineWidth);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Location = new System.Drawing.Point(224, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(216, 115);
			this.groupBox2.TabIndex = 31;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Line";
			// 
			// mAdvancedLineOptions
			// 
			this.mAdvancedLineOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mAdvancedLineOptions.Location = new System.Drawing.Point(121, 84);
			this.mAdvancedLineOptions.Name = "mAdvancedLineOptions";
			this.mAdvancedLineOptions.Size = new System.Drawing.Size(89, 25);
			this.mAdvancedLineOptions.TabIndex = 44;
			this.mAdvancedLineOptions.Text = "Advanced...";
			this.mAdvancedLineOptions.UseVisualStyleBackColor = true;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(107, 49);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(33, 13);
			this.label9.TabIndex = 30;
			this.label9.Text = "pixels";
			// 
			// mPaddingGroup
			// 
			this.mPaddingGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mPaddingGroup.Controls.Add(this.label15);
			this.mPaddingGroup.Controls.Add(this.label14);
			this.mPaddingGroup.Controls.Add(this.label13);
			this.mPaddingGroup.Controls.Add(this.label11);
			this.mPaddingGroup.Controls.Add(this.mCopyDown);
			this.mPaddingGroup.Controls.Add(this.label4);
			this.mPaddingGroup.Controls.Add(this.sync_attribute_PaddingLeft);
			this.mPaddingGroup.Controls.Add(this.sync_attribute_PaddingRight);
			this.mPaddingGroup.Controls.Add(this.sync_attribute_PaddingTop);
			this.mPaddingGroup.Controls.Add(this.sync_attribute_PaddingBottom);
			this.mPaddingGroup.Controls.Add(this.label6);
			this.mPaddingGroup.Controls.Add(this.label7);
			this.mPaddingGroup.Controls.Add(this.label8);
			this.mPaddingGroup.Location = new System.Drawing.Point(12, 357);
			this.mPaddingGroup.Name = "mPaddingGroup";
			this.mPaddingGroup.Size = new System.Drawing.Size(428, 134);
			this.mPaddingGroup.TabIndex = 42;
			this.mPaddingGroup.TabStop = false;
			this.mPaddingGroup.Text = "Padding";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(129, 107);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(33, 13);
			this.label15.TabIndex = 38;
			this.label15.Text = "pixels";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(129, 81);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(33, 13);
			this.label14.TabIndex = 37;
			this.label14.Text = "pixels";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(129, 55);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(33, 13);
			this.label13.TabIndex = 36;
			this.label13.Text = "pixels";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(129, 29);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(33, 13);
			this.label11.TabIndex = 32;
			this.label11.Text = "pixels";
			// 
			// mCopyDown
			// 
			this.mCopyDown.Location = new System.Drawing.Point(185, 27);
			this.mCopyDown.Name = "mCopyDown";
			this.mCopyDown.Size = new System.Drawing.Size(78, 25);
			this.mCopyDown.TabIndex = 43;
			this.mCopyDown.Text = "Copy Down";
			this.mCopyDown.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 29);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(28, 13);
			this.label4.TabIndex = 31;
			this.label4.Text = "Left:";
			// 
			// sync_attribute_PaddingLeft
			// 
			this.sync_attribute_PaddingLeft.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingLeft.Location = new System.Drawing.Point(63, 27);
			this.sync_attribute_PaddingLeft.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingLeft.Name = "sync_attribute_PaddingLeft";
			this.sync_attribute_PaddingLeft.Size = new System.Drawing.Size(60, 20);
			this.sync_attribute_PaddingLeft.TabIndex = 39;
			// 
			// sync_attribute_PaddingRight
			// 
			this.sync_attribute_PaddingRight.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingRight.Location = new System.Drawing.Point(63, 53);
			this.sync_attribute_PaddingRight.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingRight.Name = "sync_attribute_PaddingRight";
			this.sync_attribute_PaddingRight.Size = new System.Drawing.Size(60, 20);
			this.sync_attribute_PaddingRight.TabIndex = 40;
			// 
			// sync_attribute_PaddingTop
			// 
			this.sync_attribute_PaddingTop.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingTop.Location = new System.Drawing.Point(63, 79);
			this.sync_attribute_PaddingTop.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingTop.Name = "sync_attribute_PaddingTop";
			this.sync_attribute_PaddingTop.Size = new System.Drawing.Size(60, 20);
			this.sync_attribute_PaddingTop.TabIndex = 41;
			// 
			// sync_attribute_PaddingBottom
			// 
			this.sync_attribute_PaddingBottom.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingBottom.Location = new System.Drawing.Point(63, 105);
			this.sync_attribute_PaddingBottom.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_PaddingBottom.Name = "sync_attribute_PaddingBottom";
			this.sync_attribute_PaddingBottom.Size = new System.Drawing.Size(60, 20);
			this.sync_attribute_PaddingBottom.TabIndex = 42;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(14, 55);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 13);
			this.label6.TabIndex = 32;
			this.label6.Text = "Right:";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(14, 81);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(29, 13);
			this.label7.TabIndex = 33;
			this.label7.Text = "Top:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(14, 107);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(43, 13);
			this.label8.TabIndex = 34;
			this.label8.Text = "Bottom:";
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
			this.mPreview.Size = new System.Drawing.Size(204, 193);
			this.mPreview.TabIndex = 43;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(224, 133);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(216, 218);
			this.groupBox4.TabIndex = 44;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mGradient
			// 
			this.mGradient.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mGradient.Location = new System.Drawing.Point(103, 200);
			this.mGradient.Name = "mGradient";
			this.mGradient.Size = new System.Drawing.Size(86, 25);
			this.mGradient.TabIndex = 46;
			this.mGradient.Text = "Options...";
			this.mGradient.UseVisualStyleBackColor = true;
			// 
			// AppearanceDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(469, 503);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.mPaddingGroup);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(462, 512);
			this.Name = "AppearanceDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Appearance";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TransparencyPercentage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_LineWidth)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.read_attribute_TransparencyPercentage)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.mPaddingGroup.ResumeLayout(false);
			this.mPaddingGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_PaddingBottom)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
