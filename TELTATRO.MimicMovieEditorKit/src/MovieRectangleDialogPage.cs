/*
 * Holds a dialog page with four numeric fields for a rectangle and a button that opens an
 * on-screen region picker. Clicking the button reads the fields into a Rectangle, hands it to a
 * picker form, and on success writes the picked values back and runs an operation on each field.
 * Validation may first round the size to even numbers, depending on the type string given at
 * construction, and then defers to the base dialog. The other overrides only forward to the base
 * class.
 */
#region using
using System;

using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.MimicRecorderKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
#endregion

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Dialog page for the movie rectangle: X, Y, width and height in pixels, typed in or picked on
	/// screen.
	/// </summary>
	public class MovieRectangleDialogPage : TELTATRO.AppKit.Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// InitializeComponent limits X and Y to 0 through 10000, and width and height to 16
		/// through 10000.
		/// </summary>
		private CustomNumericUpDown sync_attribute_X;
		private System.Windows.Forms.Label label4;
		private CustomNumericUpDown sync_attribute_Y;
		private System.Windows.Forms.Label label5;
		private CustomNumericUpDown sync_attribute_Width;
		private System.Windows.Forms.Label label6;
		private CustomNumericUpDown sync_attribute_Height;
		private System.Windows.Forms.Button mPick;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;

        /// <summary>
        /// Stays null when the parameterless constructor is used, so OnValidateInput then leaves
        /// the sizes as entered.
        /// </summary>
        private string mType;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.sync_attribute_X = new CustomNumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_attribute_Y = new CustomNumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_attribute_Width = new CustomNumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.sync_attribute_Height = new CustomNumericUpDown();
			this.mPick = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).BeginInit();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 14);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(17, 13);
			this.label3.TabIndex = 17;
			this.label3.Text = "X:";
			// 
			// sync_attribute_X
			// 
			this.sync_attribute_X.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_X.Location = new System.Drawing.Point(73, 12);
			this.sync_attribute_X.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_X.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_X.Name = "sync_attribute_X";
			this.sync_attribute_X.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_X.TabIndex = 18;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(13, 38);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(17, 13);
			this.label4.TabIndex = 19;
			this.label4.Text = "Y:";
			// 
			// sync_attribute_Y
			// 
			this.sync_attribute_Y.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Y.Location = new System.Drawing.Point(73, 36);
			this.sync_attribute_Y.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_Y.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_Y.Name = "sync_attribute_Y";
			this.sync_attribute_Y.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_Y.TabIndex = 20;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(13, 65);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(38, 13);
			this.label5.TabIndex = 21;
			this.label5.Text = "Width:";
			// 
			// sync_attribute_Width
			// 
			this.sync_attribute_Width.DecimalValue = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Width.Location = new System.Drawing.Point(73, 62);
			this.sync_attribute_Width.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_Width.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Width.MultiPropertyValue = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Width.Name = "sync_attribute_Width";
			this.sync_attribute_Width.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_Width.TabIndex = 22;
			this.sync_attribute_Width.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(13, 90);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(41, 13);
			this.label6.TabIndex = 23;
			this.label6.Text = "Height:";
			// 
			// sync_attribute_Height
			// 
			this.sync_attribute_Height.DecimalValue = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Height.Location = new System.Drawing.Point(73, 88);
			this.sync_attribute_Height.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sync_attribute_Height.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Height.MultiPropertyValue = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.sync_attribute_Height.Name = "sync_attribute_Height";
			this.sync_attribute_Height.Size = new System.Drawing.Size(61, 20);
			this.sync_attribute_Height.TabIndex = 24;
			this.sync_attribute_Height.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			// 
			// mPick
			// 
			this.mPick.Location = new System.Drawing.Point(182, 49);
			this.mPick.Name = "mPick";
			this.mPick.Size = new System.Drawing.Size(168, 23);
			this.mPick.TabIndex = 25;
			this.mPick.Text = "Pick Screen Rectangle...";
			this.mPick.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(140, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(18, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "px";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(140, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(18, 13);
			this.label2.TabIndex = 26;
			this.label2.Text = "px";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(140, 64);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(18, 13);
			this.label7.TabIndex = 27;
			this.label7.Text = "px";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(140, 90);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(18, 13);
			this.label8.TabIndex = 28;
			this.label8.Text = "px";
			// 
			// MovieRectangleDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(426, 460);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mPick);
			this.Controls.Add(this.sync_attribute_Height);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.sync_attribute_Width);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.sync_attribute_Y);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.sync_attribute_X);
			this.Controls.Add(this.label3);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(382, 460);
			this.Name = "MovieRectangleDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Movie Size";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		public MovieRectangleDialogPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The type only changes validation; the value "html5" forces even dimensions.
		/// </summary>
		public MovieRectangleDialogPage( string type )
		{
			InitializeComponent();
            mType = type;
		}

		/// <summary>
		/// This override, like OnDialogVisible and OnAcceptInput, only forwards to the base dialog
		/// and adds no behavior.
		/// </summary>
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}

		protected override bool OnControlClicked(Control c)
		{
            // Only the pick button is handled here, and it returns true; clicks on any other
            // control go to the base handler.
            if (c == mPick)
            {
                Rectangle rectangle = new Rectangle();
                // The current values seed the on-screen picker so it opens at the existing
                // rectangle.
                rectangle.X = GetControlInt(sync_attribute_X, 0);
                rectangle.Y = GetControlInt(sync_attribute_Y, 0);
                rectangle.Width = GetControlInt(sync_attribute_Width, 0);
                rectangle.Height = GetControlInt(sync_attribute_Height, 0);
                // The using block disposes the picker form whether or not a rectangle was picked.
                using (ScreenRegionForm form = RecorderController.CreateScreenRegionForm(false))
                {
                    // When Pick returns false, the fields keep their values, but the click still
                    // counts as handled.
                    if (form.Pick(rectangle))
                    {
                        // Values are written through Text and then RunOperation, so the base
                        // dialog treats them as user edits and commits them.
                        sync_attribute_X.Text = form.Rectangle.X.ToString();
                        sync_attribute_Y.Text = form.Rectangle.Y.ToString();
                        sync_attribute_Width.Text = form.Rectangle.Width.ToString();
                        sync_attribute_Height.Text = form.Rectangle.Height.ToString();
                        RunOperation(sync_attribute_X);
                        RunOperation(sync_attribute_Y);
                        RunOperation(sync_attribute_Width);
                        RunOperation(sync_attribute_Height);
                    }
                }
                return true;
            }
			return base.OnControlClicked(c);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
            // For HTML5 output, an odd width or height is rounded up by one, for example 641 x 481
            // becomes 642 x 482. This happens before base validation so the adjusted size is what
            // gets validated.
            if (mType == "html5")
            {
                if (GetControlInt(sync_attribute_Width, 0) % 2 != 0) 
                {
                    // Incrementing the largest odd width, 9999, gives 10000, which equals Maximum.
                    // The minimum of 16 is already even, so the increment stays inside the allowed
                    // range.
                    sync_attribute_Width.Value++;
                }
                if (GetControlInt(sync_attribute_Height, 0) % 2 != 0) 
                {
                    sync_attribute_Height.Value++;
                }
            }
			base.OnValidateInput(e);
		}
	}
}
