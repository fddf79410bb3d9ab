/*
 * A dialog page with start and sweep angle fields, each from 0 to 360, above a preview control.
 * Each UI update redraws the preview unless the router is in a focus-change update or the dialog
 * is in PreviewMode. OnUpdateUI is the only override here whose body goes beyond calling the base
 * method.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class PieShapeDialogPage : Dialog
    {
        public PieShapeDialogPage()
        {
            InitializeComponent();
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            bool p = PreviewMode;
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control e)
        {
            // Focus-change updates skip the redraw, so moving focus alone does not refresh the
            // preview.
            if (!CommandRouter.InChangedFocusUpdate)
            {
                if (!PreviewMode)
                {
                    mPreview.UpdatePreview();
                }
            }
        }

    }
}
