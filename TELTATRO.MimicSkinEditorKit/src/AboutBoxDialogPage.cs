/*
 * A dialog page for choosing, previewing and clearing one image kept under the property-bag key
 * "innerText_AboutBox". LoadFromPropertyBag shows the stored string in mImage, and
 * SaveToPropertyBag writes mImage back under that key. Browse and Reset change mImage and then
 * pass the new value to RunOperation with a label. OnSetPath applies values that arrive for the
 * path innerText/AboutBox, the same name as the bag key split at its underscore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Imaging;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicControlsKit;
using TELTATRO.MimicSkinEditorKit;

namespace TELTATRO.MimicSkinEditorKit {
    public class AboutBoxDialogPage : Dialog {
        private IContainer components;
        private Label label3;
        private Button button1;
        private Button button2;
        private PictureBox mImage;
        private Panel mImagePanel;
        private GroupBox groupBox2;

        /// <summary>
        /// Semicolon-separated extensions with no dots; PickImage turns them into the file dialog's
        /// pattern list.
        /// </summary>
        private string mImageExtensions = "png;bmp;jpg;jpeg;tif;tiff;gif";

        #region Constructor
        public AboutBoxDialogPage() {
            InitializeComponent();
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.label3 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.mImage = new PictureBox();
            this.mImagePanel = new Panel();
            this.groupBox2 = new GroupBox();
            ((ISupportInitialize)this.mImage).BeginInit();
            this.mImagePanel.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(20, 26);
            this.label3.Name = "label3";
            this.label3.Size = new Size(42, 13);
            this.label3.TabIndex = 25;
            this.label3.Text = "Bitmap:";
            // 
            // button1
            // 
            this.button1.Location = new Point(68, 21);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 26;
            this.button1.Text = "Browse...";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new Point(149, 21);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 27;
            this.button2.Text = "Reset";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // mImage
            // 
            this.mImage.Location = new Point(3, 3);
            this.mImage.Name = "mImage";
            this.mImage.Size = new Size(104, 62);
            this.mImage.SizeMode = PictureBoxSizeMode.AutoSize;
            this.mImage.TabIndex = 28;
            this.mImage.TabStop = false;
            // 
            // mImagePanel
            // 
            this.mImagePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.mImagePanel.AutoScroll = true;
            this.mImagePanel.BorderStyle = BorderStyle.FixedSingle;
            this.mImagePanel.Controls.Add(this.mImage);
            this.mImagePanel.Location = new Point(23, 58);
            this.mImagePanel.Name = "mImagePanel";
            this.mImagePanel.Size = new Size(378, 175);
            this.mImagePanel.TabIndex = 29;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.button1);
            this.groupBox2.Controls.Add(this.mImagePanel);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Location = new Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(417, 247);
            this.groupBox2.TabIndex = 31;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "About Box";
            // 
            // AboutBoxDialogPage
            // 
            this.ClientSize = new Size(441, 271);
            this.Controls.Add(this.groupBox2);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(279, 227);
            this.Name = "AboutBoxDialogPage";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.Text = "About Box";
            ((ISupportInitialize)this.mImage).EndInit();
            this.mImagePanel.ResumeLayout(false);
            this.mImagePanel.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Methods
        protected override void LoadFromPropertyBag(PropertyBag bag) {
            base.LoadFromPropertyBag(bag);

            // The cast means a non-string value under this key throws instead of being ignored.
            string imageString = (string)bag["innerText_AboutBox"];

            SetControlBitmapString(mImage, imageString);
        }
        protected override void OnAcceptInput(EventArgs e) {
            base.OnAcceptInput(e);
        }
        protected override bool OnControlClicked(Control c) {
            // Returning true reports the click as handled; if the picker is cancelled, the image
            // and the stored value stay as they were.
            if (c == button1) { // Browse
                IUrl url = PickImage();
                if (url != null) {
                    // The string returned here is what RunOperation records, using the same TIFF
                    // format that SaveToPropertyBag uses.
                    string newImageString = SetControlBitmap(mImage, url, ImageFormat.Tiff);
                    RunOperation("innerText_AboutBox", newImageString, "Select About Image");
                }
                return true;
            }
            else if (c == button2) { // Reset
                // The preview is cleared first, then null is recorded as the stored value.
                SetControlBitmapString(mImage, null);
                RunOperation("innerText_AboutBox", null, "Reset About Image");
                return true;
            }
            else return base.OnControlClicked(c);
        }
        protected override void OnDialogInit(EventArgs e) {
            base.OnDialogInit(e);
        }
        protected override void OnDialogVisible(EventArgs e) {
            base.OnDialogVisible(e);
        }
        protected override void OnSetPath(PropertyPath path, object val) {
            // Only this two-part path touches the image; every other path goes to the base class.
            if (path.TryGetAt(0) == "innerText" && path.TryGetAt(1) == "AboutBox") {
                SetControlBitmapString(mImage, (string)val);
            }
            else base.OnSetPath(path, val);
        }
        protected override void OnUpdateUI(Control c) {
            base.OnUpdateUI(c);
        }

        private IUrl PickImage() {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                openFileDialog.CheckFileExists = true;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Filter = "";
                openFileDialog.Filter += string.Format("Image Files ({0})|{0}", Url.ExtensionListToPatternList(mImageExtensions));
                // The named state is restored before showing and stored afterwards, whether the
                // user confirmed or cancelled.
                RestoreNamedFileDialog(openFileDialog, "AboutBoxImage");
                DialogResult dialogResult = openFileDialog.ShowDialog();
                StoreNamedFileDialog(openFileDialog, "AboutBoxImage");
                if (dialogResult != DialogResult.OK) return null;
                return new Url(openFileDialog.FileName);
            }
        }

        public override void SaveToPropertyBag(PropertyBag bag) {
            base.SaveToPropertyBag(bag);

            // The bag value is rebuilt from the control, so it always matches what the preview
            // shows.
            bag["innerText_AboutBox"] = GetControlBitmapString(mImage, ImageFormat.Tiff);
        }
        #endregion
    }
}
