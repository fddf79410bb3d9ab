/*
 * Dialog for choosing a shape style from the shape collections browser. The constructor creates
 * the browser control only when a shared application exists. Dialog init swaps it in for the
 * placeholder panel, and it is filled with collections when the dialog becomes visible. It
 * supplies SelectedShape and ShapeType, and a double click in its palette view runs
 * AcceptOnDoubleClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CapturePaletteViewerKit
{
    public class SelectShapeDialog : Dialog
    {
        #region Fields and Properties

        private System.ComponentModel.IContainer components;
        private Button mOK;
        private Button mCancel;
        /// <summary>
        /// Placeholder laid out by the designer; OnDialogInit replaces it with the browser control.
        /// </summary>
        private Panel mPanel;

        private CollectionsBrowserControl mCollections;

        public Shape SelectedShape
        {
            get { return mCollections.SelectedShape; }
        }

        public string ShapeType
        {
            get { return mCollections.ShapeType; }
            set { mCollections.ShapeType = value; }
        }
        #endregion

        #region Constructor and Destructor

        public SelectShapeDialog()
        {
            InitializeComponent();

            if (TELTATRO.AppKit.Application.Shared != null)
            {
                mCollections = new CollectionsBrowserControl();
                // A double click in the browser's palette view is routed to AcceptOnDoubleClick.
                mCollections.PaletteView.DoubleClick += new EventHandler(AcceptOnDoubleClick);
            }

            HelpSystemCSHID = "Select_Shape_Style_Dialog";
        }
        #endregion

        #region Methods

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            if (TELTATRO.AppKit.Application.Shared != null)
            {
                ReplaceControl(mPanel, mCollections);
            }
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);

            // Collections are loaded only when the dialog shows, not in the constructor.
            mCollections.LoadCollections();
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
            // OK is enabled only while the browser has a selected shape.
            mOK.Enabled = SelectedShape != null;
        }
        #endregion

        #region Dispose and Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(257, 292);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(75, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(339, 292);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(75, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            // 
            // mPanel
            // 
            this.mPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPanel.Location = new System.Drawing.Point(13, 13);
            this.mPanel.Name = "mPanel";
            this.mPanel.Size = new System.Drawing.Size(401, 273);
            this.mPanel.TabIndex = 2;
            // 
            // SelectShapeDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(426, 327);
            this.Controls.Add(this.mPanel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "SelectShapeDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Select Shape Style";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
