/*
 * A dialog page with four text boxes for a gradient's name, comment, creator and creation date.
 * Creator and date are read-only. Every event override except OnUpdateUI simply calls its base.
 * OnUpdateUI also refreshes the properties dialog's bottom page, except during a focus-change
 * update.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CssKit;

namespace TELTATRO.GradientEditorKit
{
    public class GradientInfoDialogPage : Dialog
    {
        //************************

        #region Members

        //************************

        private IContainer components;
        private Label label21;
        private TextBox sync_attribute_GradientMetaName;
        private Label label1;
        private TextBox sync_attribute_GradientMetaCreator;
        private Label label2;
        private TextBox sync_attribute_GradientMetaCreateDate;
        private Label label3;
        private TextBox sync_attribute_GradientMetaComment;

        #endregion

        //****************************

        #region Public Properties

        //****************************

        public GradientEditor Editor
        {
            get
            {
                // A direct cast, so a caller editor of another type throws InvalidCastException,
                // while a null result passes through as null.
                return (GradientEditor)this.FindCallerEditor();
            }
        }

        #endregion

        //****************************

        #region Constructor

        //****************************

        public GradientInfoDialogPage()
        {
            this.InitializeComponent();
        }

        #endregion

        //********************************

        #region Protected Methods

        //********************************
        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnTextChanged(Control c)
        {
            base.OnTextChanged(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
            // Returning early while CommandRouter reports a focus-change update means
            // UpdatePreview runs only for other UI updates, after base handling has finished.
            if (CommandRouter.InChangedFocusUpdate)
            {
                return;
            }
            UpdatePreview();
        }

        protected override void OnValueChanged(Control c)
        {
            base.OnValueChanged(c);
        }

        #endregion

        //************************

        #region Public Methods

        //************************

        protected void UpdatePreview()
        {
            // Needs PropertiesDialog and its BottomPage to be non-null, and passes this page as
            // the argument to UpdateUITree.
            this.PropertiesDialog.BottomPage.UpdateUITree(this);
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The container is released only on explicit disposal and only when it was assigned,
            // and base disposal runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Labels sit at x=12 and fields at x=114, in rows at y=12 (name), 38 (comment) and 64
        /// (creator, with date at x=376). Only the comment box is anchored right, so it stretches
        /// with the page. Tab indexes run name 69, creator 71, date 73, comment 75, so tabbing
        /// skips the middle row.
        /// </summary>
        private void InitializeComponent()
        {
            this.label21 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientMetaName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientMetaCreator = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientMetaCreateDate = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientMetaComment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(12, 15);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(38, 13);
            this.label21.TabIndex = 68;
            this.label21.Text = "Name:";
            // 
            // sync_attribute_GradientMetaName
            // 
            this.sync_attribute_GradientMetaName.Location = new System.Drawing.Point(114, 12);
            this.sync_attribute_GradientMetaName.Name = "sync_attribute_GradientMetaName";
            this.sync_attribute_GradientMetaName.Size = new System.Drawing.Size(203, 20);
            this.sync_attribute_GradientMetaName.TabIndex = 69;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 70;
            this.label1.Text = "Created By:";
            // 
            // sync_attribute_GradientMetaCreator
            // 
            this.sync_attribute_GradientMetaCreator.Location = new System.Drawing.Point(114, 64);
            this.sync_attribute_GradientMetaCreator.Name = "sync_attribute_GradientMetaCreator";
            this.sync_attribute_GradientMetaCreator.ReadOnly = true;
            this.sync_attribute_GradientMetaCreator.Size = new System.Drawing.Size(203, 20);
            this.sync_attribute_GradientMetaCreator.TabIndex = 71;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(329, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 72;
            this.label2.Text = "Date:";
            // 
            // sync_attribute_GradientMetaCreateDate
            // 
            this.sync_attribute_GradientMetaCreateDate.Location = new System.Drawing.Point(376, 64);
            this.sync_attribute_GradientMetaCreateDate.Name = "sync_attribute_GradientMetaCreateDate";
            this.sync_attribute_GradientMetaCreateDate.ReadOnly = true;
            this.sync_attribute_GradientMetaCreateDate.Size = new System.Drawing.Size(111, 20);
            this.sync_attribute_GradientMetaCreateDate.TabIndex = 73;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 74;
            this.label3.Text = "Comment:";
            // 
            // sync_attribute_GradientMetaComment
            // 
            this.sync_attribute_GradientMetaComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_GradientMetaComment.Location = new System.Drawing.Point(114, 38);
            this.sync_attribute_GradientMetaComment.Name = "sync_attribute_GradientMetaComment";
            this.sync_attribute_GradientMetaComment.Size = new System.Drawing.Size(373, 20);
            this.sync_attribute_GradientMetaComment.TabIndex = 75;
            // 
            // GradientInfoDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(513, 286);
            this.Controls.Add(this.sync_attribute_GradientMetaComment);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sync_attribute_GradientMetaCreateDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.sync_attribute_GradientMetaCreator);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sync_attribute_GradientMetaName);
            this.Controls.Add(this.label21);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(518, 267);
            this.Name = "GradientInfoDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Info";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
