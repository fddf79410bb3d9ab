/*
 * A dialog that asks for an image format and a file name. It fills the list with six format
 * entries and gives defaults: "CapturedBitmap" when the name is empty, and the "jpg" entry when no
 * format is selected. When the dialog becomes visible, focus goes to the format list. The FileName
 * and FileFormat properties read and write the combo text and the list selection directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class EmailUnsavedDialog : Dialog
    {
        public EmailUnsavedDialog()
        {
            InitializeComponent();

            // The list and the combo are flagged through the Dialog base with "savevalue", and the
            // combo also with "saveitems".
            SetControlProperty(mList, "savevalue", true);
            SetControlProperty(mName, "savevalue", true);
            SetControlProperty(mName, "saveitems", true);

            HelpSystemCSHID = "Email_Unsaved_Document_Dialog";
        }


        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            AddList(mList, "bmp", "BMP Bitmap");
            AddList(mList, "gif", "GIF Bitmap");
            AddList(mList, "jpg", "JPEG Bitmap");
            AddList(mList, "png", "PNG Bitmap");
            AddList(mList, "tif", "TIFF Bitmap");
            AddList(mList, "hdp", "HD Photo Bitmap");

            // The default is applied only to empty text, so a name already present in the combo is
            // kept.
            if (mName.Text == "")
                mName.Text = "CapturedBitmap";

            // SelectedIndex -1 means no entry is selected, so "jpg" becomes the fallback format.
            if (mList.SelectedIndex == -1)
                SetControl(mList, "jpg");
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);

            mList.Select();
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);

            // FileName reads the combo text, so clearing that text disables OK. Typing one
            // character enables it again.
            mOK.Enabled = FileName.Length > 0;
        }

    }
}
