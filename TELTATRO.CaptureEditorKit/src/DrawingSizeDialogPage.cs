/*
 * Lets the user set a drawing's minimum width and height in pixels, either directly or as
 * horizontal and vertical page counts multiplied by the printable page rectangle of the editor
 * that opened it. On init it loads that editor's scale-to-one-page flag and paper description.
 * Clicking a page-count field recomputes the minimum size, and the Page Setup button runs the page
 * setup command before refreshing both. Each handler looks up the calling editor again instead of
 * keeping a reference.
 */
namespace TELTATRO.CaptureEditorKit
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using Microsoft.Win32;

	using TELTATRO;
	using TELTATRO.CoreKit;
	using TELTATRO.AppKit;
	using TELTATRO.MoviePlayerKit;
	using TELTATRO.CaptureEditorApi;

	/// <summary>
	/// Summary description for DrawingSizeDialogPage.
	/// </summary>
	public class DrawingSizeDialogPage : Dialog
	{
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		/// <summary>
		/// The designer limits the minimum width and height fields to 99999.
		/// </summary>
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_MinWidth;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_MinHeight;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Shows the designer placeholder until UpdatePageInfo writes the paper size into it.
		/// </summary>
		private System.Windows.Forms.Label mPageInfo;
		private System.Windows.Forms.Button mPageSetup;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// The designer caps the page counts at 50; a count of 0 means that dimension is not
		/// derived from pages.
		/// </summary>
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_VerticalPageCount;
		private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_HorizontalPageCount;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Holds the editor's ScaleToPage value while the dialog is open; the editor sees a change
		/// only through OnAcceptInput.
		/// </summary>
		private System.Windows.Forms.CheckBox mScaleToPage;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Only builds the controls; values that depend on the calling editor are loaded later, in
		/// OnDialogInit.
		/// </summary>
		public DrawingSizeDialogPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region <Windows Form Designer generated code>
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.sync_attribute_MinWidth = new TELTATRO.AppKit.CustomNumericUpDown();
            this.sync_attribute_MinHeight = new TELTATRO.AppKit.CustomNumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mPageInfo = new System.Windows.Forms.Label();
            this.mPageSetup = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_VerticalPageCount = new TELTATRO.AppKit.CustomNumericUpDown();
            this.sync_attribute_HorizontalPageCount = new TELTATRO.AppKit.CustomNumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.mScaleToPage = new System.Windows.Forms.CheckBox();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_MinWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_MinHeight)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_VerticalPageCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_HorizontalPageCount)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.label18);
            this.groupBox4.Controls.Add(this.label19);
            this.groupBox4.Controls.Add(this.label20);
            this.groupBox4.Controls.Add(this.sync_attribute_MinWidth);
            this.groupBox4.Controls.Add(this.sync_attribute_MinHeight);
            this.groupBox4.Controls.Add(this.label21);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(402, 93);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Minimum Size";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(171, 55);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(33, 13);
            this.label18.TabIndex = 5;
            this.label18.Text = "pixels";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(171, 29);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(33, 13);
            this.label19.TabIndex = 2;
            this.label19.Text = "pixels";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(14, 29);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(82, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Minimum Width:";
            // 
            // sync_attribute_MinWidth
            // 
            this.sync_attribute_MinWidth.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_MinWidth.Location = new System.Drawing.Point(105, 27);
            this.sync_attribute_MinWidth.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.sync_attribute_MinWidth.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_MinWidth.Name = "sync_attribute_MinWidth";
            this.sync_attribute_MinWidth.Size = new System.Drawing.Size(60, 20);
            this.sync_attribute_MinWidth.TabIndex = 1;
            // 
            // sync_attribute_MinHeight
            // 
            this.sync_attribute_MinHeight.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_MinHeight.Location = new System.Drawing.Point(105, 53);
            this.sync_attribute_MinHeight.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.sync_attribute_MinHeight.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_MinHeight.Name = "sync_attribute_MinHeight";
            this.sync_attribute_MinHeight.Size = new System.Drawing.Size(60, 20);
            this.sync_attribute_MinHeight.TabIndex = 4;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(14, 55);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(85, 13);
            this.label21.TabIndex = 3;
            this.label21.Text = "Minimum Height:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.mPageInfo);
            this.groupBox1.Controls.Add(this.mPageSetup);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.sync_attribute_VerticalPageCount);
            this.groupBox1.Controls.Add(this.sync_attribute_HorizontalPageCount);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(12, 111);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(402, 169);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Pick Size In Pages";
            // 
            // mPageInfo
            // 
            this.mPageInfo.AutoSize = true;
            this.mPageInfo.Location = new System.Drawing.Point(14, 128);
            this.mPageInfo.Name = "mPageInfo";
            this.mPageInfo.Size = new System.Drawing.Size(63, 13);
            this.mPageInfo.TabIndex = 7;
            this.mPageInfo.Text = "<page info>";
            // 
            // mPageSetup
            // 
            this.mPageSetup.Location = new System.Drawing.Point(17, 102);
            this.mPageSetup.Name = "mPageSetup";
            this.mPageSetup.Size = new System.Drawing.Size(101, 23);
            this.mPageSetup.TabIndex = 6;
            this.mPageSetup.Text = "Page Setup...";
            this.mPageSetup.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Horizontal Page Count:";
            // 
            // sync_attribute_VerticalPageCount
            // 
            this.sync_attribute_VerticalPageCount.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_VerticalPageCount.Location = new System.Drawing.Point(173, 53);
            this.sync_attribute_VerticalPageCount.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.sync_attribute_VerticalPageCount.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_VerticalPageCount.Name = "sync_attribute_VerticalPageCount";
            this.sync_attribute_VerticalPageCount.Size = new System.Drawing.Size(60, 20);
            this.sync_attribute_VerticalPageCount.TabIndex = 1;
            // 
            // sync_attribute_HorizontalPageCount
            // 
            this.sync_attribute_HorizontalPageCount.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_HorizontalPageCount.Location = new System.Drawing.Point(173, 27);
            this.sync_attribute_HorizontalPageCount.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.sync_attribute_HorizontalPageCount.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_HorizontalPageCount.Name = "sync_attribute_HorizontalPageCount";
            this.sync_attribute_HorizontalPageCount.Size = new System.Drawing.Size(60, 20);
            this.sync_attribute_HorizontalPageCount.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 55);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Vertical Page Count:";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.mScaleToPage);
            this.groupBox2.Location = new System.Drawing.Point(12, 286);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(402, 72);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Printing Options";
            // 
            // mScaleToPage
            // 
            this.mScaleToPage.AutoSize = true;
            this.mScaleToPage.Location = new System.Drawing.Point(17, 31);
            this.mScaleToPage.Name = "mScaleToPage";
            this.mScaleToPage.Size = new System.Drawing.Size(120, 17);
            this.mScaleToPage.TabIndex = 0;
            this.mScaleToPage.Text = "Scale To One Page";
            this.mScaleToPage.UseVisualStyleBackColor = true;
            // 
            // DrawingSizeDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(426, 484);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox4);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(385, 425);
            this.Name = "DrawingSizeDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Size";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_MinWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_MinHeight)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_VerticalPageCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_HorizontalPageCount)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            // In preview mode there is no calling editor to read from, so the checkbox and page
            // info keep their designer defaults.
            if (!PreviewMode)
            {
                Editor caller = FindCallerEditor();
                mScaleToPage.Checked = caller.ScaleToPage;
                UpdatePageInfo();
            }
        }

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible (e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput (e);

            Editor caller = FindCallerEditor();
            // The scale option is written back only on accept; the size fields are handled by the
            // base dialog through their sync_attribute_ names.
            caller.ScaleToPage = mScaleToPage.Checked;
        }

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput (e);
		}

		protected override bool OnControlClicked(Control e)
		{
			if (e == mPageSetup)
			{
				Editor caller = FindCallerEditor();
                // Page info and minimum size are refreshed only if the command was processed,
                // since a different page setup changes both the paper name and the printable
                // rectangle.
                bool processed = CommandRouter.TryInvoke(caller, this, new FilePrintPageSetupCommand());
                if (processed)
                {
                    UpdatePageInfo();
                    UpdateMinSize();
                }
                // The click is reported as handled even when the page setup command was not
                // processed.
                return true;
            }
            // Both count fields are read on every recompute, so clicking one also reapplies the
            // other dimension when its count is nonzero.
            if (e == sync_attribute_HorizontalPageCount)
            {
                UpdateMinSize();
                return true;
            }
            if (e == sync_attribute_VerticalPageCount)
            {
                UpdateMinSize();
                return true;
            }

            // Clicks on any other control go to the base dialog's handling.
            return base.OnControlClicked(e);
		}

        protected void UpdatePageInfo()
        {
            Editor caller = FindCallerEditor();
            // The label receives the string form of the PaperSize from the editor's page settings.
            mPageInfo.Text = caller.AquirePageSettings().PaperSize.ToString();
        }

        protected void UpdateMinSize()
        {
            Editor caller = FindCallerEditor();
            // A count of 0 leaves that dimension unchanged, so the width and height can be sized
            // in pages separately.
            int xPageCnt = GetControlInt(sync_attribute_HorizontalPageCount, 0);
            int yPageCnt = GetControlInt(sync_attribute_VerticalPageCount, 0);

            // The inner print rectangle is read once, and the same rectangle supplies both the
            // width and the height calculation.
            Rectangle printPage = caller.GetInnerPrintPage();

            if (xPageCnt > 0)
            {
                // Minimum width is the inner printable width times the page count, e.g. 700 pixels
                // × 3 pages = 2100; the field's maximum is 99999.
                int width = printPage.Width * xPageCnt;
                this.SetControl(this.sync_attribute_MinWidth, width);
                // Setting the control only changes the display; running the operation applies the
                // new value to the drawing.
                this.RunOperation(this.sync_attribute_MinWidth);
            }
            if (yPageCnt > 0)
            {
                // For example, an inner height of 950 pixels × 2 pages gives a minimum height of
                // 1900.
                int height = printPage.Height * yPageCnt;
                this.SetControl(this.sync_attribute_MinHeight, height);
                this.RunOperation(this.sync_attribute_MinHeight);
            }
        }
	}
}
