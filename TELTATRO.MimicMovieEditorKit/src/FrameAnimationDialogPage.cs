/*
 * Edits the list of animation bitmaps for the movie's current frame: on init it loads that frame's
 * bitmaps into an image list box, and selecting one previews it and shows its path. New bitmaps
 * come from a picked image file (copied into the movie's base folder when it lies outside it) or
 * from a screen capture saved there, and InsertBitmap places each at the selected position. On
 * save, the URLs held in the items' image tags are joined with '|' and written to "prop/AFrames".
 * Every action reads the movie through RootDialog.Caller, and the buttons stay disabled until the
 * movie has a BaseUrl.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

#endregion

namespace TELTATRO.MimicMovieEditorKit
	{
    /// <summary>
    ///    Provides a UI for editing MimicFrameFile properties that relate exclusively to Frame Animations.
    /// </summary>
	public class FrameAnimationDialogPage : Dialog
	{
		// ********************************* Constructors *********************************

		#region Constructors

		public FrameAnimationDialogPage() 
			: base()
        {
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Only the designer container is released here; bitmaps added by InsertBitmap are handed
		/// to AutoDisposable instead.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(disposing && (components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;



		#endregion
		#region Methods

		// ****************************** Dialog Data Methods *****************************

		public override void SaveToPropertyBag( PropertyBag bag )
		{
			base.SaveToPropertyBag( bag );

			// Nothing is written while the movie has no BaseUrl.
			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;
			if (mmev.Movie.BaseUrl != null)
			{
				StringList list = new StringList( '|' );
				// Item order is frame order, so the joined string keeps the list's top-to-bottom
				// order, e.g. "a.png|Capture1.bmp".
				foreach (ImageListBoxItem lbi in this.mBitmaps.Items)
				{
					IUrl url = lbi.Image.Tag as IUrl;
					list.Add( url.ToString() );
				}
				SaveToBag( this.mBitmaps, bag, new PropertyPath( "prop/AFrames" ), list.ToString() );
			}

		}


		protected override void OnDialogInit( EventArgs e )
		{
			base.OnDialogInit(e);

			// Nothing to do when not in edit mode.
			if( PreviewMode )
				return;

			// Enable/disable screen buttons
			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;
			// These initial states are recomputed by OnUpdateUI, which also needs a selection.
			mPick.Enabled = mmev.Movie.BaseUrl != null;
			mCapture.Enabled = mmev.Movie.BaseUrl != null;
			mOpen.Enabled = mmev.Movie.BaseUrl != null;
			mReset.Enabled = mmev.Movie.BaseUrl != null;

			MimicFrameFile currentFrame = mmev.Movie.CurrentFrameElement;
			// AnimationBitmaps is read only after this load, so the list reflects the frame's
			// current animation.
			currentFrame.LoadAnimationBitmaps();
			
			foreach (Bitmap bitmap in currentFrame.AnimationBitmaps)
			{
				mBitmaps.Items.Add( new ImageListBoxItem(bitmap) );
			}
		}

		protected override void OnDialogVisible( EventArgs e )
		{
			base.OnDialogVisible( e );
		}

		protected override void OnAcceptInput( EventArgs e )
		{
			base.OnAcceptInput( e );
		}

		protected override void OnValidateInput( CancelEventArgs e )
		{
			base.OnValidateInput( e );
		}


		protected override void OnUpdateUI( Control c )
		{
			base.OnUpdateUI( c );

			if( PreviewMode )
				return;

			// Each action below also needs a selected item, because inserts go in at the selected
			// index and removal and opening act on the selection; an empty list still allows inserts.
			bool isSelected = this.mBitmaps.SelectedItem != null;
			bool canInsert = isSelected || this.mBitmaps.Items.Count == 0;

			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;
			// The label explaining why the buttons are disabled shows only while the movie has no
			// BaseUrl.
			mBottomLabel.Visible = mmev.Movie.BaseUrl == null;
			mOpen.Enabled = isSelected && mmev.Movie.BaseUrl != null;
			mPick.Enabled = canInsert && mmev.Movie.BaseUrl != null;
			mCapture.Enabled = canInsert && mmev.Movie.BaseUrl != null;
			mReset.Enabled = isSelected && mmev.Movie.BaseUrl != null;
		}

		protected override void OnSelectedIndexChanged( Control c )
		{
			if( c == this.mBitmaps )
			{
				// The list box's Value is cast to an Image and shown in the preview together with
				// its path.
				SetImage((Image) this.mBitmaps.Value);
			}
			else
			{
				base.OnSelectedIndexChanged( c );
			}
		}

		protected override bool OnControlClicked( Control c )
		{
			// Returning true marks the click as handled; clicks on other controls fall through to
			// the base dialog.
			if( c == this.mReset)
			{
				RemoveBitmap();
				return true;
			}
			else if (c == this.mCapture)
			{
				CaptureBitmap();
				return true;
			}
			else if (c == this.mPick)
			{
				PickImage();
				return true;
			}
			else if (c == this.mOpen)
			{
				OpenFile();
				return true;
			}

			return base.OnControlClicked( c );
		}

		protected void OpenFile()
		{
            Image image = this.mBitmaps.SelectedImage;
            // Only items whose image carries an IUrl tag can be opened.
            if (image != null && image.Tag is IUrl)
            {
                this.UA.TrySendFile("default", image.Tag as IUrl);
            }
		}

		protected void CaptureBitmap()
		{
            // A null URL means the capture produced no bitmap, so nothing is inserted.
            IUrl url = RunCaptureBitmapUI();
            if (url == null)
            {
                return;
            }

            InsertBitmap(url);
		}

		protected void InsertBitmap(IUrl url)
		{
			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;
			// The file is mapped into memory and copied into a new Bitmap, so the stream and
			// decoded source can be disposed at once while the copy stays usable.
			using (MemoryStream stream = FileSystem.Shared.MapFile(url))
			{
				Bitmap bitmap;
				using (Image source = Image.FromStream(stream))
				{
					bitmap = new Bitmap(source);
				}
				bitmap.Tag = url;
				// SelectedIndex is -1 with no selection, so the item goes to the top; with index 2
				// selected it goes in at 2 and the selected item moves down to 3.
				this.mBitmaps.Items.Insert(Math.Max(0, this.mBitmaps.SelectedIndex), new ImageListBoxItem(bitmap));
				AutoDisposable.Add(bitmap);
			}
            // The text box shows the path relative to the movie's BaseUrl, while the preview is
            // loaded from the full URL.
            IUrl relativeUrl = url.ToRelative(mmev.Movie.BaseUrl);

            // This overload only sets the preview, so the text box is filled separately by the
            // next line.
            SetImage(url);
			SetControl(mBitmap, relativeUrl.ToString());
		}

		protected IUrl RunCaptureBitmapUI()
		{
			// The whole root dialog is hidden during capture, which only works when this page is
			// not embedded in a parent control.
			Debug.Assert( Parent == null, "Do not capture when embedded into tab control." );

			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;

			try
			{
				// Hiding the dialog keeps it out of the captured rectangle; the finally block
				// shows it again even if capture or save throws.
				RootDialog.Visible = false;
		
                CaptureController cc = new CaptureController(mmev.MimicMovieEditor);
				Bitmap bitmap = cc.CaptureRectangle( mmev.Movie.InnerRectangle );

			    if (bitmap != null)
                {
                    // Names are tried from Capture1.bmp upward until one is free: with
                    // Capture1.bmp and Capture2.bmp present, the bitmap is saved as Capture3.bmp.
                    int index = 1;
                    string prefix = "Capture";
                    IUrl url = new Url( mmev.Movie.BaseUrl, prefix + index++ + ".bmp");

                    while(url.DoesFileExist())
                    {
                        url = new Url( mmev.Movie.BaseUrl, prefix + index++ + ".bmp");
                    }

                    bitmap.Save(url.ToFileSystemPath());

                    return url;
                }
			}
			finally
			{
				RootDialog.Visible = true;
			}

            // Reached only when the capture returned no bitmap.
            return null;
		}

		protected void PickImage()
		{
			MimicMovieEditorPaneView mmev = (MimicMovieEditorPaneView) RootDialog.Caller;

            IUrl url = RunPickImageDialog();

            if (url == null)
            {
                return;
            }

            // Files already under BaseUrl are used in place; others are copied in first so the
            // saved URLs stay inside the movie's folder.
            if (mmev.Movie.BaseUrl.IsPrefixOf(url) == false)
            {
                IUrl destination = new Url(mmev.Movie.BaseUrl, url.Name);

                int index = 1;
                while (destination.DoesFileExist() == true)
                {
                    // The counter goes before the extension, so a clash on "a.png" tries "a1.png",
                    // "a2.png" and so on.
                    destination = new Url(mmev.Movie.BaseUrl, url.GetFileName() + index++, url.Extension);
                }

                // If the copy fails, nothing is inserted.
                bool wasCopied = this.UA.TryCopyFile(url, destination);
                if (wasCopied == false)
                {
                    return;
                }

                url = destination;
            }
            InsertBitmap( url );
		}

        protected IUrl RunPickImageDialog()
        {
            string extensions = "png;bmp;jpg;jpeg;tif;tiff;gif";
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.CheckFileExists = true;
				ofd.RestoreDirectory = true;
				// The filter is one entry listing every extension from the semicolon-separated
				// list as a pattern.
				ofd.Filter = "";
				ofd.Filter += String.Format( "Image Files ({0})|{0}", Url.ExtensionListToPatternList( extensions ) );

				// The dialog's state is restored and stored under the same key around ShowDialog,
				// and it is stored even when the user cancels.
				RestoreNamedFileDialog(ofd, "PickFrameBitmap");
				DialogResult rslt = ofd.ShowDialog();
				StoreNamedFileDialog(ofd, "PickFrameBitmap");
				if( rslt != DialogResult.OK )
					return null;

	            IUrl url = new Url(ofd.FileName);

	            return url;
			}
        }

        /// <summary>
        /// After removal the preview follows whatever the list box now selects, or clears if
        /// nothing is selected, and the button states are refreshed.
        /// </summary>
        protected void RemoveBitmap()
        {
            this.mBitmaps.RemoveSelected();
            SetImage(this.mBitmaps.SelectedImage);

            OnUpdateUI(this.mBitmaps);
        }

        protected void SetImage(IUrl url)
        {
            Image image = null;
            // A null URL or a missing file clears the preview instead of throwing.
            if (url != null && url.DoesFileExist())
            {
                image = Image.FromFile(url.ToFileSystemPath());
            }

            this.mPreview.Image = image;
        }

		protected void SetImage(Image image)
		{
			this.mPreview.Image = image;
            // Images without an IUrl tag leave the path box empty.
            if (image != null && image.Tag is IUrl)
            {
                this.mBitmap.Text = (image.Tag as IUrl).ToUIString();
            }
            else
            {
                this.mBitmap.Text = "";
            }
		}
    
        #endregion

        #region Private Member Variables

        #endregion

        private System.Windows.Forms.Button mPick;
        private System.Windows.Forms.TextBox mBitmap;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button mCapture;
        private System.Windows.Forms.Button mReset;
        private System.Windows.Forms.PictureBox mPreview;
        /// <summary>
        /// Items inserted here carry their source IUrl in the image's Tag, which SaveToPropertyBag
        /// and OpenFile read back.
        /// </summary>
        private TELTATRO.ControlsKit.ImageListBox mBitmaps;
        private System.Windows.Forms.Button mOpen;
        private System.Windows.Forms.Label mBottomLabel;
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Drawing.StringFormat stringFormat2 = new System.Drawing.StringFormat();
            this.mPick = new System.Windows.Forms.Button();
            this.mBitmap = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.mCapture = new System.Windows.Forms.Button();
            this.mReset = new System.Windows.Forms.Button();
            this.mPreview = new System.Windows.Forms.PictureBox();
            this.mBitmaps = new TELTATRO.ControlsKit.ImageListBox();
            this.mOpen = new System.Windows.Forms.Button();
            this.mBottomLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // mPick
            // 
            this.mPick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mPick.Location = new System.Drawing.Point(129, 259);
            this.mPick.Name = "mPick";
            this.mPick.Size = new System.Drawing.Size(114, 23);
            this.mPick.TabIndex = 5;
            this.mPick.Text = "Insert Bitmap File...";
            this.mPick.UseVisualStyleBackColor = true;
            // 
            // mBitmap
            // 
            this.mBitmap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mBitmap.Location = new System.Drawing.Point(76, 296);
            this.mBitmap.Name = "mBitmap";
            this.mBitmap.ReadOnly = true;
            this.mBitmap.Size = new System.Drawing.Size(465, 20);
            this.mBitmap.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 299);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Bitmap file:";
            // 
            // mCapture
            // 
            this.mCapture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mCapture.Location = new System.Drawing.Point(129, 230);
            this.mCapture.Name = "mCapture";
            this.mCapture.Size = new System.Drawing.Size(114, 23);
            this.mCapture.TabIndex = 2;
            this.mCapture.Text = "Insert Capture...";
            this.mCapture.UseVisualStyleBackColor = true;
            // 
            // mReset
            // 
            this.mReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mReset.Location = new System.Drawing.Point(249, 230);
            this.mReset.Name = "mReset";
            this.mReset.Size = new System.Drawing.Size(114, 23);
            this.mReset.TabIndex = 3;
            this.mReset.Text = "Remove Bitmap";
            this.mReset.UseVisualStyleBackColor = true;
            // 
            // mPreview
            // 
            this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPreview.Location = new System.Drawing.Point(129, 12);
            this.mPreview.Name = "mPreview";
            this.mPreview.Size = new System.Drawing.Size(412, 212);
            this.mPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.mPreview.TabIndex = 1;
            this.mPreview.TabStop = false;
            // 
            // mBitmaps
            // 
            this.mBitmaps.AddAsIsItem = false;
            this.mBitmaps.AddDefaultItem = false;
            this.mBitmaps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mBitmaps.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.mBitmaps.FormattingEnabled = true;
            this.mBitmaps.HotIndex = -1;
            this.mBitmaps.ImageHeight = 48;
            this.mBitmaps.Location = new System.Drawing.Point(15, 12);
            this.mBitmaps.Name = "mBitmaps";
            this.mBitmaps.SelectedImage = null;
            this.mBitmaps.Size = new System.Drawing.Size(108, 270);
            stringFormat2.Alignment = System.Drawing.StringAlignment.Near;
            stringFormat2.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
            stringFormat2.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat2.LineAlignment = System.Drawing.StringAlignment.Near;
            stringFormat2.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.mBitmaps.StringFormat = stringFormat2;
            this.mBitmaps.TabIndex = 0;
            this.mBitmaps.Value = null;
            // 
            // mOpen
            // 
            this.mOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mOpen.Location = new System.Drawing.Point(249, 259);
            this.mOpen.Name = "mOpen";
            this.mOpen.Size = new System.Drawing.Size(114, 23);
            this.mOpen.TabIndex = 6;
            this.mOpen.Text = "Open File";
            this.mOpen.UseVisualStyleBackColor = true;
            // 
            // mBottomLabel
            // 
            this.mBottomLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mBottomLabel.AutoSize = true;
            this.mBottomLabel.Location = new System.Drawing.Point(369, 230);
            this.mBottomLabel.Name = "label2";
            this.mBottomLabel.Size = new System.Drawing.Size(162, 26);
            this.mBottomLabel.TabIndex = 4;
            this.mBottomLabel.Text = "Buttons will be enabled only after\r\nthe movie is saved.";
            // 
            // FrameAnimationDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(553, 328);
            this.Controls.Add(this.mBottomLabel);
            this.Controls.Add(this.mOpen);
            this.Controls.Add(this.mBitmaps);
            this.Controls.Add(this.mPreview);
            this.Controls.Add(this.mReset);
            this.Controls.Add(this.mCapture);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mBitmap);
            this.Controls.Add(this.mPick);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(561, 362);
            this.Name = "FrameAnimationDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Animation";
            ((System.ComponentModel.ISupportInitialize)(this.mPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
    }
