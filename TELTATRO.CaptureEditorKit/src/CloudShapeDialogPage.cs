/*
 * Hosts the cloud shape editing page that InitializeComponent builds, and refreshes its preview
 * when the dialog updates its UI. The refresh is skipped during a focus-change update and while
 * PreviewMode is set; otherwise mPreview redraws as a cloud.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO;
using TELTATRO.CaptureControllerKit;
using TELTATRO.ControlsKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.Specialized;
using TELTATRO.Collections;
using TELTATRO.AppKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.XmlFormatKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Dialog page for editing a cloud shape.
	/// </summary>
    public partial class CloudShapeDialogPage : Dialog
	{
        public CloudShapeDialogPage()
		{
			InitializeComponent();
		}
        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            bool previewMode = PreviewMode;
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
            base.OnValidateInput(e);
        }
        protected override void OnUpdateUI(System.Windows.Forms.Control e)
        {
            if (CommandRouter.InChangedFocusUpdate)
            {
                return;
            }
            if (!PreviewMode)
            {
                // The redraw runs on UI updates rather than only on accept, so edits to the tip
                // and coordinate fields show before the dialog closes.
                mPreview.UpdatePreview("Cloud");
            }
        }
    }
}
