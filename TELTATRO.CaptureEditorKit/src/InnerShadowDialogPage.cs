/*
 * Runs an inner-shadow settings page. The constructor can hide the preview group, and dialog init
 * limits the transparency spinner to 0–100, the same range the designer gives the track bar. Each
 * UI update pass enables or disables the offset, color and transparency controls from the enable
 * check box, then refreshes the preview unless PreviewMode is set.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	public partial class InnerShadowDialogPage : Dialog
    {
        public InnerShadowDialogPage() : this(false)
        {
        }

        public InnerShadowDialogPage(bool hidePreview)
        {
            InitializeComponent();

			// Only the frame is hidden; mPreview still exists and UpdatePreview still calls it.
			if (hidePreview)
			{
				groupBox4.Visible = false;
			}
		}

		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);

			sync_attribute_InnerShadowTransparencyPercentage.Minimum = 0;
			sync_attribute_InnerShadowTransparencyPercentage.Maximum = 100;
		}


		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible (e);
		}


        protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput (e);
		}


		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput (e);
		}

		protected void UpdatePreview()
		{
			this.mPreview.UpdatePreview();
		}


		protected override void OnUpdateUI(Control e)
		{
			// Skips both the enabling and the preview refresh during a focus-change update.
			if (CommandRouter.InChangedFocusUpdate)
				return; //not enough time for anything

			// The width control is not in this chain, so it stays editable while the check box is
			// cleared.
			sync_attribute_InnerShadowDX.Enabled =
			sync_attribute_InnerShadowDY.Enabled =
			sync_attribute_InnerShadowColor.Enabled =
			sync_attribute_InnerShadowTransparencyPercentage.Enabled =
			this.read_attribute_InnerShadowTransparencyPercentage.Enabled =
				this.sync_attribute_EnableInnerShadow.Checked;

			if (!PreviewMode)
				UpdatePreview();

		}

    }
}
