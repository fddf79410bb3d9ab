/*
 * Binds a check box and a frame count to their attributes by control name; the check box switches
 * the count on and off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicControlsKit
{
	/// <summary>
	/// Silverlight options of a collection or movie: how many frames the player loads before it
	/// starts (attributes LoadFullyBeforeStart and FramesToLoadBeforeStart).
	/// </summary>
	public class SilverlightOptionsDialog : Dialog
	{
		private CheckBox sync_attribute_LoadFullyBeforeStart;
		private Label mFramesLabel;
		private NumericUpDown sync_attribute_FramesToLoadBeforeStart;
		private Button mOK;
		private Button mCancel;

		public SilverlightOptionsDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Silverlight_Options_Dialog";
		}

		private void InitializeComponent()
		{
			sync_attribute_LoadFullyBeforeStart = new CheckBox { Name = "sync_attribute_LoadFullyBeforeStart", Text = "Load the whole movie before it starts", AutoSize = true, Location = new Point(12, 14) };
			mFramesLabel = new Label { Text = "Frames to load before start:", AutoSize = true, Location = new Point(12, 46) };
			sync_attribute_FramesToLoadBeforeStart = new NumericUpDown { Name = "sync_attribute_FramesToLoadBeforeStart", Location = new Point(180, 44), Size = new Size(60, 20), Minimum = 0, Maximum = 1000 };
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(186, 80), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(267, 80), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ClientSize = new Size(354, 115);
			Controls.AddRange(new Control[] { sync_attribute_LoadFullyBeforeStart, mFramesLabel, sync_attribute_FramesToLoadBeforeStart, mOK, mCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SilverlightOptionsDialog";
			Text = "Silverlight Options";
		}

		/// <summary>
		/// The label and the spin box both follow the check box, so ticking it greys out the count
		/// while leaving its last value as it is.
		/// </summary>
		protected override void OnUpdateUI(Control c)
		{
			// A movie loaded whole needs no frame count.
			mFramesLabel.Enabled = !sync_attribute_LoadFullyBeforeStart.Checked;
			sync_attribute_FramesToLoadBeforeStart.Enabled = !sync_attribute_LoadFullyBeforeStart.Checked;
			base.OnUpdateUI(c);
		}
	}
}
