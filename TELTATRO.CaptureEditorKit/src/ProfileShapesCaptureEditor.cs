/*
 * A capture editor for the shapes of a profile, with printing and backups switched off in the
 * constructor and file open, reload, save, save-as and save-to turned off for embedded use. The
 * top tool strip holds the shape-editing, mode and shape-creation commands, some of them only for
 * one brand. The bottom strip holds an "Image Scale" label, the scale commands and two view
 * toggles. RegistryRoot gives every instance the same fixed key name.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureCompilerKit;

using StringX = TELTATRO.CoreKit.StringExtensions;

namespace TELTATRO.CaptureEditorKit
{
	public class ProfileShapesCaptureEditor : CaptureEditor
	{
        /// <summary>
        /// A constant, so every instance of this editor shares one registry key name.
        /// </summary>
        public override string RegistryRoot
        {
            get
            {
                return "ProfileShapesCaptureEditor";
            }
        }

		public ProfileShapesCaptureEditor()
		{
            this.CanPrint = false;
            this.CanPrintPageSetup = false;
            this.CanPrintPreview = false;
            // The bottom strip is enabled here, which the BuildStandardBottomToolStripItems
            // override below fills.
            this.SupportsBottomToolStrip = true;
            this.SupportsBackupsFolder = false;
			
			this.HelpSystemCSHID = "CSHIDXXX";			
		}

        protected override void InitEmbeddedCapabilities()
        {
            // The base call comes first so the five save and open flags cleared after it win over
            // whatever the base set.
            base.InitEmbeddedCapabilities();

            this.CanOpenFiles = false;
            this.CanReload = false;
            this.CanSaveAs = false;
            this.CanSaveTo = false;
            this.CanSave = false;
        }

        /// <summary>
        /// Commands appear on the strip in the order added, and separators group them; the extra
        /// shape commands are added only for the Lanretor brand.
        /// </summary>
        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            new EditShapePropertiesCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditDeletePointCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditToggleHandModeCommand().AddTo(this, strip);
            new EditSelectModeCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditNewBubbleCommand().AddTo(this, strip);
            new EditNewLoopCommand().AddTo(this, strip);            
            new EditNewArrowCommand().AddTo(this, strip);
            new EditNewPolylineCommand().AddTo(this, strip);
            // The brand-only line command sits between polyline and polygon; for any other brand
            // the strip goes straight from polyline to polygon.
            if (Branding.Name == Brand.Lanretor)
            {
                new MenuNewLineShapeCommand().AddTo(this, strip);
            }
            new EditNewPolygonCommand().AddTo(this, strip);
            new EditNewOvalCommand().AddTo(this, strip);
            // The second brand-only group adds callout, quadrilateral, Xagon and triangle between
            // oval and cursor.
            if (Branding.Name == Brand.Lanretor)
            {
                new MenuNewCalloutShapeCommand().AddTo(this, strip);
                new EditNewQuadrilateralCommand().AddTo(this, strip);
                new EditNewXagonCommand().AddTo(this, strip);
                new EditNewTriangleCommand().AddTo(this, strip);
            }

            new EditNewCursorCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditNewRectangleCommand().AddTo(this, strip);
            new EditNewRectangleTextCommand().AddTo(this, strip);
            new EditNewWithEffectCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditShapeMakeGroupCommand().AddTo(this, strip);
        }

        protected override void BuildStandardBottomToolStripItems(ToolStrip strip)
        {
            // The label is added first so it appears to the left of the scale controls.
            Command.AddLabelTo(strip, "Image Scale: ");

            // The scale commands run left to right: set, decrease, 100, increase, fit width, fit
            // height.
            new ViewScaleSetCommand().AddTo(this, strip);
            new ViewScaleDecreaseCommand().AddTo(this, strip);
            new ViewScale100Command().AddTo(this, strip);
            new ViewScaleIncreaseCommand().AddTo(this, strip);
            new ViewScaleToFitWidthCommand().AddTo(this, strip);
            new ViewScaleToFitHeightCommand().AddTo(this, strip);

            Command.AddSeparatorTo(strip);

            // The separator splits the scale group from the two view toggles for anchor controls
            // and conditions.
            new ViewToggleShowAnchorControlsCommand().AddTo(this, strip);
            new ViewToggleShowConditionsCommand().AddTo(this, strip);
        }
	}
}
