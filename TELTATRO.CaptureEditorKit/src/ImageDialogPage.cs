/*
 * Three dialog pages built on Dialog. ImageDialogPage sets the ranges of the image scale, blur and
 * shade inputs, and previews SourceImage as an ImageShape whenever either preview box is checked;
 * it rebuilds or reinitialises that shape as the inputs change. TextRichDialogPage edits rich text
 * and copies the selection's font and color into attribute properties through RunOperation. It
 * also picks a readable background color for the editor and inserts variables chosen from a
 * SelectVariableDialog. MultiSelectionDialogPage shows only a fixed label and passes its lifecycle
 * calls to the base class.
 */
namespace TELTATRO.CaptureEditorKit{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Text;
	using System.Drawing;

	using TELTATRO.AppKit;
	using TELTATRO.CoreKit;
	using TELTATRO.ControlsKit;
	using TELTATRO.XmlTextApi;
	using TELTATRO.XmlKit;
	using TELTATRO.XmlFormatKit;
	using TELTATRO.CommonInterfacesKit;
	using TELTATRO.MoviePlayerKit;
	using TELTATRO.CapturePaletteViewerKit;
	using TELTATRO.ImageViewerKit;
	using TELTATRO.XmlConditionsKit;
	using TELTATRO.CaptureControllerKit;
	using TELTATRO.CaptureCompilerKit;
	using TELTATRO.GradientEditorKit;

