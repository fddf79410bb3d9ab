/*
 * Holds a single setting, a spin box whose control name ties it to the FlashVideoFrameRate
 * attribute, with a hint label and OK and Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicControlsKit
{
	/// <summary>
	/// Flash options of a collection or movie: the rate at which video clips become bitmaps in the
	/// Flash output (attribute FlashVideoFrameRate; 0 takes the movie's frame rate).
	/// </summary>
	public class FlashVideoDialogPage : Dialog
	{
		private Label mLabel;
		/// <summary>
		/// Ranges from 0 to 60; 0 means the movie's own frame rate, as the hint says.
		/// </summary>
		private NumericUpDown sync_attribute_FlashVideoFrameRate;
		private Label mHint;
		private Button mOK;
		private Button mCancel;

		public FlashVideoDialogPage()
		{
			InitializeComponent();
			HelpSystemCSHID = "Flash_Options_Dialog";
		}

		private void InitializeComponent()
		{
			mLabel = new Label { Text = "Video frame rate:", AutoSize = true, Location = new Point(12, 16) };
			sync_attribute_FlashVideoFrameRate = new NumericUpDown { Name = "sync_attribute_FlashVideoFrameRate", Location = new Point(130, 14), Size = new Size(60, 20), Minimum = 0, Maximum = 60 };
			mHint = new Label { Text = "Frames per second at which video clips are shown in Flash output; 0 uses the movie's frame rate.", Location = new Point(12, 44), Size = new Size(330, 32) };
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(186, 86), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(267, 86), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ClientSize = new Size(354, 121);
			Controls.AddRange(new Control[] { mLabel, sync_attribute_FlashVideoFrameRate, mHint, mOK, mCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FlashVideoDialogPage";
			Text = "Flash Options";
		}
	}
}
