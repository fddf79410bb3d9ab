/*
 * A dialog page whose constructor builds the designer layout: a prompt label, a numeric box for a
 * frame's display time and a "seconds" label. Each dialog hook override only forwards to the base
 * Dialog and adds no behaviour.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieEditorKit
{
    public partial class FrameDialogPage : Dialog
    {
        public FrameDialogPage()
        {
            InitializeComponent();
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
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
    }
}