	public class ImageDialogPage : TELTATRO.AppKit.Dialog {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label6;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageScaleFactor;
		private System.Windows.Forms.Label label2;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageBlurFactor;
		private System.Windows.Forms.Label label3;
		private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
		private System.Windows.Forms.CheckBox mUpdatePreview;
		private System.Windows.Forms.Label label4;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageShadeFactor;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox mUpdateShadePreview;
		private System.Windows.Forms.Label label7;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageScaleToWidth;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageScaleToHeight;
		private System.Windows.Forms.Label mWidthLabel;
		private System.Windows.Forms.Label label9;
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.label6 = new System.Windows.Forms.Label();
			this.sync_attribute_ImageScaleFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_ImageBlurFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.mUpdatePreview = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_ImageShadeFactor = new TELTATRO.AppKit.CustomNumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.mUpdateShadePreview = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.sync_attribute_ImageScaleToWidth = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_ImageScaleToHeight = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mWidthLabel = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageShadeFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleToWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleToHeight)).BeginInit();
			this.SuspendLayout();
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(12, 19);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(114, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Background Scale:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_ImageScaleFactor
			// 
			this.sync_attribute_ImageScaleFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleFactor.Location = new System.Drawing.Point(132, 17);
			this.sync_attribute_ImageScaleFactor.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleFactor.Name = "sync_attribute_ImageScaleFactor";
			this.sync_attribute_ImageScaleFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageScaleFactor.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 117);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(114, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Blur Factor:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_ImageBlurFactor
			// 
			this.sync_attribute_ImageBlurFactor.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageBlurFactor.Location = new System.Drawing.Point(132, 115);
			this.sync_attribute_ImageBlurFactor.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageBlurFactor.Name = "sync_attribute_ImageBlurFactor";
			this.sync_attribute_ImageBlurFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageBlurFactor.TabIndex = 8;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(199, 115);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(219, 28);
			this.label3.TabIndex = 9;
			this.label3.Text = "The blur factor is used when any of the shapes are using the blur effect";
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.AutoScroll = true;
			this.mPreview.AutoScrollMinSize = new System.Drawing.Size(2, 10);
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(15, 238);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(403, 251);
			this.mPreview.TabIndex = 15;
			this.mPreview.Text = "shapePreviewControl1";
			// 
			// mUpdatePreview
			// 
			this.mUpdatePreview.AutoSize = true;
			this.mUpdatePreview.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mUpdatePreview.Location = new System.Drawing.Point(202, 146);
			this.mUpdatePreview.Name = "mUpdatePreview";
			this.mUpdatePreview.Size = new System.Drawing.Size(64, 17);
			this.mUpdatePreview.TabIndex = 10;
			this.mUpdatePreview.Text = "Preview";
			this.mUpdatePreview.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 188);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(114, 13);
			this.label4.TabIndex = 11;
			this.label4.Text = "Shade Factor:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_ImageShadeFactor
			// 
			this.sync_attribute_ImageShadeFactor.DecimalValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.sync_attribute_ImageShadeFactor.Location = new System.Drawing.Point(132, 184);
			this.sync_attribute_ImageShadeFactor.Maximum = new decimal(new int[] {
			9,
			0,
			0,
			0});
			this.sync_attribute_ImageShadeFactor.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.sync_attribute_ImageShadeFactor.MultiPropertyValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.sync_attribute_ImageShadeFactor.Name = "sync_attribute_ImageShadeFactor";
			this.sync_attribute_ImageShadeFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageShadeFactor.TabIndex = 12;
			this.sync_attribute_ImageShadeFactor.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(199, 184);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(219, 28);
			this.label5.TabIndex = 13;
			this.label5.Text = "The shade factor is used when any of the shapes are using the shade effect";
			// 
			// mUpdateShadePreview
			// 
			this.mUpdateShadePreview.AutoSize = true;
			this.mUpdateShadePreview.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mUpdateShadePreview.Location = new System.Drawing.Point(202, 215);
			this.mUpdateShadePreview.Name = "mUpdateShadePreview";
			this.mUpdateShadePreview.Size = new System.Drawing.Size(64, 17);
			this.mUpdateShadePreview.TabIndex = 14;
			this.mUpdateShadePreview.Text = "Preview";
			this.mUpdateShadePreview.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 45);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(114, 13);
			this.label7.TabIndex = 2;
			this.label7.Text = "Scale Background To:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_ImageScaleToWidth
			// 
			this.sync_attribute_ImageScaleToWidth.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleToWidth.Location = new System.Drawing.Point(132, 43);
			this.sync_attribute_ImageScaleToWidth.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleToWidth.Name = "sync_attribute_ImageScaleToWidth";
			this.sync_attribute_ImageScaleToWidth.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageScaleToWidth.TabIndex = 3;
			// 
			// sync_attribute_ImageScaleToHeight
			// 
			this.sync_attribute_ImageScaleToHeight.DecimalValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleToHeight.Location = new System.Drawing.Point(132, 69);
			this.sync_attribute_ImageScaleToHeight.MultiPropertyValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sync_attribute_ImageScaleToHeight.Name = "sync_attribute_ImageScaleToHeight";
			this.sync_attribute_ImageScaleToHeight.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageScaleToHeight.TabIndex = 5;
			// 
			// mWidthLabel
			// 
			this.mWidthLabel.Location = new System.Drawing.Point(199, 45);
			this.mWidthLabel.Name = "mWidthLabel";
			this.mWidthLabel.Size = new System.Drawing.Size(219, 18);
			this.mWidthLabel.TabIndex = 4;
			this.mWidthLabel.Text = "Pixels Wide";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(199, 71);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(219, 18);
			this.label9.TabIndex = 6;
			this.label9.Text = "Pixels Tall";
			// 
			// ImageDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(462, 514);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.mWidthLabel);
			this.Controls.Add(this.sync_attribute_ImageScaleToHeight);
			this.Controls.Add(this.sync_attribute_ImageScaleToWidth);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.mUpdateShadePreview);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.sync_attribute_ImageShadeFactor);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mUpdatePreview);
			this.Controls.Add(this.mPreview);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sync_attribute_ImageBlurFactor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.sync_attribute_ImageScaleFactor);
			this.Controls.Add(this.label6);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(432, 550);
			this.Name = "ImageDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Image Effects";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageShadeFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleToWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageScaleToHeight)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Read only by UpdatePreview, so setting SourceImage changes the preview only when
		/// UpdatePreview next runs.
		/// </summary>
		private System.Drawing.Image mSourceImage;
		public System.Drawing.Image SourceImage {
			get {
				return mSourceImage;
			}
			set {
				mSourceImage=value;
			}
		}
		public ImageDialogPage() {
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();

			// Both preview checkboxes are tagged with the "savevalue" control property through the
			// base dialog.
			SetControlProperty(mUpdatePreview, "savevalue", true);
			SetControlProperty(mUpdateShadePreview, "savevalue", true);
		}
		/// <summary>
		/// These runtime ranges replace the designer settings. For example, the scale factor steps
		/// by 0.1 between -10 and 10, and the width and height accept whole numbers from 0 to
		/// 10000.
		/// </summary>
		protected override void OnDialogInit(EventArgs e) {
			sync_attribute_ImageScaleToWidth.Increment=1;
			sync_attribute_ImageScaleToWidth.DecimalPlaces=0;
			sync_attribute_ImageScaleToWidth.Minimum=0;
			sync_attribute_ImageScaleToWidth.Maximum=10000;

			sync_attribute_ImageScaleToHeight.Increment=1;
			sync_attribute_ImageScaleToHeight.DecimalPlaces=0;
			sync_attribute_ImageScaleToHeight.Minimum=0;
			sync_attribute_ImageScaleToHeight.Maximum=10000;

			sync_attribute_ImageScaleFactor.Increment=0.1M;
			sync_attribute_ImageScaleFactor.DecimalPlaces=1;
			sync_attribute_ImageScaleFactor.Minimum=-10M;
			sync_attribute_ImageScaleFactor.Maximum=10M;

			sync_attribute_ImageBlurFactor.Increment=1;
			sync_attribute_ImageBlurFactor.DecimalPlaces=0;
			sync_attribute_ImageBlurFactor.Minimum=1;
			sync_attribute_ImageBlurFactor.Maximum=100;	

			sync_attribute_ImageShadeFactor.Increment=1;
			sync_attribute_ImageShadeFactor.DecimalPlaces=0;
			sync_attribute_ImageShadeFactor.Minimum=1;
			sync_attribute_ImageShadeFactor.Maximum=9;							

			// The preview is built before base.OnDialogInit runs, so it uses whatever values the
			// controls hold at this point.
			UpdatePreview();

			base.OnDialogInit(e);
		}
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnUpdateUI(System.Windows.Forms.Control e) {
			// Returning here also skips base.OnUpdateUI for updates caused by a focus change.
			if (CommandRouter.InChangedFocusUpdate) {
				return;
			}
			// Toggling a preview box rebuilds the whole shape through UpdatePreview and skips
			// base.OnUpdateUI.
			if (e==mUpdatePreview || e==mUpdateShadePreview) {
				UpdatePreview();
				return;
			} else {
				// has effects updated the preview control ?
				if (mPreview.Shape is ImageShape) {


					if (mUpdatePreview.Checked || mUpdateShadePreview.Checked) {

						ImageShape s=mPreview.Shape as ImageShape;
						// The decimal control values are cast to int, which drops any fraction
						// before the comparison.
						int i_blurfactor=(int)sync_attribute_ImageBlurFactor.Value;
						int s_blurfactor=s.Style.ImageBlurFactor;
						int i_shadefactor=(int)sync_attribute_ImageShadeFactor.Value;
						int s_shadefactor=s.Style.ImageShadeFactor;

						// values have changed => reset preview
						if (i_blurfactor!=s_blurfactor || i_shadefactor!=s_shadefactor) {					

							s.EnableBlurEffect=mUpdatePreview.Checked;						
							s.EnableShadeEffect=mUpdateShadePreview.Checked;						
							s.Style.ImageBlurFactor=i_blurfactor;
							s.Style.ImageShadeFactor=i_shadefactor;
							
							mPreview.Shape.Reinit();						
						}	

					}


				}

			}
			base.OnUpdateUI(e);
		}


		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
			base.OnValidateInput(e);
		}
		/// <summary>
		/// A click on the blur or shade input rebuilds the preview and returns true, which keeps
		/// the click from reaching the base handler.
		/// </summary>
		protected override bool OnControlClicked(Control c) {
			if (c==sync_attribute_ImageShadeFactor) {						
				UpdatePreview();
				return true;
			} else if (c==sync_attribute_ImageBlurFactor) {						
				UpdatePreview();
				return true;
			} 
			return base.OnControlClicked(c);
		}

		/// <summary>
		/// When either box is checked, the preview is switched to an Image shape and given the
		/// BackgroundColor attribute, the two effect flags, both factors and the source image.
		/// Otherwise the shape is cleared and the control is repainted. An unparsable background
		/// color falls back to Color.Empty.
		/// </summary>
		protected void UpdatePreview() {
		
			if (mUpdatePreview.Checked || mUpdateShadePreview.Checked) {
				
				mPreview.SetShapeType("Image");

				ImageShape imageshape=mPreview.Shape as ImageShape;
				
				PropertyPath p_backgroundcolor=new PropertyPath("attribute","BackgroundColor");
				string bgcolor_string=RootDialog.PropertyBag.GetString(p_backgroundcolor);
				Color bgcolor=Dialog.ParseColor(bgcolor_string, Color.Empty);
				imageshape.Style.BackgroundColor=bgcolor;
				imageshape.EnableBlurEffect=mUpdatePreview.Checked;				
				imageshape.EnableShadeEffect=mUpdateShadePreview.Checked;							
				imageshape.Style.ImageBlurFactor=(int)sync_attribute_ImageBlurFactor.Value;
				imageshape.Style.ImageShadeFactor=(int)sync_attribute_ImageShadeFactor.Value;

				// The image is assigned only after the style and effect settings are in place.
				imageshape.Image=mSourceImage;				

			} else {
				mPreview.SetShapeType(null);
				mPreview.Invalidate();
			}
		}
	}
	/// <summary>
	/// Edits the innerRtf attribute as rich text and mirrors the selection's formatting into other
	/// attribute properties.
	/// </summary>
	public class TextRichDialogPage : TELTATRO.AppKit.Dialog {
		private System.ComponentModel.IContainer components;
		private TELTATRO.ControlsKit.RichTextControl sync_attribute_innerRtf;
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.sync_attribute_innerRtf = new TELTATRO.ControlsKit.RichTextControl();
			this.SuspendLayout();
			// 
			// sync_attribute_innerRtf
			// 
			this.sync_attribute_innerRtf.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_innerRtf.Location = new System.Drawing.Point(13, 13);
			this.sync_attribute_innerRtf.Name = "sync_attribute_innerRtf";
			this.sync_attribute_innerRtf.Size = new System.Drawing.Size(401, 233);
			this.sync_attribute_innerRtf.TabIndex = 0;
			this.sync_attribute_innerRtf.Value = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans " +
	"Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17 -FIX-\\par\r\n}\r\n";
			// 
			// TextRichDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(426, 258);
			this.Controls.Add(this.sync_attribute_innerRtf);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "TextRichDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Rich Text";
			this.ResumeLayout(false);
		}
		#endregion


		public TextRichDialogPage() {
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();
		}


		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// The handler is attached after base.OnDialogInit, so formatting changes start being
			// forwarded from this point on.
			sync_attribute_innerRtf.FontChanged+=new ValueEventHandler(sync_attribute_innerRtf_FontChanged);
			sync_attribute_innerRtf.SupportVariables=true;
		}
		/// <summary>
		/// The background color comes from NewPropertyBag first and then from PropertyBag, falling
		/// back to white when neither bag gives a value.
		/// </summary>
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);

			// read background color
			string bgcolor_string=null;
			PropertyPath p_backgroundcolor=new PropertyPath("attribute","BackgroundColor");
			if (RootDialog.NewPropertyBag!=null) {
				bgcolor_string=RootDialog.NewPropertyBag.GetString(p_backgroundcolor,null);
			} 
			if (bgcolor_string==null && RootDialog.PropertyBag!=null) {
				bgcolor_string=RootDialog.PropertyBag.GetString(p_backgroundcolor,null);
			} 
			
			Color backgroundcolor=Dialog.ParseColor( bgcolor_string,Color.White);

			// automatically reverse fontcolor for visibility when the fontcolor is light (for instance white)
			Color fontcolor=this.sync_attribute_innerRtf.RichTextBox.SelectionColor;
			// Light text on white would be unreadable, so the background turns black. Example: a
			// font color of (250,250,250) turns the background black, while (250,250,150) does not
			// because its blue channel is not above 200.
			if (backgroundcolor.ToArgb() == Color.White.ToArgb() && fontcolor.R > 200 && fontcolor.G > 200 && fontcolor.B > 200 )  {
				backgroundcolor=Color.Black;
			}

			// shared property is invalid color so we use white
			if (backgroundcolor.Name==MultiplePropertyValue.Shared.ToString()) {
				backgroundcolor=Color.White;
			}

			// apply background color
			this.sync_attribute_innerRtf.RichTextBox.BackColor=backgroundcolor;

		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
			base.OnValidateInput(e);
		}


		/// <summary>
		/// Runs on FontChanged and pushes family, size, underline, bold and italic into attribute
		/// properties. RichTextBox reports a null SelectionFont when the selection mixes fonts, in
		/// which case the font properties are left alone.
		/// </summary>
		private void sync_attribute_innerRtf_FontChanged(object sender, EventArgs e) {
			Font f=sync_attribute_innerRtf.RichTextBox.SelectionFont;
			if (f!=null) {
				base.RunOperation(new DialogPropertyPath("attribute", "FontFamily"),f.FontFamily.Name,"");
				base.RunOperation(new DialogPropertyPath("attribute", "FontSize"),f.Size.ToString(),"");
				base.RunOperation(new DialogPropertyPath("attribute", "Underline"),f.Underline,"");
				base.RunOperation(new DialogPropertyPath("attribute", "FontBold"),f.Bold,"");
				base.RunOperation(new DialogPropertyPath("attribute", "FontItalic"),f.Italic,"");
			}	

			Color c=sync_attribute_innerRtf.RichTextBox.SelectionColor;			
			// Color.Empty.ToArgb() is 0, so any selection color whose ARGB value is 0 is not
			// forwarded.
			if (c.ToArgb()!=Color.Empty.ToArgb()) {
				string cs=TELTATRO.AppKit.Dialog.FormatHtmlColor( c);
				base.RunOperation(new DialogPropertyPath("attribute", "Color"),cs,"");			
			}		
		}

		/// <summary>
		/// In the update pass, the command is enabled only while the rich text control has focus
		/// and the caller is a CaptureEditorPaneView. Focus is saved before the modal dialog opens
		/// and restored before insertion, so SelectedText replaces the selection in the editor.
		/// Cancelling marks the command aborted.
		/// </summary>
		protected bool OnTextInsertVariableCommand(CommandContext cc) {

			CaptureEditorPaneView cev = RootDialog.Caller as CaptureEditorPaneView;

			if (cc.InUpdate) {
				cc.Enabled=sync_attribute_innerRtf.ContainsFocus && cev!=null;
				return true;
			}

	
			CommandRouter.SaveFocus();
			using (SelectVariableDialog d=new SelectVariableDialog()) {
				cev.InitSelectVariableDialog(d.Files);
				DialogResult r=d.Run( this);
				if (r==DialogResult.Cancel) {
					cc.Aborted=true;
					return true;
				}

				string t=VariableFormatter.FormatTextVariable(d.Selected);

				// put the text into the rich text box.
				CommandRouter.RestoreFocus();
				sync_attribute_innerRtf.RichTextBox.SelectedText=t;

			}			

			return true;
		}

		/// <summary>
		/// Only TextInsertVariableCommand is handled here, and every other command goes to the base
		/// dialog.
		/// </summary>
		public override bool OnCommand(CommandContext cc) {

			if (cc.Command is TextInsertVariableCommand) {
				return OnTextInsertVariableCommand(cc);
			}		

			return base.OnCommand (cc);
		}
	}


	/// <summary>
	/// Carries only a fixed label stating that the selection holds objects of different types, and
	/// its overrides just call the base class.
	/// </summary>
	public class MultiSelectionDialogPage : TELTATRO.AppKit.Dialog {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		public MultiSelectionDialogPage() {

			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();
			
		}
		protected override void OnDialogInit(EventArgs e) {		
			base.OnDialogInit (e);
		}
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible (e);
		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput (e);
		}
		protected override void OnValidateInput(CancelEventArgs e) {
			base.OnValidateInput (e);
		}
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(21, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(215, 13);
			this.label1.TabIndex = 32;
			this.label1.Text = "Selection contains objects of different types.";
			// 
			// MultiSelectionDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(464, 105);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(441, 130);
			this.Name = "MultiSelectionDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Type";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
