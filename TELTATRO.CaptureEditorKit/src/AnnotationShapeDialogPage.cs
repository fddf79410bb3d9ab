/*
 * Dialog page for an annotation shape's pointer, corner radius and side length, with a live
 * preview. Outside preview mode it widens the tip ranges on init and refreshes the preview on UI
 * updates. The visible, accept and validate hooks only pass through to the base Dialog.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;
using TELTATRO.XmlFormatKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.ControlsKit;
using TELTATRO.AppKit;

namespace TELTATRO.CaptureEditorKit
{
  public partial class AnnotationShapeDialogPage : Dialog
  {
    public AnnotationShapeDialogPage()
    {
      this.InitializeComponent();
    }

    protected override void OnDialogInit( EventArgs e )
    {
      base.OnDialogInit( e );

      if( !this.PreviewMode )
      {
        // Only an editing instance lets TipX and TipY take -10000 to 10000, negatives included.
        // Preview mode keeps the designer's ranges.
        this.sync_attribute_TipY.Minimum = -10000;
        this.sync_attribute_TipY.Maximum = 10000;

        this.sync_attribute_TipX.Minimum = -10000;
        this.sync_attribute_TipX.Maximum = 10000;
      }
    }

    protected override void OnDialogVisible( EventArgs e )
    {
      base.OnDialogVisible( e );
    }

    protected override void
      OnAcceptInput( EventArgs e )
    {
      base.OnAcceptInput( e );
    }

    protected override void
      OnValidateInput( CancelEventArgs e )
    {
      base.OnValidateInput( e );
    }

    protected override void
      OnUpdateUI( Control e )
    {
      // Skipped while focus is changing, so moving between controls does not redraw the preview.
      if( CommandRouter.InChangedFocusUpdate )
        return;

      if( !this.PreviewMode )
        this.UpdatePreview();
    }

    protected void UpdatePreview()
    {
      mPreview.UpdatePreview();
    }

  }
}
