/*
 * Dialog page that sets, replaces or removes the background image of the current movie frame. The
 * image can come from a picked file or from a captured screen region. Both paths end the same way:
 * SetImage loads the preview from the absolute URL, the read-only text box receives the stored
 * path, and RunOperation applies that field. OnUpdateUI disables the three buttons while the
 * use-previous-image box is set, and capture also needs the movie's base URL because captures are
 * written as files under it. The page owns the preview image and disposes it whenever it is
 * replaced and on disposal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicRecorderKit;
using System.IO;
using TELTATRO.CaptureEditorKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// An UI to change the background image of a movie.
	/// </summary>
	public class FrameBackgroundDialogPage : Dialog
	{
		private IContainer components = null;
		private Button mPick;
		/// <summary>
		/// Three-state box; its Checked property is true for both the checked and the indeterminate
		/// state.
		/// </summary>
		private CheckBox sync_attribute_UsePreviousBitmap;
		private TextBox sync_attribute_Bitmap;
		private Label label1;
		private Button mReset;
		private PictureBox mPreview;
		private Button mCapture;

		/// <summary>
		/// initiates the UI.
		/// </summary>
		public FrameBackgroundDialogPage() {
			InitializeComponent();
		}

		/// <summary>
		/// Besides the designer container, the image created by Image.FromFile in SetImage is
		/// released here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing){
				if (disposing && (components != null)) {
					components.Dispose();
				}

				if (mPreview.Image != null){
					mPreview.Image.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit (e);

			// Set before the preview-mode return so it applies in both modes.
			SetControlProperty(sync_attribute_Bitmap, "emptyStringIsNull", true);
			if (PreviewMode) return;

			// Outside preview mode the caller must be a MimicMovieEditorPaneView, or this cast
			// throws.
			MimicMovieEditorPaneView view = (MimicMovieEditorPaneView)RootDialog.Caller;
			mPick.Enabled = view.Movie.BaseUrl != null;
			mCapture.Enabled = view.Movie.BaseUrl != null;

			if (view.Movie.CurrentFrameElement.BitmapUrl != null) {
				SetImage(view.Movie.CurrentFrameElement.BitmapUrl);
			}
		}

		protected override void OnDialogVisible (System.EventArgs e) {
			base.OnDialogVisible (e);

		}

		protected override void OnAcceptInput (System.EventArgs e) {
			base.OnAcceptInput (e);

		}

		protected override void OnValidateInput (System.ComponentModel.CancelEventArgs e) {
			base.OnValidateInput (e);

		}

		protected override void OnUpdateUI (Control c) {
			base.OnUpdateUI (c);

			bool use = sync_attribute_UsePreviousBitmap.Checked;
			// Preview mode has no caller movie to check, so a base URL is assumed there.
			bool hasBase = PreviewMode || ((MimicMovieEditorPaneView)RootDialog.Caller).Movie.BaseUrl != null;
			mPick.Enabled = !use;
			mCapture.Enabled = !use && hasBase;
			mReset.Enabled = !use;
		}

		#region Events

		/// <summary>
		/// Returns true for the three buttons handled here and passes any other control to the base
		/// class.
		/// </summary>
		protected override bool OnControlClicked(System.Windows.Forms.Control c) {
			if (c == mReset) {
				// Removing clears the preview and writes null into the field, then applies it like
				// the pick and capture paths.
				SetImage(null);
				SetControl(sync_attribute_Bitmap, null);
				RunOperation(sync_attribute_Bitmap);
				return true;
			}
			else if (c == mCapture) {
				CaptureBitmap();
				return true;
			}
			else if (c == mPick) {
				PickImage();
				return true;
			}

			return base.OnControlClicked (c);
		}

		/// <summary>
		/// The capture is saved under the base URL, so the stored value is relative to it, while
		/// the preview loads the absolute URL.
		/// </summary>
		protected void CaptureBitmap() {
			MimicMovieEditorPaneView view = (MimicMovieEditorPaneView)RootDialog.Caller;
			IUrl url = RunCaptureBitmapUI();
			if (url == null) return;

			IUrl relativeUrl = url;
			relativeUrl = url.ToRelative(view.Movie.BaseUrl);
			

			SetImage(url);
			SetControl(sync_attribute_Bitmap, relativeUrl.ToString());
			RunOperation(sync_attribute_Bitmap);
		}

		/// <summary>
		/// Hides the whole dialog so it does not cover the region being picked; the finally block
		/// shows it again on every exit, including cancel and exceptions. Returns null when the
		/// region pick is cancelled.
		/// </summary>
		protected IUrl RunCaptureBitmapUI() {
			MimicMovieEditorPaneView view = (MimicMovieEditorPaneView)RootDialog.Caller;
			try {
				RootDialog.Visible = false;

				Rectangle r = Rectangle.Empty;
				using (ScreenRegionForm form = RecorderController.CreateScreenRegionForm(false)) {
					if (form.Pick(view.Movie.InnerRectangle) == false) return null;
					r = form.Rectangle;
				}

				using (Bitmap bitmap = CaptureController.CaptureScreenRectangle(r)) {
					// Post-increment makes the first candidate Capture1.png; with Capture1.png and
					// Capture2.png present, the loop stops on Capture3.png.
					int num = 1;
					string name = "Capture";
					IUrl url = new Url(view.Movie.BaseUrl, name + (num++) + ".png");
					while (url.DoesFileExist()) {
						url = new Url(view.Movie.BaseUrl, name + (num++) + ".png");
					}
					bitmap.Save(url.ToFileSystemPath());
					return url;
				}
			}
			finally {
				RootDialog.Visible = true;
			}
		}

		/// <summary>
		/// With a source URL, a file outside the base folder is first copied into it so it can be
		/// stored as a relative path; without one, the absolute URL is stored.
		/// </summary>
		protected void PickImage() {
			MimicMovieEditorPaneView view = (MimicMovieEditorPaneView)RootDialog.Caller;
			IUrl url = RunPickImageDialog();
			if (url == null) return; // no selection
			
			if (view.Movie.SourceUrl != null && view.Movie.
				BaseUrl.IsPrefixOf(url) == false) {
				// The first candidate keeps the original name; numbering starts only on a clash.
				IUrl dst = new Url(view.Movie.BaseUrl, url.Name);

				int num = 1;
				while (dst.DoesFileExist()) {
					// A number goes before the extension, for example "a.png" then "a1.png".
					dst = new Url(view.Movie.BaseUrl, url.GetFileName() + (num++), url.Extension);
				}
				bool result = UA.TryCopyFile(url, dst);
				// A false result returns with the preview and field unchanged.
				if (result == false) return; // Copy was canceld
				url = dst;
			}

			IUrl relativeUrl = url;
			if (view.Movie.SourceUrl != null)
				relativeUrl = url.ToRelative(view.Movie.BaseUrl);


			SetImage(url);
			SetControl(sync_attribute_Bitmap, relativeUrl.ToString());
			RunOperation(sync_attribute_Bitmap);
		}

		/// <summary>
		/// Returns the chosen file, or null unless the dialog ended with OK.
		/// </summary>
		protected IUrl RunPickImageDialog() {
			string exts = MimicSupportedFileExtensions.FrameBackgroundImage;
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.CheckFileExists = true;
				dialog.RestoreDirectory = true;
				dialog.Filter = "";
				dialog.Filter += String.Format("Image Files ({0})|{0}", Url.ExtensionListToPatternList(exts));

				// The named dialog state is restored before showing and stored after, whatever the
				// result.
				RestoreNamedFileDialog(dialog, "PickFrameBitmap");
				DialogResult result = dialog.ShowDialog();
				StoreNamedFileDialog(dialog, "PickFrameBitmap");

				if (result != DialogResult.OK) return null;
				Url url = new Url(dialog.FileName);

				return url;
			}
		}
		#endregion

		/// <summary>
		/// A null URL or a missing file clears the preview instead of failing. The old image is
		/// disposed before the new one is assigned; Image.FromFile keeps its file open until the
		/// image is disposed.
		/// </summary>
		protected void SetImage(IUrl url) {
			Image image = null;
			if (url != null && url.DoesFileExist()) {
				image = Image.FromFile(url.ToFileSystemPath());
			}
			if (mPreview.Image != null) {
				mPreview.Image.Dispose();
			}		
			mPreview.Image = image;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.mPick = new System.Windows.Forms.Button();
			this.sync_attribute_UsePreviousBitmap = new System.Windows.Forms.CheckBox();
			this.sync_attribute_Bitmap = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mReset = new System.Windows.Forms.Button();
			this.mPreview = new System.Windows.Forms.PictureBox();
			this.mCapture = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mPreview)).BeginInit();
			this.SuspendLayout();
			// 
			// mPick
			// 
			this.mPick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mPick.Location = new System.Drawing.Point(308, 73);
			this.mPick.Name = "mPick";
			this.mPick.Size = new System.Drawing.Size(114, 23);
			this.mPick.TabIndex = 4;
			this.mPick.Text = "Insert Image File...";
			this.mPick.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_UsePreviousBitmap
			// 
			this.sync_attribute_UsePreviousBitmap.AutoSize = true;
			this.sync_attribute_UsePreviousBitmap.ThreeState = true;
			this.sync_attribute_UsePreviousBitmap.Location = new System.Drawing.Point(12, 12);
			this.sync_attribute_UsePreviousBitmap.Name = "sync_attribute_UsePreviousBitmap";
			this.sync_attribute_UsePreviousBitmap.Size = new System.Drawing.Size(256, 17);
			this.sync_attribute_UsePreviousBitmap.TabIndex = 0;
			this.sync_attribute_UsePreviousBitmap.Text = "Use same background image as previous frame ";
			this.sync_attribute_UsePreviousBitmap.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_Bitmap
			// 
			this.sync_attribute_Bitmap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Bitmap.Location = new System.Drawing.Point(77, 47);
			this.sync_attribute_Bitmap.Name = "sync_attribute_Bitmap";
			this.sync_attribute_Bitmap.ReadOnly = true;
			this.sync_attribute_Bitmap.Size = new System.Drawing.Size(345, 20);
			this.sync_attribute_Bitmap.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Image file:";
			// 
			// mReset
			// 
			this.mReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mReset.Location = new System.Drawing.Point(308, 131);
			this.mReset.Name = "mReset";
			this.mReset.Size = new System.Drawing.Size(114, 23);
			this.mReset.TabIndex = 6;
			this.mReset.Text = "Remove Image";
			this.mReset.UseVisualStyleBackColor = true;
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(16, 75);
			this.mPreview.Name = "mPreview";
			this.mPreview.Size = new System.Drawing.Size(286, 214);
			this.mPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.mPreview.TabIndex = 3;
			this.mPreview.TabStop = false;
			// 
			// mCapture
			// 
			this.mCapture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mCapture.Location = new System.Drawing.Point(308, 102);
			this.mCapture.Name = "mCapture";
			this.mCapture.Size = new System.Drawing.Size(114, 23);
			this.mCapture.TabIndex = 5;
			this.mCapture.Text = "Insert Capture...";
			this.mCapture.UseVisualStyleBackColor = true;
			// 
			// FrameBackgroundDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(434, 301);
			this.Controls.Add(this.mCapture);
			this.Controls.Add(this.mPreview);
			this.Controls.Add(this.mReset);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.sync_attribute_Bitmap);
			this.Controls.Add(this.sync_attribute_UsePreviousBitmap);
			this.Controls.Add(this.mPick);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 201);
			this.Name = "FrameBackgroundDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Image";
			((System.ComponentModel.ISupportInitialize)(this.mPreview)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
