/*
 * Edits the attributes that control how a capture is written to an image file, or how it is
 * printed: format, JPEG quality, color depth, gray scale, scale, pixel size, DPI and print size.
 * It also previews the source and the result. The constructor picks export or print mode, hides
 * the rows that mode does not use and moves the remaining controls up. OnDialogInit fills the
 * combo lists and preview modes, and OnDialogVisible derives the first sizes. After that,
 * OnUpdateUI runs on every control change: it enables controls per format, keeps scale, pixel
 * size, DPI and print size in step, and then calls UpdatePreview. Callers set SourceImage,
 * SourceScale and Crop before the page initializes; with no SourceImage, sizing and preview do
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// This dialog page sets the image format used when exporting the
	///	edited capture into an image file, or the format used for printing.
	/// </summary>
	public sealed class ImageFormatDialogPage : Dialog
	{
		/// <summary>
		/// Fixed at construction. When true, DPI is always locked, the print intent is always true
		/// and GetSyncName moves attribute paths under medium/print.
		/// </summary>
		readonly bool mIsPrintFormatDialogPage;

		/// <summary>
		/// Image that all sizes and both previews are computed from; every sizing and preview
		/// method returns early while it is null.
		/// </summary>
		System.Drawing.Image mSourceImage;
		IUrl mSourceUrl;
		/// <summary>
		/// Temporary bmp file that the source preview is saved to, only to show its byte size.
		/// </summary>
		IUrl TempUrl { get; set; }
		/// <summary>
		/// Temporary file in the selected export format that the output preview is saved to, so its
		/// byte size can be shown.
		/// </summary>
		IUrl TempUrl2 { get; set; }
		/// <summary>
		/// Applied as ImageScaleFactor to both preview shapes.
		/// </summary>
		float mSourceScale = 1f;
		/// <summary>
		/// An empty rectangle turns cropping off in both previews.
		/// </summary>
		Rectangle mCrop = Rectangle.Empty;

		/// <summary>
		/// Positions of the entries in mPreviewMode, set in OnDialogInit to match the order they
		/// are added. The print page has no screen entry, so its screen index is -1.
		/// </summary>
		int mDisablePreviewModeIndex;
		int mScreenPreviewModeIndex;
		int mPrintPreviewModeIndex;

		/// <summary>
		/// Settings and mode of the last rendered output preview; UpdatePreview skips re-rendering
		/// while both match. The starting -1 makes the first pass render.
		/// </summary>
		PropertyBag mLastBag = new PropertyBag();
		int mLastPreviewMode = -1;

		/// <summary>
		/// Null stands for the medium "all" (Both).
		/// </summary>
		bool? mIntendedForPrint;
		/// <summary>
		/// Pixel sizes last written by the OutputWidth/OutputHeight setters; OnUpdateUI ignores
		/// text equal to these, so the code's own writes are not taken as user edits.
		/// </summary>
		double mLastWidth;
		double mLastHeight;

		/// <summary>
		/// Print size text last written or handled; serves the same echo check for the print size
		/// boxes.
		/// </summary>
		string mLastPrintWidth;
		string mLastPrintHeight;

		/// <summary>
		/// When true, Dispose also disposes SourceImage.
		/// </summary>
		bool mOwnsSourceImage;

		public ImageFormatDialogPage() : this(false)
		{
		}

		public ImageFormatDialogPage(bool print)
		{
			// Must run first: every following line reads or moves designer controls.
			InitializeComponent();

			// Scale and DPI are the only combo boxes without DropDownList style, so the user can
			// type free text into them; this is why their values are later read with TryParse.
			SetControlProperty(sync_attribute_OutputScaleFactor, ControlProperties.alwaysSync, true);
			SetControlProperty(sync_attribute_DPI, ControlProperties.alwaysSync, true);

			mIsPrintFormatDialogPage = print;
			// The print page hides the medium, scale and pixel-size rows.
			if (mIsPrintFormatDialogPage)
			{
				mMediumLabel.Visible = false;
				mMedium.Visible = false;
				mOutputScaleFactorLabel.Visible = false;
				sync_attribute_OutputScaleFactor.Visible = false;
				mSizeLabel.Visible = false;
				mWidthTextBox.Visible = false;
				mWidthPxLabel.Visible = false;
				mSizeMultiplicationLabel.Visible = false;
				mHeightTextBox.Visible = false;
				mHeightPxLabel.Visible = false;

				// Sums the vertical span of the hidden rows and their gaps. With the designer
				// values: 139-133=6, +21=27, +6=33, +21=54, +6=60, +20=80. The DPI label therefore
				// moves from 222 to 142, and the preview group grows by 80 so its bottom edge
				// stays put.
				int top = 0;
				top += mMedium.Top - sync_attribute_ColorDepth.Bottom;
				top += mMedium.Height;
				top += sync_attribute_OutputScaleFactor.Top - mMedium.Bottom;
				top += sync_attribute_OutputScaleFactor.Height;
				top += mWidthTextBox.Top - sync_attribute_OutputScaleFactor.Bottom;
				top += mWidthTextBox.Height;

				mDpiLabel.Top -= top;
				sync_attribute_DPI.Top -= top;
				mFixDpi.Top -= top;
				mPrintSizeLabel.Top -= top;
				mPrintWidthTextBox.Top -= top;
				mPrintSizeMultiplicationLabel.Top -= top;
				mPrintHeightTextBox.Top -= top;
				mPreviewGroupBox.Top -= top;
				mPreviewGroupBox.Height += top;
			}
			else
			{
				// The export page has no print-format explanation or enable checkbox.
				sync_medium_print_EnableFormat.Visible = false;
				mPrintFormatExplanation.Visible = false;
				// With the designer values this is 9+40=49. Every control moves up 49, and the
				// preview group also grows by 49 so its bottom stays in place.
				int top = mPrintFormatExplanation.Top + mPrintFormatExplanation.Height;

				foreach (Control control in Controls)
				{
					control.Top -= top;

					if (control == mPreviewGroupBox)
					{
						control.Height += top;
					}
				}
			}
		}

		public bool OwnsSourceImage
		{
			get
			{
				return mOwnsSourceImage;
			}
			set
			{
				mOwnsSourceImage = value;
			}
		}

		public System.Drawing.Image SourceImage
		{
			get
			{
				return mSourceImage;
			}

			set
			{
				mSourceImage = value;
			}
		}

		public IUrl SourceUrl
		{
			get
			{
				return mSourceUrl;
			}

			set
			{
				mSourceUrl = value;
			}
		}

		public float SourceScale
		{
			get
			{
				return mSourceScale;
			}

			set
			{
				mSourceScale = value;
			}
		}

		public Rectangle Crop
		{
			get
			{
				return mCrop;
			}

			set
			{
				mCrop = value;
			}
		}

		/// <summary>
		/// On the print page, paths beginning with "attribute" are rebased under medium/print. For
		/// example ["attribute","DPI"] becomes ["medium","print","DPI"]; other paths and null pass
		/// through unchanged.
		/// </summary>
		public override DialogPropertyPath GetSyncName(Control c)
		{
			DialogPropertyPath result = base.GetSyncName(c);

			// $HASSLE: Handle medium=print
			if (mIsPrintFormatDialogPage && result != null && result[0] == "attribute")
			{
				DialogPropertyPath sub = new DialogPropertyPath();
				sub.Add("medium");
				sub.Add("print");
				for (int i = 1; i < result.Count; ++i)
				{
					sub.Add(result[i]);
				}
				result = sub;
			}

			return result;
		}

		/// <summary>
		/// Read through GetControl, with the source width passed as the default. The setter rounds
		/// to whole pixels and records the value so the change handler can tell its own write from
		/// typing.
		/// </summary>
		private double OutputWidth
		{
			get
			{
				string txt = GetControl(mWidthTextBox) as string;
				return Value.GetDoubleValue(txt, SourceImage.Width);
			}
			set
			{
				mLastWidth = Math.Round(value);
				mWidthTextBox.Text = mLastWidth.ToString();
			}
		}
		
		/// <summary>
		/// Height counterpart of OutputWidth, defaulting to the source height.
		/// </summary>
		private double OutputHeight
		{
			get
			{
				string txt = GetControl(mHeightTextBox) as string;
				return Value.GetDoubleValue(txt, SourceImage.Height);
			}
			set
			{
				mLastHeight = Math.Round(value);
				mHeightTextBox.Text = mLastHeight.ToString();
			}
		}

		/// <summary>
		/// The setter records the text before writing it, so OnUpdateUI sees no change when this
		/// write fires an update.
		/// </summary>
		private string PrintWidthText
		{
			get
			{
				return mPrintWidthTextBox.Text;
			}
			set
			{
				mLastPrintWidth = value;
				mPrintWidthTextBox.Text = value;
			}
		}

		private string PrintHeightText
		{
			get
			{
				return mPrintHeightTextBox.Text;
			}
			set
			{
				mLastPrintHeight = value;
				mPrintHeightTextBox.Text = value;
			}
		}

		/// <summary>
		/// Null text means no DPI is set, so the source image's horizontal resolution is used. Text
		/// that does not parse returns null, and callers then skip the size update. Parsing uses
		/// the current culture.
		/// </summary>
		private float? TryGetDpi()
		{
			string a;

			a = GetControl(sync_attribute_DPI) as string;

			if (a == null)
			{
				// Use the source image dpi
				return SourceImage.HorizontalResolution;
			}
			else
			{
				float val;
				bool m = Single.TryParse(a, out val);

				if (m)
				{
					return val;
				}
				else
				{
					// Don't know what is wanted
					return null;
				}
			}
		}

		/// <summary>
		/// Null text means scale 1. Text that does not parse returns null, and UpdateSizes then
		/// changes nothing.
		/// </summary>
		private float? TryGetScale()
		{
			string a;

			a = GetControl(sync_attribute_OutputScaleFactor) as string;

			if (a == null)
			{
				// Default scale
				return 1f;
			}
			else
			{
				float val;
				bool m = Single.TryParse(a, out val);

				if (m)
				{
					return val;
				}
				else
				{
					// Don't know what is wanted
					return null;
				}
			}
		}

		/// <summary>
		/// Also true when the mode combo is disabled, as happens on the print page while the print
		/// format is off.
		/// </summary>
		private bool PreviewDisabled
		{
			get
			{
				return !mPreviewMode.Enabled || mPreviewMode.SelectedIndex == mDisablePreviewModeIndex;
			}
		}

		/// <summary>
		/// The print page always locks DPI, so print size edits there change the scale and never
		/// the DPI.
		/// </summary>
		private bool DpiIsFixed
		{
			get
			{
				if (mIsPrintFormatDialogPage)
				{
					return true;
				}
				else
				{
					return mFixDpi.Checked;
				}
			}
		}

		/// <summary>
		/// The print page always reports true; the export page reports the stored value.
		/// </summary>
		private bool? IntendedForPrint
		{
			get
			{
				if (mIsPrintFormatDialogPage)
				{
					return true;
				}
				else
				{
					return mIntendedForPrint;
				}
			}

			set
			{
				value = null;
				if (!mIsPrintFormatDialogPage)
				{
					if (mIntendedForPrint != value)
					{
						if (mIntendedForPrint == null || value == null)
						{
							// Span of the scale and pixel-size rows and their gaps; with the
							// designer values 6+21+6+20=53.
							int top = 0;
							top += sync_attribute_OutputScaleFactor.Top - mMedium.Bottom;
							top += sync_attribute_OutputScaleFactor.Height;
							top += mWidthTextBox.Top - sync_attribute_OutputScaleFactor.Bottom;
							top += mWidthTextBox.Height;

							if (!value.HasValue)
							{
								top = -top;
							}

							mDpiLabel.Top -= top;
							sync_attribute_DPI.Top -= top;
							mFixDpi.Top -= top;
							mPrintSizeLabel.Top -= top;
							mPrintWidthTextBox.Top -= top;
							mPrintSizeMultiplicationLabel.Top -= top;
							mPrintHeightTextBox.Top -= top;
							mPreviewGroupBox.Top -= top;
							mPreviewGroupBox.Height += top;
						}

						bool print = value.HasValue ? value.Value : true;
						bool other = value.HasValue ? !value.Value : true;

						mDpiLabel.Visible = print;
						sync_attribute_DPI.Visible = print;
						mPrintSizeLabel.Visible = print;
						mPrintWidthTextBox.Visible = print;
						mPrintSizeMultiplicationLabel.Visible = print;
						mPrintHeightTextBox.Visible = print;
						mOutputScaleFactorLabel.Visible = other;
						sync_attribute_OutputScaleFactor.Visible = other;
						mSizeLabel.Visible = other;
						mWidthTextBox.Visible = other;
						mWidthPxLabel.Visible = other;
						mSizeMultiplicationLabel.Visible = other;
						mHeightTextBox.Visible = other;
						mHeightPxLabel.Visible = other;
						mFixDpi.Checked = print;
						mFixDpi.Visible = print;

						if (print)
						{
							mPreviewMode.SelectedIndex = mPrintPreviewModeIndex;
						}
						else if (other)
						{
							mPreviewMode.SelectedIndex = mScreenPreviewModeIndex;
						}

						mIntendedForPrint = value;
					}
				}
			}
		}

		/// <summary>
		/// Builds the source preview once and reuses it; the output preview is rebuilt only when
		/// the saved settings or the preview mode changed. Both images are written to temporary
		/// files so their byte sizes can be shown.
		/// </summary>
		private void UpdatePreview()
		{
			if (SourceImage == null)
			{
				return;
			}

			string exportFormat = GetControlString(sync_attribute_ExportFormat);

			// $UGLY: Special cases for Microsoft HD Photo
			if (exportFormat == "hdp" || exportFormat == "wdp")
			{
				// If this check throws AppKitException, the previews stay as they were and no
				// message is shown.
				try
				{
					Net3BridgeClient.CheckNet3("Preview Microsoft HD Photo Image");
				}
				catch (AppKitException)
				{
					// Stop, just don't say anything
					return;
				}
			}

			if (PreviewDisabled)
			{
				// Resetting to an empty bag makes the next enabled pass compare against it rather
				// than the settings last shown.
				mLastBag = new PropertyBag();
				mSourcePreview.SetShapeType(null);
				mOutputPreview.SetShapeType(null);
				mSourcePreview.PerformLayout();
				mSourcePreview.Invalidate();
				mOutputPreview.PerformLayout();
				mOutputPreview.Invalidate();
			}
			else
			{
				// The source shape is only created when none exists; after that, only the disable
				// branch clears it.
				if (!(mSourcePreview.Shape is ImageShape))
				{
					mSourcePreview.SetShapeType("Image");
					ImageShape imageShape = mSourcePreview.Shape as ImageShape;
					// The properties are set while DisableReinit is raised, then Reinit is called
					// once after all of them are in place.
					imageShape.DisableReinit++;
					imageShape.Image = SourceImage;
					imageShape.Style.ImageScaleFactor = SourceScale;
					if (!Crop.IsEmpty)
					{
						imageShape.Style.ImageScaleCropEnabled = true;
						imageShape.Style.ImageScaleCropRectangle = Crop;
					}
					imageShape.DisableReinit--;
					imageShape.Reinit();
					mSourcePreview.PerformLayout();
					mSourcePreview.Invalidate();

					// Put into temporary file
					string ext = "bmp";
					// The file is reused while its extension matches; the old one is deleted
					// before a new temporary name is generated.
					if (TempUrl == null || TempUrl.Extension != ext)
					{
						if (TempUrl != null && TempUrl.DoesFileExist())
						{
							FileSystem.Shared.TryDeleteFile(TempUrl);
						}

						TempUrl = Url.GenerateTemporary(ext);
					}

					using (Bitmap image = CompositeImageManager.AssureMemoryImage(imageShape.ProcessedImage))
					{
						CaptureControllerKit.Capture.SaveBitmap(imageShape, image, TempUrl);
					}

					mSourceSizeTextBox.Text = StringHelpers.FileSizeUIString(TempUrl.GetByteSize());
				}

				PropertyBag bag = new PropertyBag();
				SaveAllToPropertyBag(bag);

				// Both the bag and the mode are compared, because switching between screen and
				// print preview changes SimulatePrint but not the bag.
				bool haschanges = !mLastBag.Equals(bag) || mLastPreviewMode != mPreviewMode.SelectedIndex;

				if (haschanges)
				{
					// Setting the type to null first means "Image" always creates a fresh shape,
					// so no state is left from the last settings.
					mOutputPreview.SetShapeType(null);
					mOutputPreview.SetShapeType("Image");

					ImageShape outputShape = mOutputPreview.Shape as ImageShape;

					mLastBag = bag;
					mLastPreviewMode = mPreviewMode.SelectedIndex;
					outputShape.DisableReinit++;
					// The medium is set before ReadBag so the bag is read for print on the print
					// page.
					if (mIsPrintFormatDialogPage)
					{
						outputShape.Medium = "print";
					}
					outputShape.ReadBag(bag);
					outputShape.Image = mSourceImage;
					outputShape.Style.ImageScaleFactor = SourceScale;
					if (!Crop.IsEmpty)
					{
						outputShape.Style.ImageScaleCropEnabled = true;
						outputShape.Style.ImageScaleCropRectangle = Crop;
					}
					outputShape.DisableReinit--;
					outputShape.Reinit();

					// A missing factor counts as 1. For a 4000x3000 image, scale 2 gives
					// 8000*6000=48e6 pixels and renders; scale 2.1 gives 52.92e6 and returns. The
					// return comes after mLastBag is updated, so the same settings are not tried
					// again, and layout, invalidate and the size text are skipped.
					double outputScale = Value.GetDoubleValue(outputShape.LookupAttribute("OutputScaleFactor"), 1);

					double imagePixelArea = outputShape.Image.Width * outputScale * (outputShape.Image.Height * outputScale);

					// Do not update preview for very big images because they take too long to render.
					if (imagePixelArea > 50e6)
					{
						return;
					}

					if (mIsPrintFormatDialogPage)
					{
						mOutputPreview.SimulatePrint = true;
					}
					else
					{
						mOutputPreview.SimulatePrint = mPreviewMode.SelectedIndex == mPrintPreviewModeIndex;
					}

					mOutputPreview.PerformLayout();
					mOutputPreview.Invalidate();

					// Save size
					{
						// The extension comes from the shape's ExportFormat style, with "jpg" as
						// the default.
						string ext = outputShape.GetStyleProperty("ExportFormat", "jpg");
						if (ext == null) ext = "jpg";

						if (TempUrl2 == null || TempUrl2.Extension != ext)
						{
							if (TempUrl2 != null && TempUrl2.DoesFileExist())
							{
								FileSystem.Shared.TryDeleteFile(TempUrl2);
							}

							TempUrl2 = Url.GenerateTemporary(ext);
						}

						using (Bitmap image = CompositeImageManager.AssureMemoryImage(outputShape.ProcessedImage))
						{
							CaptureControllerKit.Capture.SaveBitmap(outputShape, image, TempUrl2);
						}

						mOutputSizeTextBox.Text = StringHelpers.FileSizeUIString(TempUrl2.GetByteSize());
					}
				}
			}
		}

		private void UpdatePrintSize()
		{
			UpdatePrintSize(null);
		}

		/// <summary>
		/// Print size is pixels divided by DPI, in inches rounded to 2 places, then converted to
		/// the unit already typed in the reference box (or in each box's own text when there is no
		/// reference). The reference box is not rewritten, so text being typed is kept. For
		/// example, 1200 px at 300 DPI gives 4 inches.
		/// </summary>
		private void UpdatePrintSize(Control reference)
		{
			if (SourceImage == null)
			{
				return;
			}

			float? dpi = TryGetDpi();

			if (dpi != null)
			{
				float dpiVal = dpi.Value;

				Value widthVal = new Value(Math.Round(OutputWidth / dpiVal, 2), Unit.Inches);
				Unit widthUnit = new Value((reference ?? mPrintWidthTextBox).Text).Unit;
				if (widthUnit != Unit.None && widthUnit != widthVal.Unit)
				{
					widthVal = widthVal.ToUnit(widthUnit);
				}

				Value heightVal = new Value(Math.Round(OutputHeight / dpiVal, 2), Unit.Inches);
				Unit heightUnit = new Value((reference ?? mPrintHeightTextBox).Text).Unit;
				if (heightUnit != Unit.None && heightUnit != heightVal.Unit)
				{
					heightVal = heightVal.ToUnit(heightUnit);
				}

				if (reference != mPrintWidthTextBox)
				{
					PrintWidthText = widthVal.ToString();
				}

				if (reference != mPrintHeightTextBox)
				{
					PrintHeightText = heightVal.ToString();
				}
			}
		}

		private void UpdateSizes()
		{
			UpdateSizes(null);
		}

		/// <summary>
		/// Recomputes pixel sizes from the scale, then the print sizes. A scale of zero or below is
		/// treated as 1. For a source of 800x600 at scale 0.5, this gives 400x300 px, which at 72
		/// DPI is 5.56 x 4.17 inches. The box named by reference keeps its text.
		/// </summary>
		private void UpdateSizes(Control reference)
		{
			if (SourceImage == null)
			{
				return;
			}

			float? scale = TryGetScale();

			if (scale != null)
			{
				float scaleVal = scale.Value;

				if (scaleVal <= 0.0f)
				{
					scaleVal = 1.0f;
				}

				// Output width
				if (reference != mWidthTextBox)
				{
					OutputWidth = SourceImage.Width * scaleVal;
				}

				// Output height
				if (reference != mHeightTextBox)
				{
					OutputHeight = SourceImage.Height * scaleVal;
				}

				// Update print sizes
				UpdatePrintSize(reference);
			}
		}

		/// <summary>
		/// Fills every list. HD Photo is offered only when .NET 3 is available, and XPS only on the
		/// export page. The preview-mode indices are recorded in the order the entries are added,
		/// and the initial selection is print preview on the print page and screen preview on the
		/// export page.
		/// </summary>
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			ClearList(sync_attribute_ExportFormat);
			AddDefaultList(sync_attribute_ExportFormat);
			AddList(sync_attribute_ExportFormat, "bmp", "BMP");
			AddList(sync_attribute_ExportFormat, "gif", "GIF");
			AddList(sync_attribute_ExportFormat, "jpg", "JPEG");
			AddList(sync_attribute_ExportFormat, "png", "PNG");
			AddList(sync_attribute_ExportFormat, "tif", "TIFF");

			if (GlobalVariables.IsDotNetThreeAvailable)
			{
				AddList(sync_attribute_ExportFormat, "hdp", "HD Photo");

				if (!mIsPrintFormatDialogPage)
				{
					AddList(sync_attribute_ExportFormat, "xps", "XPS Document");
				}
			}

			ClearList(sync_attribute_JPEGQuality);
			AddDefaultList(sync_attribute_JPEGQuality);
			AddList(sync_attribute_JPEGQuality, "100", "100");
			AddList(sync_attribute_JPEGQuality, "90", "90");
			AddList(sync_attribute_JPEGQuality, "80", "80");
			AddList(sync_attribute_JPEGQuality, "70", "70");
			AddList(sync_attribute_JPEGQuality, "60", "60");
			AddList(sync_attribute_JPEGQuality, "50", "50");
			AddList(sync_attribute_JPEGQuality, "40", "40");
			AddList(sync_attribute_JPEGQuality, "30", "30");
			AddList(sync_attribute_JPEGQuality, "20", "20");
			AddList(sync_attribute_JPEGQuality, "10", "10");

			ClearList(sync_attribute_ColorDepth);
			AddDefaultList(sync_attribute_ColorDepth);
			AddList(sync_attribute_ColorDepth, "16", "16");
			AddList(sync_attribute_ColorDepth, "24", "24");
			AddList(sync_attribute_ColorDepth, "32", "32");

			if (!mIsPrintFormatDialogPage)
			{
				ClearList(mMedium);
				AddList(mMedium, "screen", "Screen (96 DPI)");
				AddList(mMedium, "print", "Print");
				AddList(mMedium, "all", "Both");
				mMedium.SelectedIndex = 0;
			}

			ClearList(sync_attribute_OutputScaleFactor);
			AddDefaultList(sync_attribute_OutputScaleFactor);
			AddList(sync_attribute_OutputScaleFactor, "0.25", "0.25");
			AddList(sync_attribute_OutputScaleFactor, "0.5", "0.5");
			AddList(sync_attribute_OutputScaleFactor, "2", "2");
			AddList(sync_attribute_OutputScaleFactor, "4", "4");

			ClearList(sync_attribute_DPI);
			AddDefaultList(sync_attribute_DPI);
			AddList(sync_attribute_DPI, "72", "72");
			AddList(sync_attribute_DPI, "96", "96");
			AddList(sync_attribute_DPI, "300", "300");
			AddList(sync_attribute_DPI, "400", "400");

			ClearList(mPreviewMode);
			AddList(mPreviewMode, "disable", "Disable Preview");
			mDisablePreviewModeIndex = 0;

			if (mIsPrintFormatDialogPage)
			{
				mScreenPreviewModeIndex = -1;
				AddList(mPreviewMode, "print", "Print Preview");
				mPrintPreviewModeIndex = 1;
				mPreviewMode.SelectedIndex = mPrintPreviewModeIndex;
			}
			else
			{
				AddList(mPreviewMode, "screen", "Screen Preview");
				mScreenPreviewModeIndex = 1;
				AddList(mPreviewMode, "print", "Print Preview");
				mPrintPreviewModeIndex = 2;
				mPreviewMode.SelectedIndex = mScreenPreviewModeIndex;
			}

			// With no source image, the preview section is hidden rather than left empty.
			if (SourceImage == null)
			{
				mPreviewGroupBox.Hide();
			}

			UpdatePreview();
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);

			// Sizes are derived from the current scale each time the page becomes visible.
			UpdateSizes();
			Select();
		}

		protected override void OnSelectedIndexChanged(Control e)
		{
			// Combo selections go through the same value-changed path as typed edits.
			OnValueChanged(e);
		}

		protected override void OnUpdateUI(Control c)
		{
			// $HASSLE: When focus moves, only give a plain number in a print
			// field the unit of the other print field and do nothing else,
			// so the user can type any text while editing.
			if (CommandRouter.InChangedFocusUpdate)
			{
				float val;

				// For example, a width of "5" next to a height of "10 cm" becomes 5 in
				// centimeters, written back in Value's own text form.
				if (c != mPrintWidthTextBox && Single.TryParse(PrintWidthText, out val))
				{
					Value y = new Value(PrintHeightText);

					// The other field must hold a length to take its unit
					if (y.IsLength)
					{
						mLastPrintWidth = new Value(val, y.Unit).ToString();
						PrintWidthText = mLastPrintWidth;
					}
				}

				if (c != mPrintHeightTextBox && Single.TryParse(PrintHeightText, out val))
				{
					Value x = new Value(PrintWidthText);

					// The other field must hold a length to take its unit
					if (x.IsLength)
					{
						mLastPrintHeight = new Value(val, x.Unit).ToString();
						PrintHeightText = mLastPrintHeight;
					}
				}

				return;
			}

			base.OnUpdateUI(c);

			// The format comes from the control, then the new bag, then the current bag. If it is
			// still empty, it is taken from the extension of prop/name: "shot.png" gives "png",
			// while a name with no dot, or only a leading dot, gives nothing.
			string exportFormat = GetControlString(sync_attribute_ExportFormat) ?? RootDialog.NewPropertyBag.GetString(new PropertyPath("attribute", "ExportFormat")) ?? RootDialog.PropertyBag.GetString(new PropertyPath("attribute", "ExportFormat"));
			if (String.IsNullOrEmpty(exportFormat))
			{
				string prop = RootDialog.PropertyBag.GetString(new PropertyPath("prop", "name"));
				if (prop != null)
				{
					int i = prop.LastIndexOf('.');
					if (i > 0)
					{
						exportFormat = prop.Substring(i + 1);
					}
				}
			}

			if (mIsPrintFormatDialogPage)
			{
				// Every print-page control depends on the enable checkbox. JPEG quality applies
				// only to jpg, color depth not to gif or jpg, and DPI not to gif.
				bool p = sync_medium_print_EnableFormat.Checked;

				sync_attribute_JPEGQuality.Enabled = p && exportFormat == "jpg";
				sync_attribute_ColorDepth.Enabled = p && (exportFormat != "gif" && exportFormat != "jpg");
				sync_attribute_ExportFormat.Enabled = p;
				sync_attribute_EnableGrayScaleFormat.Enabled = p;
				sync_attribute_OutputScaleFactor.Enabled = p;
				mWidthTextBox.Enabled = p;
				mHeightTextBox.Enabled = p;
				sync_attribute_DPI.Enabled = p && exportFormat != "gif";
				mFixDpi.Enabled = p && exportFormat != "gif";
				mPrintWidthTextBox.Enabled = p;
				mPrintHeightTextBox.Enabled = p;
				mPreviewMode.Enabled = p;
				mSourcePreview.Enabled = p;
				mSourceSizeTextBox.Enabled = p;
				mOutputPreview.Enabled = p;
				mOutputSizeTextBox.Enabled = p;
			}
			else
			{
				// On the export page, XPS turns off all sizing controls and forces the preview
				// off.
				sync_attribute_JPEGQuality.Enabled = exportFormat == "jpg" || exportFormat == "hdp";
				sync_attribute_ColorDepth.Enabled = exportFormat != "gif" && exportFormat != "jpg" && exportFormat != "xps";
				sync_attribute_EnableGrayScaleFormat.Enabled = exportFormat != "xps";
				sync_attribute_OutputScaleFactor.Enabled = exportFormat != "xps";
				mWidthTextBox.Enabled = exportFormat != "xps";
				mHeightTextBox.Enabled = exportFormat != "xps";
				sync_attribute_DPI.Enabled = exportFormat != "xps" && exportFormat != "gif";
				mPrintWidthTextBox.Enabled = exportFormat != "xps";
				mPrintHeightTextBox.Enabled = exportFormat != "xps";

				if (exportFormat == "xps" && !PreviewDisabled)
				{
				    mPreviewMode.SelectedIndex = mDisablePreviewModeIndex;
				}

				// "all" (Both) and any other value map to null.
				string medium = GetControlString(mMedium);
				if (medium == "print")
				{
					IntendedForPrint = true;
				}
				else if (medium == "screen")
				{
					IntendedForPrint = false;
				}
				else
				{
					IntendedForPrint = null;
				}
			}

			if (SourceImage != null)
			{
				if (c == sync_attribute_OutputScaleFactor)
				{
					UpdateSizes();
				}
				else if (c == mWidthTextBox)
				{
					// The width is parsed as an integer, and the text last written is ignored. The
					// scale is width divided by source width, rounded to 3 places, and the height
					// follows. For example, a source of 800x600 with 1000 typed gives scale 1.25
					// and height 750.
					int height;
					if (Int32.TryParse(mWidthTextBox.Text, out height) && height != mLastWidth)
					{
						mLastWidth = height;
						double scale = Math.Round(height / (double)SourceImage.Width, 3);
						sync_attribute_OutputScaleFactor.Text = scale.ToString();
						OutputHeight = SourceImage.Height * scale;

						UpdatePrintSize();
					}
				}
				else if (c == mHeightTextBox)
				{
					int height;
					// Mirror of the width case, using the height.
					if (Int32.TryParse(mHeightTextBox.Text, out height) && height != mLastHeight)
					{
						mLastHeight = height;
						double scale = Math.Round(height / (double)SourceImage.Height, 3);
						sync_attribute_OutputScaleFactor.Text = scale.ToString();
						OutputWidth = SourceImage.Width * scale;

						UpdatePrintSize();
					}
				}
				else if (c == sync_attribute_DPI)
				{
					UpdatePrintSize();
				}
				else if (c == mPrintWidthTextBox)
				{
					// A plain number takes the height box's unit when that box holds a length, and
					// inches otherwise; text that is not a length is ignored. With DPI locked, the
					// scale follows: 4 in at 300 DPI on an 800 px source gives 1200 px, scale 1.5.
					// With DPI unlocked, pixels stay fixed and the DPI follows: 960 px at a source
					// resolution of 96 is 10 in, so typing 5 in gives 192 DPI, and 720 px of
					// height becomes 3.75 in.
					string txt = PrintWidthText;

					if (txt != mLastPrintWidth)
					{
						mLastPrintWidth = txt;

						float val;
						Value cur;

						if (Single.TryParse(txt, out val))
						{
							Value last = new Value(PrintHeightText);
							if (last.IsLength)
							{
								cur = new Value(val, last.Unit);
							}
							else
							{
								cur = new Value(val, Unit.Inches);
							}
						}
						else
						{
							cur = new Value(txt);
						}

						if (cur.IsLength)
						{
							if (DpiIsFixed)
							{
								// New scale
								float? dpi = TryGetDpi();
								if (dpi != null)
								{
									double outPx = cur.ToUnit(Unit.Inches).NumberValue * dpi.Value;
									double scale = Math.Round(outPx / SourceImage.Width, 3);
									sync_attribute_OutputScaleFactor.Text = scale.ToString();

									// Passing the print width box keeps the typed text while the
									// pixels and print height are recomputed.
									UpdateSizes(mPrintWidthTextBox);
								}
							}
							else
							{
								// New DPI
								float lastDpi = SourceImage.HorizontalResolution;
								Value inInch = new Value(OutputWidth / lastDpi, Unit.Inches);
								if (inInch.Unit != cur.Unit)
								{
									inInch = inInch.ToUnit(cur.Unit);
								}

								float newDpi = lastDpi * inInch.NumberValue / cur.NumberValue;

								Value yVal = new Value(Math.Round(OutputHeight / newDpi, 2), cur.Unit);

								sync_attribute_DPI.Text = Math.Round(newDpi).ToString();
								PrintHeightText = yVal.ToString();
							}
						}
					}
				}
				else if (c == mPrintHeightTextBox)
				{
					// Mirror of the print width case, using the vertical resolution and the width
					// box's unit.
					string txt = PrintHeightText;

					if (txt != mLastPrintHeight)
					{
						mLastPrintHeight = txt;

						float val;
						Value cur;

						if (Single.TryParse(txt, out val))
						{
							Value last = new Value(PrintWidthText);
							if (last.IsLength)
							{
								cur = new Value(val, last.Unit);
							}
							else
							{
								cur = new Value(val, Unit.Inches);
							}
						}
						else
						{
							cur = new Value(txt);
						}

						if (cur.IsLength)
						{
							if (DpiIsFixed)
							{
								// New scale
								float? dpi = TryGetDpi();
								if (dpi != null)
								{
									double outPx = cur.ToUnit(Unit.Inches).NumberValue * dpi.Value;
									double scale = Math.Round(outPx / SourceImage.Height, 3);
									sync_attribute_OutputScaleFactor.Text = scale.ToString();

									UpdateSizes(mPrintHeightTextBox);
								}
							}
							else
							{
								// New DPI
								float lastDpi = SourceImage.VerticalResolution;
								Value inInch = new Value(OutputHeight / lastDpi, Unit.Inches);
								if (inInch.Unit != cur.Unit)
								{
									inInch = inInch.ToUnit(cur.Unit);
								}

								float newDpi = lastDpi * inInch.NumberValue / cur.NumberValue;

								Value xVal = new Value(Math.Round(OutputWidth / newDpi, 2), cur.Unit);

								sync_attribute_DPI.Text = Math.Round(newDpi).ToString();
								PrintWidthText = xVal.ToString();
							}
						}
					}
				}
			}

			// Runs after every update that is not a focus change, so the preview reflects the
			// values just synced.
			UpdatePreview();
		}

		/// <summary>
		/// DPI and scale are read with defaults of 72 and 1, and both must be above zero. On an
		/// error, closing is cancelled and focus moves to the offending control; when both are
		/// wrong, focus goes to the scale control.
		/// </summary>
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			// $HASSLE: Validate DPI and Scale because controls that ate invalid char
			// events have bypassed this and must be validated before close.
			string txt = GetControl(sync_attribute_DPI) as string;
			float dpi = Value.GetFloatValue(txt, 72f);
			txt = GetControl(sync_attribute_OutputScaleFactor) as string;
			float scale = Value.GetFloatValue(txt, 1f);
			bool isDpi = false;
			string error = null;

			// DPI and scale need to be over zero.
			if (dpi <= 0f && scale <= 0f)
			{
				error = "Scale and DPI must be positive";
			}
			else if (dpi <= 0f)
			{
				error = "DPI must be a positive value";
				isDpi = true;
			}
			else if (scale <= 0f)
			{
				error = "Scale must be a positive value";
			}

			if (error != null)
			{
				UA.Format(error);
				UA.ReportException();

				e.Cancel = true;

				if (isDpi)
				{
					sync_attribute_DPI.Select();
				}
				else
				{
					sync_attribute_OutputScaleFactor.Select();
				}
			}
			else
			{
				base.OnValidateInput(e);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The source image is disposed only when this page owns it; otherwise the caller keeps
			// it.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (OwnsSourceImage && SourceImage != null)
				{
					SourceImage.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageFormatDialogPage));
			this.sync_attribute_ExportFormat = new System.Windows.Forms.ComboBox();
			this.mExportFormatLabel = new System.Windows.Forms.Label();
			this.mJpegQualityLabel = new System.Windows.Forms.Label();
			this.sync_attribute_JPEGQuality = new System.Windows.Forms.ComboBox();
			this.mColorDepthLabel = new System.Windows.Forms.Label();
			this.sync_attribute_ColorDepth = new System.Windows.Forms.ComboBox();
			this.mDpiLabel = new System.Windows.Forms.Label();
			this.sync_attribute_DPI = new System.Windows.Forms.ComboBox();
			this.mSourcePreviewLabel = new System.Windows.Forms.Label();
			this.mOutputPreviewLabel = new System.Windows.Forms.Label();
			this.mSourceSizeLabel = new System.Windows.Forms.Label();
			this.mOutputSizeLabel = new System.Windows.Forms.Label();
			this.mSourceSizeTextBox = new System.Windows.Forms.TextBox();
			this.mOutputSizeTextBox = new System.Windows.Forms.TextBox();
			this.mPreviewGroupBox = new System.Windows.Forms.GroupBox();
			this.mPreviewMode = new System.Windows.Forms.ComboBox();
			this.mSourcePreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.mOutputPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.mPrintFormatExplanation = new System.Windows.Forms.Label();
			this.sync_medium_print_EnableFormat = new System.Windows.Forms.CheckBox();
			this.sync_attribute_EnableGrayScaleFormat = new System.Windows.Forms.CheckBox();
			this.mPrintWidthTextBox = new System.Windows.Forms.TextBox();
			this.mPrintSizeLabel = new System.Windows.Forms.Label();
			this.mPrintSizeMultiplicationLabel = new System.Windows.Forms.Label();
			this.mPrintHeightTextBox = new System.Windows.Forms.TextBox();
			this.sync_attribute_OutputScaleFactor = new System.Windows.Forms.ComboBox();
			this.mOutputScaleFactorLabel = new System.Windows.Forms.Label();
			this.mHeightPxLabel = new System.Windows.Forms.Label();
			this.mWidthPxLabel = new System.Windows.Forms.Label();
			this.mSizeMultiplicationLabel = new System.Windows.Forms.Label();
			this.mHeightTextBox = new System.Windows.Forms.TextBox();
			this.mSizeLabel = new System.Windows.Forms.Label();
			this.mWidthTextBox = new System.Windows.Forms.TextBox();
			this.mFixDpi = new System.Windows.Forms.CheckBox();
			this.mMediumLabel = new System.Windows.Forms.Label();
			this.mMedium = new System.Windows.Forms.ComboBox();
			this.mPreviewGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// sync_attribute_ExportFormat
			// 
			this.sync_attribute_ExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sync_attribute_ExportFormat.FormattingEnabled = true;
			this.sync_attribute_ExportFormat.Location = new System.Drawing.Point(101, 58);
			this.sync_attribute_ExportFormat.Name = "sync_attribute_ExportFormat";
			this.sync_attribute_ExportFormat.Size = new System.Drawing.Size(168, 21);
			this.sync_attribute_ExportFormat.TabIndex = 2;
			// 
			// mExportFormatLabel
			// 
			this.mExportFormatLabel.Location = new System.Drawing.Point(12, 61);
			this.mExportFormatLabel.Name = "mExportFormatLabel";
			this.mExportFormatLabel.Size = new System.Drawing.Size(83, 13);
			this.mExportFormatLabel.TabIndex = 1;
			this.mExportFormatLabel.Text = "Format:";
			this.mExportFormatLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mJpegQualityLabel
			// 
			this.mJpegQualityLabel.Location = new System.Drawing.Point(12, 88);
			this.mJpegQualityLabel.Name = "mJpegQualityLabel";
			this.mJpegQualityLabel.Size = new System.Drawing.Size(83, 13);
			this.mJpegQualityLabel.TabIndex = 4;
			this.mJpegQualityLabel.Text = "JPEG Quality:";
			this.mJpegQualityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_JPEGQuality
			// 
			this.sync_attribute_JPEGQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sync_attribute_JPEGQuality.FormattingEnabled = true;
			this.sync_attribute_JPEGQuality.Location = new System.Drawing.Point(101, 85);
			this.sync_attribute_JPEGQuality.Name = "sync_attribute_JPEGQuality";
			this.sync_attribute_JPEGQuality.Size = new System.Drawing.Size(168, 21);
			this.sync_attribute_JPEGQuality.TabIndex = 5;
			// 
			// mColorDepthLabel
			// 
			this.mColorDepthLabel.Location = new System.Drawing.Point(12, 115);
			this.mColorDepthLabel.Name = "mColorDepthLabel";
			this.mColorDepthLabel.Size = new System.Drawing.Size(83, 13);
			this.mColorDepthLabel.TabIndex = 6;
			this.mColorDepthLabel.Text = "Color Depth:";
			this.mColorDepthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_ColorDepth
			// 
			this.sync_attribute_ColorDepth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sync_attribute_ColorDepth.FormattingEnabled = true;
			this.sync_attribute_ColorDepth.Location = new System.Drawing.Point(101, 112);
			this.sync_attribute_ColorDepth.Name = "sync_attribute_ColorDepth";
			this.sync_attribute_ColorDepth.Size = new System.Drawing.Size(168, 21);
			this.sync_attribute_ColorDepth.TabIndex = 7;
			// 
			// mDpiLabel
			// 
			this.mDpiLabel.Location = new System.Drawing.Point(12, 222);
			this.mDpiLabel.Name = "mDpiLabel";
			this.mDpiLabel.Size = new System.Drawing.Size(83, 13);
			this.mDpiLabel.TabIndex = 19;
			this.mDpiLabel.Text = "Print DPI:";
			this.mDpiLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// sync_attribute_DPI
			// 
			this.sync_attribute_DPI.FormattingEnabled = true;
			this.sync_attribute_DPI.Location = new System.Drawing.Point(101, 219);
			this.sync_attribute_DPI.Name = "sync_attribute_DPI";
			this.sync_attribute_DPI.Size = new System.Drawing.Size(168, 21);
			this.sync_attribute_DPI.TabIndex = 20;
			// 
			// mSourcePreviewLabel
			// 
			this.mSourcePreviewLabel.AutoSize = true;
			this.mSourcePreviewLabel.Location = new System.Drawing.Point(16, 20);
			this.mSourcePreviewLabel.Name = "mSourcePreviewLabel";
			this.mSourcePreviewLabel.Size = new System.Drawing.Size(44, 13);
			this.mSourcePreviewLabel.TabIndex = 0;
			this.mSourcePreviewLabel.Text = "Source:";
			// 
			// mOutputPreviewLabel
			// 
			this.mOutputPreviewLabel.AutoSize = true;
			this.mOutputPreviewLabel.Location = new System.Drawing.Point(206, 20);
			this.mOutputPreviewLabel.Name = "mOutputPreviewLabel";
			this.mOutputPreviewLabel.Size = new System.Drawing.Size(40, 13);
			this.mOutputPreviewLabel.TabIndex = 1;
			this.mOutputPreviewLabel.Text = "Result:";
			// 
			// mSourceSizeLabel
			// 
			this.mSourceSizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mSourceSizeLabel.AutoSize = true;
			this.mSourceSizeLabel.Location = new System.Drawing.Point(16, 147);
			this.mSourceSizeLabel.Name = "mSourceSizeLabel";
			this.mSourceSizeLabel.Size = new System.Drawing.Size(30, 13);
			this.mSourceSizeLabel.TabIndex = 5;
			this.mSourceSizeLabel.Text = "Size:";
			// 
			// mOutputSizeLabel
			// 
			this.mOutputSizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mOutputSizeLabel.AutoSize = true;
			this.mOutputSizeLabel.Location = new System.Drawing.Point(206, 147);
			this.mOutputSizeLabel.Name = "mOutputSizeLabel";
			this.mOutputSizeLabel.Size = new System.Drawing.Size(30, 13);
			this.mOutputSizeLabel.TabIndex = 7;
			this.mOutputSizeLabel.Text = "Size:";
			// 
			// mSourceSizeTextBox
			// 
			this.mSourceSizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mSourceSizeTextBox.Location = new System.Drawing.Point(52, 144);
			this.mSourceSizeTextBox.Name = "mSourceSizeTextBox";
			this.mSourceSizeTextBox.ReadOnly = true;
			this.mSourceSizeTextBox.Size = new System.Drawing.Size(84, 20);
			this.mSourceSizeTextBox.TabIndex = 6;
			// 
			// mOutputSizeTextBox
			// 
			this.mOutputSizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mOutputSizeTextBox.Location = new System.Drawing.Point(242, 144);
			this.mOutputSizeTextBox.Name = "mOutputSizeTextBox";
			this.mOutputSizeTextBox.ReadOnly = true;
			this.mOutputSizeTextBox.Size = new System.Drawing.Size(84, 20);
			this.mOutputSizeTextBox.TabIndex = 8;
			// 
			// mPreviewGroupBox
			// 
			this.mPreviewGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreviewGroupBox.Controls.Add(this.mPreviewMode);
			this.mPreviewGroupBox.Controls.Add(this.mSourcePreview);
			this.mPreviewGroupBox.Controls.Add(this.mOutputSizeTextBox);
			this.mPreviewGroupBox.Controls.Add(this.mSourceSizeLabel);
			this.mPreviewGroupBox.Controls.Add(this.mSourceSizeTextBox);
			this.mPreviewGroupBox.Controls.Add(this.mOutputSizeLabel);
			this.mPreviewGroupBox.Controls.Add(this.mOutputPreview);
			this.mPreviewGroupBox.Controls.Add(this.mSourcePreviewLabel);
			this.mPreviewGroupBox.Controls.Add(this.mOutputPreviewLabel);
			this.mPreviewGroupBox.Location = new System.Drawing.Point(12, 272);
			this.mPreviewGroupBox.Name = "mPreviewGroupBox";
			this.mPreviewGroupBox.Size = new System.Drawing.Size(400, 172);
			this.mPreviewGroupBox.TabIndex = 26;
			this.mPreviewGroupBox.TabStop = false;
			this.mPreviewGroupBox.Text = "Preview";
			// 
			// mPreviewMode
			// 
			this.mPreviewMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mPreviewMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mPreviewMode.FormattingEnabled = true;
			this.mPreviewMode.Location = new System.Drawing.Point(294, 15);
			this.mPreviewMode.Name = "mPreviewMode";
			this.mPreviewMode.Size = new System.Drawing.Size(100, 21);
			this.mPreviewMode.TabIndex = 2;
			// 
			// mSourcePreview
			// 
			this.mSourcePreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.mSourcePreview.AutoScroll = true;
			this.mSourcePreview.AutoScrollMinSize = new System.Drawing.Size(2, 10);
			this.mSourcePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mSourcePreview.Location = new System.Drawing.Point(18, 42);
			this.mSourcePreview.Name = "mSourcePreview";
			this.mSourcePreview.SimulatePrint = false;
			this.mSourcePreview.Size = new System.Drawing.Size(183, 99);
			this.mSourcePreview.TabIndex = 3;
			this.mSourcePreview.Text = "shapePreviewControl1";
			// 
			// mOutputPreview
			// 
			this.mOutputPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mOutputPreview.AutoScroll = true;
			this.mOutputPreview.AutoScrollMinSize = new System.Drawing.Size(2, 10);
			this.mOutputPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mOutputPreview.Location = new System.Drawing.Point(207, 42);
			this.mOutputPreview.Name = "mOutputPreview";
			this.mOutputPreview.SimulatePrint = false;
			this.mOutputPreview.Size = new System.Drawing.Size(183, 99);
			this.mOutputPreview.TabIndex = 4;
			this.mOutputPreview.Text = "shapePreviewControl2";
			// 
			// mPrintFormatExplanation
			// 
			this.mPrintFormatExplanation.Location = new System.Drawing.Point(9, 9);
			this.mPrintFormatExplanation.Name = "mPrintFormatExplanation";
			this.mPrintFormatExplanation.Size = new System.Drawing.Size(393, 40);
			this.mPrintFormatExplanation.TabIndex = 0;
			this.mPrintFormatExplanation.Text = resources.GetString("mPrintFormatExplanation.Text");
			// 
			// sync_medium_print_EnableFormat
			// 
			this.sync_medium_print_EnableFormat.AutoSize = true;
			this.sync_medium_print_EnableFormat.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.sync_medium_print_EnableFormat.Location = new System.Drawing.Point(275, 60);
			this.sync_medium_print_EnableFormat.Name = "sync_medium_print_EnableFormat";
			this.sync_medium_print_EnableFormat.Size = new System.Drawing.Size(118, 17);
			this.sync_medium_print_EnableFormat.TabIndex = 3;
			this.sync_medium_print_EnableFormat.Text = "Enable Print Format";
			this.sync_medium_print_EnableFormat.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_EnableGrayScaleFormat
			// 
			this.sync_attribute_EnableGrayScaleFormat.AutoSize = true;
			this.sync_attribute_EnableGrayScaleFormat.Location = new System.Drawing.Point(275, 114);
			this.sync_attribute_EnableGrayScaleFormat.Name = "sync_attribute_EnableGrayScaleFormat";
			this.sync_attribute_EnableGrayScaleFormat.Size = new System.Drawing.Size(78, 17);
			this.sync_attribute_EnableGrayScaleFormat.TabIndex = 8;
			this.sync_attribute_EnableGrayScaleFormat.Text = "Gray Scale";
			this.sync_attribute_EnableGrayScaleFormat.UseVisualStyleBackColor = true;
			// 
			// mPrintWidthTextBox
			// 
			this.mPrintWidthTextBox.Location = new System.Drawing.Point(101, 246);
			this.mPrintWidthTextBox.Name = "mPrintWidthTextBox";
			this.mPrintWidthTextBox.Size = new System.Drawing.Size(71, 20);
			this.mPrintWidthTextBox.TabIndex = 23;
			// 
			// mPrintSizeLabel
			// 
			this.mPrintSizeLabel.Location = new System.Drawing.Point(12, 249);
			this.mPrintSizeLabel.Name = "mPrintSizeLabel";
			this.mPrintSizeLabel.Size = new System.Drawing.Size(83, 13);
			this.mPrintSizeLabel.TabIndex = 22;
			this.mPrintSizeLabel.Text = "Print Size:";
			this.mPrintSizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mPrintSizeMultiplicationLabel
			// 
			this.mPrintSizeMultiplicationLabel.AutoSize = true;
			this.mPrintSizeMultiplicationLabel.Location = new System.Drawing.Point(178, 249);
			this.mPrintSizeMultiplicationLabel.Name = "mPrintSizeMultiplicationLabel";
			this.mPrintSizeMultiplicationLabel.Size = new System.Drawing.Size(13, 13);
			this.mPrintSizeMultiplicationLabel.TabIndex = 24;
			this.mPrintSizeMultiplicationLabel.Text = "×";
			// 
			// mPrintHeightTextBox
			// 
			this.mPrintHeightTextBox.Location = new System.Drawing.Point(197, 246);
			this.mPrintHeightTextBox.Name = "mPrintHeightTextBox";
			this.mPrintHeightTextBox.Size = new System.Drawing.Size(72, 20);
			this.mPrintHeightTextBox.TabIndex = 25;
			// 
			// sync_attribute_OutputScaleFactor
			// 
			this.sync_attribute_OutputScaleFactor.FormatString = "F3";
			this.sync_attribute_OutputScaleFactor.FormattingEnabled = true;
			this.sync_attribute_OutputScaleFactor.Location = new System.Drawing.Point(101, 166);
			this.sync_attribute_OutputScaleFactor.Name = "sync_attribute_OutputScaleFactor";
			this.sync_attribute_OutputScaleFactor.Size = new System.Drawing.Size(168, 21);
			this.sync_attribute_OutputScaleFactor.TabIndex = 12;
			// 
			// mOutputScaleFactorLabel
			// 
			this.mOutputScaleFactorLabel.Location = new System.Drawing.Point(12, 169);
			this.mOutputScaleFactorLabel.Name = "mOutputScaleFactorLabel";
			this.mOutputScaleFactorLabel.Size = new System.Drawing.Size(83, 13);
			this.mOutputScaleFactorLabel.TabIndex = 11;
			this.mOutputScaleFactorLabel.Text = "Scale:";
			this.mOutputScaleFactorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mHeightPxLabel
			// 
			this.mHeightPxLabel.AutoSize = true;
			this.mHeightPxLabel.Location = new System.Drawing.Point(251, 196);
			this.mHeightPxLabel.Name = "mHeightPxLabel";
			this.mHeightPxLabel.Size = new System.Drawing.Size(18, 13);
			this.mHeightPxLabel.TabIndex = 18;
			this.mHeightPxLabel.Text = "px";
			// 
			// mWidthPxLabel
			// 
			this.mWidthPxLabel.AutoSize = true;
			this.mWidthPxLabel.Location = new System.Drawing.Point(154, 196);
			this.mWidthPxLabel.Name = "mWidthPxLabel";
			this.mWidthPxLabel.Size = new System.Drawing.Size(18, 13);
			this.mWidthPxLabel.TabIndex = 15;
			this.mWidthPxLabel.Text = "px";
			// 
			// mSizeMultiplicationLabel
			// 
			this.mSizeMultiplicationLabel.AutoSize = true;
			this.mSizeMultiplicationLabel.Location = new System.Drawing.Point(178, 196);
			this.mSizeMultiplicationLabel.Name = "mSizeMultiplicationLabel";
			this.mSizeMultiplicationLabel.Size = new System.Drawing.Size(13, 13);
			this.mSizeMultiplicationLabel.TabIndex = 16;
			this.mSizeMultiplicationLabel.Text = "×";
			// 
			// mHeightTextBox
			// 
			this.mHeightTextBox.Location = new System.Drawing.Point(197, 193);
			this.mHeightTextBox.Name = "mHeightTextBox";
			this.mHeightTextBox.Size = new System.Drawing.Size(48, 20);
			this.mHeightTextBox.TabIndex = 17;
			// 
			// mSizeLabel
			// 
			this.mSizeLabel.Location = new System.Drawing.Point(12, 196);
			this.mSizeLabel.Name = "mSizeLabel";
			this.mSizeLabel.Size = new System.Drawing.Size(83, 13);
			this.mSizeLabel.TabIndex = 13;
			this.mSizeLabel.Text = "Screen Size:";
			this.mSizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mWidthTextBox
			// 
			this.mWidthTextBox.Location = new System.Drawing.Point(101, 193);
			this.mWidthTextBox.Name = "mWidthTextBox";
			this.mWidthTextBox.Size = new System.Drawing.Size(47, 20);
			this.mWidthTextBox.TabIndex = 14;
			// 
			// mFixDpi
			// 
			this.mFixDpi.AutoSize = true;
			this.mFixDpi.Checked = true;
			this.mFixDpi.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mFixDpi.Location = new System.Drawing.Point(275, 221);
			this.mFixDpi.Name = "mFixDpi";
			this.mFixDpi.Size = new System.Drawing.Size(71, 17);
			this.mFixDpi.TabIndex = 21;
			this.mFixDpi.Text = "Lock DPI";
			this.mFixDpi.UseVisualStyleBackColor = true;
			// 
			// mMediumLabel
			// 
			this.mMediumLabel.Location = new System.Drawing.Point(12, 142);
			this.mMediumLabel.Name = "mMediumLabel";
			this.mMediumLabel.Size = new System.Drawing.Size(83, 13);
			this.mMediumLabel.TabIndex = 9;
			this.mMediumLabel.Text = "Set Size For:";
			this.mMediumLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mMediumLabel.Visible = false;
			// 
			// mMedium
			// 
			this.mMedium.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mMedium.FormattingEnabled = true;
			this.mMedium.Location = new System.Drawing.Point(101, 139);
			this.mMedium.Name = "mMedium";
			this.mMedium.Size = new System.Drawing.Size(168, 21);
			this.mMedium.TabIndex = 10;
			this.mMedium.Visible = false;
			// 
			// ImageFormatDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(425, 477);
			this.Controls.Add(this.mMediumLabel);
			this.Controls.Add(this.mMedium);
			this.Controls.Add(this.mFixDpi);
			this.Controls.Add(this.sync_attribute_OutputScaleFactor);
			this.Controls.Add(this.mOutputScaleFactorLabel);
			this.Controls.Add(this.mHeightPxLabel);
			this.Controls.Add(this.mWidthPxLabel);
			this.Controls.Add(this.mSizeMultiplicationLabel);
			this.Controls.Add(this.mHeightTextBox);
			this.Controls.Add(this.mSizeLabel);
			this.Controls.Add(this.mWidthTextBox);
			this.Controls.Add(this.mPrintSizeMultiplicationLabel);
			this.Controls.Add(this.mPrintHeightTextBox);
			this.Controls.Add(this.mPrintSizeLabel);
			this.Controls.Add(this.mPrintWidthTextBox);
			this.Controls.Add(this.sync_attribute_EnableGrayScaleFormat);
			this.Controls.Add(this.sync_medium_print_EnableFormat);
			this.Controls.Add(this.mPrintFormatExplanation);
			this.Controls.Add(this.mPreviewGroupBox);
			this.Controls.Add(this.sync_attribute_DPI);
			this.Controls.Add(this.mDpiLabel);
			this.Controls.Add(this.sync_attribute_ColorDepth);
			this.Controls.Add(this.mColorDepthLabel);
			this.Controls.Add(this.sync_attribute_JPEGQuality);
			this.Controls.Add(this.mJpegQualityLabel);
			this.Controls.Add(this.mExportFormatLabel);
			this.Controls.Add(this.sync_attribute_ExportFormat);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(433, 513);
			this.Name = "ImageFormatDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Format";
			this.mPreviewGroupBox.ResumeLayout(false);
			this.mPreviewGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox sync_attribute_ExportFormat;
		private System.Windows.Forms.Label mExportFormatLabel;
		private System.Windows.Forms.Label mJpegQualityLabel;
		private System.Windows.Forms.ComboBox sync_attribute_JPEGQuality;
		private System.Windows.Forms.Label mColorDepthLabel;
		private System.Windows.Forms.ComboBox sync_attribute_ColorDepth;
		private System.Windows.Forms.Label mDpiLabel;
		private System.Windows.Forms.ComboBox sync_attribute_DPI;
		private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mSourcePreview;
		private System.Windows.Forms.Label mSourcePreviewLabel;
		private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mOutputPreview;
		private System.Windows.Forms.Label mOutputPreviewLabel;
		private System.Windows.Forms.Label mSourceSizeLabel;
		private System.Windows.Forms.Label mOutputSizeLabel;
		private System.Windows.Forms.TextBox mSourceSizeTextBox;
		private System.Windows.Forms.TextBox mOutputSizeTextBox;
		private System.Windows.Forms.GroupBox mPreviewGroupBox;
		private System.Windows.Forms.Label mPrintFormatExplanation;
		private System.Windows.Forms.CheckBox sync_medium_print_EnableFormat;
		private System.Windows.Forms.CheckBox sync_attribute_EnableGrayScaleFormat;
		/// <summary>
		/// The print size boxes hold a number with optional unit text, which Value parses. The
		/// pixel size boxes next to them hold plain integers.
		/// </summary>
		private System.Windows.Forms.TextBox mPrintWidthTextBox;
		private System.Windows.Forms.Label mPrintSizeLabel;
		private System.Windows.Forms.Label mPrintSizeMultiplicationLabel;
		private System.Windows.Forms.TextBox mPrintHeightTextBox;
		private System.Windows.Forms.ComboBox sync_attribute_OutputScaleFactor;
		private System.Windows.Forms.Label mOutputScaleFactorLabel;
		private System.Windows.Forms.Label mHeightPxLabel;
		private System.Windows.Forms.Label mWidthPxLabel;
		private System.Windows.Forms.Label mSizeMultiplicationLabel;
		private System.Windows.Forms.TextBox mHeightTextBox;
		private System.Windows.Forms.Label mSizeLabel;
		private System.Windows.Forms.TextBox mWidthTextBox;
		private System.Windows.Forms.ComboBox mPreviewMode;
		private System.Windows.Forms.CheckBox mFixDpi;
		private System.Windows.Forms.Label mMediumLabel;
		private System.Windows.Forms.ComboBox mMedium;
	}
}
