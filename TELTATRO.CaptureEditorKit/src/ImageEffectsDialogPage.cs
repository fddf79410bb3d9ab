/*
 * Edits the blur and shade factors used by image effects, with a live preview and, for a single
 * frame, boxes that make a factor follow the movie-wide value. OnDialogInit sets each factor's
 * range, ticks the same-as-movie boxes from the property bag and draws the first preview. Clicks
 * on a factor, toggles of the preview boxes and other UI updates all funnel into UpdatePreview.
 * Ticking a same-as-movie box copies the movie's value into its factor. SaveToPropertyBag then
 * writes null for any factor whose box is ticked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit {
	public class ImageEffectsDialogPage : Dialog {
		private global::System.ComponentModel.IContainer components;
		private global::System.Windows.Forms.Label label2;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageBlurFactor;
		private global::System.Windows.Forms.Label label3;
		private global::TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
		private global::System.Windows.Forms.CheckBox mUpdatePreview;
		private global::System.Windows.Forms.Label label4;
		private global::TELTATRO.AppKit.CustomNumericUpDown sync_attribute_ImageShadeFactor;
		private global::System.Windows.Forms.Label label5;
		private global::System.Windows.Forms.CheckBox mUpdateShadePreview;
		private global::System.Windows.Forms.CheckBox mSameAsMovie;
		private global::System.Windows.Forms.CheckBox mShadeSameAsMovie;

		/// <summary>
		/// Read only in OnDialogInit, so changing it after the dialog initialises has no effect.
		/// While false, both same-as-movie boxes stay hidden, but their Checked state is still set
		/// from the bag and still decides what SaveToPropertyBag writes.
		/// </summary>
		private bool mForFrame = false;

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		private void InitializeComponent() {
			this.label2 = new global::System.Windows.Forms.Label();
			this.sync_attribute_ImageBlurFactor = new global::TELTATRO.AppKit.CustomNumericUpDown();
			this.label3 = new global::System.Windows.Forms.Label();
			this.mPreview = new global::TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.mUpdatePreview = new global::System.Windows.Forms.CheckBox();
			this.label4 = new global::System.Windows.Forms.Label();
			this.sync_attribute_ImageShadeFactor = new global::TELTATRO.AppKit.CustomNumericUpDown();
			this.label5 = new global::System.Windows.Forms.Label();
			this.mUpdateShadePreview = new global::System.Windows.Forms.CheckBox();
			this.mSameAsMovie = new global::System.Windows.Forms.CheckBox();
			this.mShadeSameAsMovie = new global::System.Windows.Forms.CheckBox();
			((global::System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageShadeFactor)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(61, 13);
			this.label2.TabIndex = 33;
			this.label2.Text = "Blur Factor:";
			// 
			// sync_attribute_ImageBlurFactor
			// 
			this.sync_attribute_ImageBlurFactor.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_ImageBlurFactor.Location = new System.Drawing.Point(98, 13);
			this.sync_attribute_ImageBlurFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
            0,
            0,
            0,
            0})));
			this.sync_attribute_ImageBlurFactor.Name = "sync_attribute_ImageBlurFactor";
			this.sync_attribute_ImageBlurFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageBlurFactor.TabIndex = 34;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(189, 15);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(219, 28);
			this.label3.TabIndex = 35;
			this.label3.Text = "The blur factor is used when any of the shapes are using the blur effect";
			// 
			// mPreview
			// 
			this.mPreview.AutoScroll = true;
			this.mPreview.AutoScrollMinSize = new System.Drawing.Size(2, 10);
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(98, 168);
			this.mPreview.Name = "mPreview";
			this.mPreview.Size = new System.Drawing.Size(332, 156);
			this.mPreview.TabIndex = 36;
			this.mPreview.Text = "shapePreviewControl1";
			// 
			// mUpdatePreview
			// 
			this.mUpdatePreview.AutoSize = true;
			this.mUpdatePreview.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mUpdatePreview.Location = new System.Drawing.Point(192, 46);
			this.mUpdatePreview.Name = "mUpdatePreview";
			this.mUpdatePreview.Size = new System.Drawing.Size(64, 17);
			this.mUpdatePreview.TabIndex = 37;
			this.mUpdatePreview.Text = "Preview";
			this.mUpdatePreview.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 91);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(74, 13);
			this.label4.TabIndex = 38;
			this.label4.Text = "Shade Factor:";
			// 
			// sync_attribute_ImageShadeFactor
			// 
			this.sync_attribute_ImageShadeFactor.DecimalValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_ImageShadeFactor.Location = new System.Drawing.Point(98, 89);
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
			this.sync_attribute_ImageShadeFactor.MultiPropertyValue = ((object)(new decimal(new int[] {
            1,
            0,
            0,
            0})));
			this.sync_attribute_ImageShadeFactor.Name = "sync_attribute_ImageShadeFactor";
			this.sync_attribute_ImageShadeFactor.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_ImageShadeFactor.TabIndex = 39;
			this.sync_attribute_ImageShadeFactor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(189, 91);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(219, 28);
			this.label5.TabIndex = 40;
			this.label5.Text = "The shade factor is used when any of the shapes are using the shade effect";
			// 
			// mUpdateShadePreview
			// 
			this.mUpdateShadePreview.AutoSize = true;
			this.mUpdateShadePreview.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mUpdateShadePreview.Location = new System.Drawing.Point(192, 122);
			this.mUpdateShadePreview.Name = "mUpdateShadePreview";
			this.mUpdateShadePreview.Size = new System.Drawing.Size(64, 17);
			this.mUpdateShadePreview.TabIndex = 41;
			this.mUpdateShadePreview.Text = "Preview";
			this.mUpdateShadePreview.UseVisualStyleBackColor = true;
			// 
			// mSameAsMovie
			// 
			this.mSameAsMovie.AutoSize = true;
			this.mSameAsMovie.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mSameAsMovie.Location = new System.Drawing.Point(61, 46);
			this.mSameAsMovie.Name = "mSameAsMovie";
			this.mSameAsMovie.Size = new System.Drawing.Size(98, 17);
			this.mSameAsMovie.TabIndex = 42;
			this.mSameAsMovie.Text = "Same as movie";
			this.mSameAsMovie.UseVisualStyleBackColor = true;
			// 
			// mShadeSameAsMovie
			// 
			this.mShadeSameAsMovie.AutoSize = true;
			this.mShadeSameAsMovie.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mShadeSameAsMovie.Location = new System.Drawing.Point(61, 122);
			this.mShadeSameAsMovie.Name = "mShadeSameAsMovie";
			this.mShadeSameAsMovie.Size = new System.Drawing.Size(98, 17);
			this.mShadeSameAsMovie.TabIndex = 43;
			this.mShadeSameAsMovie.Text = "Same as movie";
			this.mShadeSameAsMovie.UseVisualStyleBackColor = true;
			// 
			// ImageEffectsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(462, 355);
			this.Controls.Add(this.mShadeSameAsMovie);
			this.Controls.Add(this.mSameAsMovie);
			this.Controls.Add(this.mUpdateShadePreview);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.sync_attribute_ImageShadeFactor);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mUpdatePreview);
			this.Controls.Add(this.mPreview);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sync_attribute_ImageBlurFactor);
			this.Controls.Add(this.label2);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(470, 389);
			this.Name = "ImageEffectsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Image Effects";
			((global::System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageBlurFactor)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageShadeFactor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public bool ForFrame {
			get { return mForFrame; }
			set { mForFrame = value; }
		}

		public ImageEffectsDialogPage() {
			InitializeComponent();

			// Marks the preview boxes so their ticked state is saved.
			SetControlProperty(mUpdatePreview, "savevalue", true);
			SetControlProperty(mUpdateShadePreview, "savevalue", true);
		}

		protected override void OnDialogInit(EventArgs e) {
			// The same-as-movie boxes only apply to a single frame, so ForFrame must be set before
			// the dialog initialises.
			mSameAsMovie.Visible = mForFrame;
			mShadeSameAsMovie.Visible = mForFrame;

			sync_attribute_ImageBlurFactor.Increment = 1;
			sync_attribute_ImageBlurFactor.DecimalPlaces = 0;
			// These ranges replace the designer values; blur runs 1 to 100 and shade 1 to 9.
			sync_attribute_ImageBlurFactor.Minimum = 1;
			sync_attribute_ImageBlurFactor.Maximum = 100;

			sync_attribute_ImageShadeFactor.Increment = 1;
			sync_attribute_ImageShadeFactor.DecimalPlaces = 0;
			sync_attribute_ImageShadeFactor.Minimum = 1;
			sync_attribute_ImageShadeFactor.Maximum = 9;

			// Preview mode skips reading the property bags.
			if(!PreviewMode) {
				// The frame follows the movie when it stores no value of its own, so a missing
				// frame-level blur factor ticks the box.
				mSameAsMovie.Checked = (RootDialog.PropertyBag.GetString(new PropertyPath("nattribute", "ImageBlurFactor")) == null);
				mShadeSameAsMovie.Checked = (RootDialog.PropertyBag.GetString(new PropertyPath("nattribute", "ImageShadeFactor")) == null);

				// Runs after the same-as-movie boxes are set, and only outside preview mode.
				UpdatePreview();
			}

			base.OnDialogInit(e);
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}

		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnUpdateUI(Control e) {
			// Updates caused only by a focus change are ignored.
			if(CommandRouter.InChangedFocusUpdate) return;

			// Toggling either preview box rebuilds or clears the preview and skips the base
			// handler.
			if(e == mUpdatePreview || e == mUpdateShadePreview) {
				UpdatePreview();
				return;
			}


			// Other changes refresh the preview only when an image shape is already shown and a
			// preview box is ticked.
			if(mPreview.Shape is ImageShape) {
				if(mUpdatePreview.Checked || mUpdateShadePreview.Checked) {
					UpdatePreview();
				}
			}

			// Only reached for controls other than the two preview boxes, which return above.
			base.OnUpdateUI(e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(Control c) {
			// Editing a factor gives the frame its own value, so the matching same-as-movie box is
			// unticked before the preview is rebuilt.
			if(c == sync_attribute_ImageShadeFactor) {
				mShadeSameAsMovie.Checked = false;
				UpdatePreview();
				// Returning true here means base.OnControlClicked is never called for either
				// factor control.
				return true;
			}
			if(c == sync_attribute_ImageBlurFactor) {
				mSameAsMovie.Checked = false;
				UpdatePreview();
				return true;
			}

			return base.OnControlClicked(c);
		}

		protected override void OnValueChanged(Control c) {
			if(c == mSameAsMovie) {
				if(mSameAsMovie.Checked) {
					// Copies the movie-wide value into the box so the preview shows what the frame
					// will inherit; with no movie value the box keeps its current number, and 1 is
					// passed as the parse default.
					string blf = RootDialog.PropertyBag.GetString(new PropertyPath("pattribute", "ImageBlurFactor"));
					if(blf != null) {
						// For example, a stored movie value of "5" sets the box to 5. Setting
						// Value triggers the dialog's own update handling, which can rebuild the
						// preview.
						sync_attribute_ImageBlurFactor.Value = Value.GetIntValue(blf, 1);
					}
				}
			} else if(c == mShadeSameAsMovie) {
				if(mShadeSameAsMovie.Checked) {
					string blf = RootDialog.PropertyBag.GetString(new PropertyPath("pattribute", "ImageShadeFactor"));
					if(blf != null) {
						sync_attribute_ImageShadeFactor.Value = Value.GetIntValue(blf, 1);
					}
				}
			} else {
				// Both same-as-movie boxes bypass the base handler, whether they were ticked or
				// unticked. Unticking either box changes nothing here, so its factor keeps the
				// copied number.
				base.OnValueChanged(c);
			}
		}

		/// <summary>
		/// Builds the preview only while at least one preview box is ticked; otherwise it removes
		/// the shape and repaints an empty preview.
		/// </summary>
		protected void UpdatePreview() {
			// Either preview box is enough to build the shape. Each box then switches on only its
			// own effect, so both factors are written into the style whichever effects are
			// enabled.
			if(mUpdatePreview.Checked || mUpdateShadePreview.Checked) {
				// The dialog's caller must be a CaptureEditorPaneView, or this cast throws.
				CaptureEditorPaneView sView = (CaptureEditorPaneView)RootDialog.Caller;
				// Create a shape to use for preview
				mPreview.SetShapeType("Image");

				PropertyPath path = new PropertyPath("attribute", "BackgroundColor");
				string color = RootDialog.PropertyBag.GetString(path);
				string previewColor = RootDialog.NewPropertyBag.GetString(path);
				// A pending background colour from the dialog's new bag wins over the saved one,
				// so the preview matches unsaved edits.
				if(previewColor != null) color = previewColor;
				// Color.Empty is the fallback passed when no usable colour string is found.
				Color bgc = Dialog.ParseColor(color, Color.Empty);

				mPreview.BackColor = bgc;

				(mPreview.Shape as ImageShape).Image = sView.Image;
				(mPreview.Shape as ImageShape).EnableBlurEffect = mUpdatePreview.Checked;
				(mPreview.Shape as ImageShape).Style.ImageBlurFactor = (int)sync_attribute_ImageBlurFactor.Value;
				(mPreview.Shape as ImageShape).EnableShadeEffect = mUpdateShadePreview.Checked;
				(mPreview.Shape as ImageShape).Style.ImageShadeFactor = (int)sync_attribute_ImageShadeFactor.Value;
			} else {
				mPreview.SetShapeType(null);
				mPreview.Invalidate();
			}
		}

		public override void SaveToPropertyBag(PropertyBag bag) {
			// The base save runs first, so the null assignments below overwrite whatever it wrote
			// for the two factor keys.
			base.SaveToPropertyBag(bag);

			if(mSameAsMovie.Checked) {
				// A ticked box stores null instead of the number shown in the control. That leaves
				// the frame with no blur factor of its own, so the value follows the movie.
				bag[new PropertyPath("attribute/ImageBlurFactor")] = null;
			}
			if(mShadeSameAsMovie.Checked) {
				// This works the same way for the shade factor, and each factor is handled on its
				// own, so either can inherit while the other keeps its own value.
				bag[new PropertyPath("attribute/ImageShadeFactor")] = null;
			}
		}
	}
}
