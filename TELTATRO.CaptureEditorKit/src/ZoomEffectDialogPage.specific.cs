/*
 * Sets the numeric input ranges once the dialog initializes. It keeps the Options group enabled
 * only while the effect checkbox is checked. It also rebuilds a preview shape from the values
 * being edited. UpdatePreview copies the XML of the calling pane's primary selected shape into the
 * preview, applies RootDialog.NewPropertyBag on top, then normalizes and reinitializes it. It runs
 * when the dialog becomes visible outside preview mode, and after UI updates that name a control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlFormatKit.Conditions;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CssKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.CapturePaletteViewerKit;

namespace TELTATRO.CaptureEditorKit
{
	public partial class ZoomEffectDialogPage : Dialog
	{
		public ZoomEffectDialogPage()
		{
			InitializeComponent();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// In System.Decimal's bits form, 65536 sets scale 1 and the top bit sets the sign. So
			// the zoom factor and both offset factors step by 0.1 over -10 to 10.
			sync_attribute_ZoomEffectFactor.Increment = new decimal(new int[] {1, 0, 0, 65536});
			sync_attribute_ZoomEffectFactor.DecimalPlaces = 1;
			sync_attribute_ZoomEffectFactor.Minimum = new decimal(new int[] {10, 0, 0, -2147483648});
			sync_attribute_ZoomEffectFactor.Maximum = new decimal(new int[] {10, 0, 0, 0});

			sync_attribute_ZoomEffectMoveXFactor.Increment = new decimal(new int[] {1, 0, 0, 65536});
			sync_attribute_ZoomEffectMoveXFactor.DecimalPlaces = 1;
			sync_attribute_ZoomEffectMoveXFactor.Minimum = new decimal(new int[] {10, 0, 0, -2147483648});
			sync_attribute_ZoomEffectMoveXFactor.Maximum = new decimal(new int[] {10, 0, 0, 0});

			sync_attribute_ZoomEffectMoveYFactor.Increment = new decimal(new int[] {1, 0, 0, 65536});
			sync_attribute_ZoomEffectMoveYFactor.DecimalPlaces = 1;
			sync_attribute_ZoomEffectMoveYFactor.Minimum = new decimal(new int[] {10, 0, 0, -2147483648});
			sync_attribute_ZoomEffectMoveYFactor.Maximum = new decimal(new int[] {10, 0, 0, 0});

			// Line width ranges from 0 to 100, shown beside a "pixels" label.
			sync_attribute_ZoomEffectLineWidth.Minimum = new decimal(new int[] {0, 0, 0, 0});
			sync_attribute_ZoomEffectLineWidth.Maximum = new decimal(new int[] {100, 0, 0, 0});
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);

			if(!PreviewMode)
			{
				UpdatePreview();
			}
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
			// This runs before the early return, so the group's enabled state follows the checkbox
			// even on focus-only updates.
			groupBox1.Enabled = sync_attribute_EnableZoomEffect.Checked;

			// Focus changes and updates with no control leave the preview as it is.
			if(CommandRouter.InChangedFocusUpdate || (e == null))
			{
				return;
			}

			UpdatePreview();
		}

		protected void UpdatePreview()
		{
			// The cast throws if the caller is not a CaptureEditorPaneView.
			CaptureEditorPaneView pane = (CaptureEditorPaneView) RootDialog.Caller;

			// Clone the capture object of the node currently beeing edited
			if(mPreview.Shape == null)
			{
				// The shape type is set only on the first call, read from the source's "Type"
				// attribute with "Rectangle" as the fallback.
				mPreview.SetShapeType(pane.DialogSelection.PrimaryShape.GetSourceAttributeString("Type", "Rectangle"));
			}
			// A deep copy keeps preview changes off the node being edited.
			mPreview.Shape.XmlSource = pane.DialogSelection.PrimaryShape.XmlSource.CloneNode(true);
			mPreview.Shape.Shapes.VariableFormatter = pane.Shapes.VariableFormatter;
			// Reading the bag overlays the dialog's pending values before Normalize and Reinit run
			// on the result.
			mPreview.Shape.ReadBag(RootDialog.NewPropertyBag);
			mPreview.Shape.Normalize(5, 5);
			mPreview.Shape.Reinit();
		}

	}
}
