/*
 * Shows a copy of the capture editor's selected shape inside a property dialog, so dialog settings
 * can be seen before they are applied. The control finds its dialog through the command router,
 * walks up to the root dialog, and takes the editor from that root dialog's caller. Any link in
 * that chain can be null, and then the preview runs without an editor. UpdatePreview builds the
 * preview shape once, refreshes its XML from the editor's selection on every call, then layers the
 * dialog's pending values over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.CssKit.Api;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.X.Drawing;
using TELTATRO.ControlsKit;
using TELTATRO.ControlsKit.Structure;
using TELTATRO.ControlsKit.Structure.Viewport;
using Font=TELTATRO.X.Drawing.Font;
using Color=TELTATRO.X.Drawing.Color;
using Control=System.Windows.Forms.Control;
using Graphics=System.Drawing.Graphics;
using AnchorStyles=System.Windows.Forms.AnchorStyles;
using TELTATRO.CssKit;
using TELTATRO.XmlKit;
using Parser=TELTATRO.CaptureCompilerKit.Parser;
using Value=TELTATRO.CoreKit.Value;
using TELTATRO.AppKit.Attributes;
using TELTATRO.ControlsKit.FormElements;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Shape preview that mirrors the capture editor's selected shape inside a dialog.
	/// </summary>
	public class EditorShapePreviewControl : ShapePreviewControl
	{
		public Dialog Dialog
		{
			get
			{
				return CommandRouter.FindDialog(this);
			}
		}
		
		public Dialog RootDialog
		{
			get
			{
				Dialog d = Dialog;
				if ( d == null )
				{
					return null;
				}
				
				return d.RootDialog;
			}
		}
		
		/// <summary>
		/// Null when the control is not inside a dialog, or when the root dialog was not opened by
		/// a capture editor pane.
		/// </summary>
		public CaptureEditorPaneView CaptureEditorPaneView
		{
			get
			{
				Dialog d = RootDialog;
				if ( d == null )
				{
					return null;
				}
				
				return d.TopCaller as CaptureEditorPaneView;
			}
		}

		public EditorShapePreviewControl()
		{
			SuspendLayout();
			ResumeLayout();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		
		public void UpdatePreview()
		{
			UpdatePreview(null);
		}
		
		/// <summary>
		/// An explicit deftype overrides the selected shape's Type attribute, which itself falls
		/// back to "Rectangle" when absent.
		/// </summary>
		public void UpdatePreview(string deftype)
		{
			CaptureEditorPaneView ed = this.CaptureEditorPaneView;

			if ( ed != null && deftype == null )
			{
				deftype = ed.DialogSelection.PrimaryShape.GetSourceAttributeString("Type", "Rectangle");
			}

			// The shape is created only on the first call. Initial properties are set only when
			// there is no editor, because with an editor the XML source is replaced just below.
			if ( Shape == null && deftype != null )
			{
				SetShapeType(deftype);
				if ( ed == null )
				{
					Shape.SetInitialProperties();
				}
			}
			
			if ( ed != null )
			{
				// A deep clone, so dialog values read into the preview never reach the editor's
				// own shape.
				Shape.XmlSource = ed.DialogSelection.PrimaryShape.XmlSource.CloneNode(true);
				Shape.Shapes.VariableFormatter = ed.Shapes.VariableFormatter;
			}
			
			if ( ed != null )
			{
				Shape.Shapes.LayerCollection = ed.Shapes.LayerCollection;
			}

			if ( Shape != null )
			{
				if ( RootDialog != null )
				{
					// The root dialog's new-property bag is read first and the current dialog's
					// saved values second, so where both set a value the current dialog wins.
					Shape.ReadBag(RootDialog.NewPropertyBag);
					
					// hack
					PropertyBag newSettings = new PropertyBag();
					Dialog.SaveAllToPropertyBag(newSettings);
					Shape.ReadBag(newSettings);
				}
				
				Shape.Normalize(5, 5);
				Shape.Reinit();
			}
		}
	}
}
