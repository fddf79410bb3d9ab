/*
 * Lets the user choose the top and bottom layer master frames from two drop-down lists.
 * OnDialogInit fills both lists with a "none" entry, then a null-valued "use the movie's" entry
 * unless SettingMovieLevelMasterFrame is set, then one entry per master frame passed to the
 * constructor. OnDialogVisible selects a default only in a list that has no selection.
 * SettingMovieLevelMasterFrame must be set before init, since both the list contents and the
 * default index depend on it.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

#endregion

namespace TELTATRO.MimicMovieEditorKit
{
	public class MasterFrameDialogPage : Dialog
	{
        #region Constructors

        /// <summary>
        /// With an empty list, only the fixed entries appear.
        /// </summary>
        public MasterFrameDialogPage()
            : this(new List<MimicFrameFile>())
        {
        }

        public MasterFrameDialogPage(IList<MimicFrameFile> masterFrames)
			: base()
        {
			InitializeComponent();

            // The caller's list is kept by reference and read when the dialog initialises.
            mMasterFrames = masterFrames;
            this.mSettingMovieLevelMasterFrame = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set it before the dialog initialises; a later change is not applied to lists that are
        /// already filled.
        /// </summary>
        public bool SettingMovieLevelMasterFrame
        {
            get
            {
                return mSettingMovieLevelMasterFrame;
            }
            set
            {
                mSettingMovieLevelMasterFrame = value;
            }
        }

        /// <summary>
        /// Index of the default entry: 0 is "none" at movie level, and 1 is the "use the movie's"
        /// entry, which exists only for frame-level editing.
        /// </summary>
        private int NullSelectionIndex
        {
            get
            {
                if (SettingMovieLevelMasterFrame)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        #endregion

        #region Methods

        protected override void OnDialogInit(System.EventArgs e)
        {
            base.OnDialogInit(e);

            this.ClearList(this.sync_attribute_BottomMasterFrame);
            this.ClearList(this.sync_attribute_TopMasterFrame);
            this.AddList(this.sync_attribute_BottomMasterFrame, "none", "(No Bottom Layer Master Frame)");
            this.AddList(this.sync_attribute_TopMasterFrame, "none", "(No Top Layer Master Frame)");

            if (SettingMovieLevelMasterFrame == false)
            {
                // A null value marks inheriting from the movie, as distinct from the explicit
                // "none".
                this.AddList(this.sync_attribute_BottomMasterFrame, null, "(Use Movie's Bottom Layer Master Frame)");
                this.AddList(this.sync_attribute_TopMasterFrame, null, "(Use Movie's Top Layer Master Frame)");
            }

            foreach (MimicFrameFile masterFrame in mMasterFrames)
            {

                // FrameIndex is zero-based and shown one-based, so an unnamed frame at index 4
                // appears as "5".
                string indexString = (masterFrame.FrameIndex + 1).ToString();

                string name = masterFrame.Name == null ? indexString : masterFrame.Name;
                // The same string serves as stored value and display text, so two frames with the
                // same name give identical entries.
                this.AddList(this.sync_attribute_BottomMasterFrame, name, name);
                this.AddList(this.sync_attribute_TopMasterFrame, name, name);

            }

        }

        protected override void OnDialogVisible(System.EventArgs e)
        {
            base.OnDialogVisible(e);
            
            // A value already selected before the page appears is kept; only an empty selection
            // gets the default.
            if (this.sync_attribute_BottomMasterFrame.SelectedItem == null)
            {
                this.sync_attribute_BottomMasterFrame.SelectedIndex = NullSelectionIndex;
            }

            if (this.sync_attribute_TopMasterFrame.SelectedItem == null)
            {
                this.sync_attribute_TopMasterFrame.SelectedIndex = NullSelectionIndex;
            }            
        }

        protected override void OnAcceptInput(System.EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnTextEditingEnded(Control c)
        {
            base.OnTextEditingEnded(c);
        }


        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected override void LoadFromPropertyBag(PropertyBag bag)
        {
            base.LoadFromPropertyBag(bag);
        }

        public override void SaveToPropertyBag(PropertyBag bag)
        {
            base.SaveToPropertyBag(bag);
        }
        #endregion

        private readonly IList<MimicFrameFile> mMasterFrames;
        private System.Windows.Forms.Label mBottomLabel;
        private System.Windows.Forms.Label mTopLabel;
        private System.Windows.Forms.ComboBox sync_attribute_BottomMasterFrame;
        private System.Windows.Forms.ComboBox sync_attribute_TopMasterFrame;
        private bool mSettingMovieLevelMasterFrame;

        // ********************************** Components ***********************************

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mBottomLabel = new System.Windows.Forms.Label();
            this.mTopLabel = new System.Windows.Forms.Label();
            this.sync_attribute_BottomMasterFrame = new System.Windows.Forms.ComboBox();
            this.sync_attribute_TopMasterFrame = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mBottomLabel
            // 
            this.mBottomLabel.Location = new System.Drawing.Point(12, 90);
            this.mBottomLabel.Name = "mBottomLabel";
            this.mBottomLabel.Size = new System.Drawing.Size(125, 13);
            this.mBottomLabel.TabIndex = 1;
            this.mBottomLabel.Text = "Bottom Layer:";
            this.mBottomLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // mTopLabel
            // 
            this.mTopLabel.Location = new System.Drawing.Point(12, 38);
            this.mTopLabel.Name = "mTopLabel";
            this.mTopLabel.Size = new System.Drawing.Size(125, 13);
            this.mTopLabel.TabIndex = 3;
            this.mTopLabel.Text = "Top Layer:";
            this.mTopLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sync_attribute_BottomMasterFrame
            // 
            this.sync_attribute_BottomMasterFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_BottomMasterFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sync_attribute_BottomMasterFrame.FormattingEnabled = true;
            this.sync_attribute_BottomMasterFrame.Location = new System.Drawing.Point(143, 87);
            this.sync_attribute_BottomMasterFrame.Name = "sync_attribute_BottomMasterFrame";
            this.sync_attribute_BottomMasterFrame.Size = new System.Drawing.Size(341, 21);
            this.sync_attribute_BottomMasterFrame.TabIndex = 17;
            // 
            // sync_attribute_TopMasterFrame
            // 
            this.sync_attribute_TopMasterFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_TopMasterFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sync_attribute_TopMasterFrame.FormattingEnabled = true;
            this.sync_attribute_TopMasterFrame.Location = new System.Drawing.Point(143, 35);
            this.sync_attribute_TopMasterFrame.Name = "sync_attribute_TopMasterFrame";
            this.sync_attribute_TopMasterFrame.Size = new System.Drawing.Size(341, 21);
            this.sync_attribute_TopMasterFrame.TabIndex = 18;
            // 
            // MasterFrameDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(496, 264);
            this.Controls.Add(this.sync_attribute_TopMasterFrame);
            this.Controls.Add(this.sync_attribute_BottomMasterFrame);
            this.Controls.Add(this.mTopLabel);
            this.Controls.Add(this.mBottomLabel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(433, 181);
            this.Name = "MasterFrameDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Master Frames";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
