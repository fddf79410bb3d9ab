/*
 * Sets up the capture editor variant labelled "Embedded". It keeps its settings under its own
 * registry root, turns off printing, print preview and the backups folder, and turns on a bottom
 * tool strip. The two build overrides fill the tool strips with command objects. The top strip
 * gets save, properties, point, group, mode and shape-creation commands, and the bottom strip gets
 * image scaling and view toggles.
 */
#region Using directives

using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.ShapeLayering;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.X.Drawing;

#endregion

namespace TELTATRO.CaptureEditorKit
{
	public class EmbeddedShapesCaptureEditor : CaptureEditor
	{
		public override string RegistryRoot
		{
			get
			{
				return "EmbeddedShapesCaptureEditor";
			}
		}
		
		public override string TypeLabel
		{
			get
			{
				return "Embedded";
			}
		}
		
		/// <summary>
		/// These flags are set after the base constructor has run, so they replace whatever values
		/// the base CaptureEditor gave them.
		/// </summary>
		public EmbeddedShapesCaptureEditor() : base()
		{
			CanPrint						= false;
			CanPrintPreview					= false;
			SupportsBottomToolStrip			= true;
			SupportsBackupsFolder			= false;
			
			HelpSystemCSHID					= "CSHIDXXX";
		}
		
		/// <summary>
		/// The type label comes first, followed by command groups split by separators. The
		/// new-shape commands run from the line, callout and category menus through loops,
		/// polygons, ovals and cursors to rectangles and the other filled shapes.
		/// </summary>
		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			Command.AddLabelTo(strip, TypeLabel);
			
			new FileSaveCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new FilePropertiesCommand().AddTo(this, strip);
			new EditShapePropertiesCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new EditDeletePointCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new EditShapeMakeGroupCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			
			new EditToggleHandModeCommand().AddTo(this, strip);
			new EditSelectModeCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			
			new MenuNewLineShapeCommand().AddTo(this, strip);
			new MenuNewCalloutShapeCommand().AddTo(this, strip);
			new MenuShapeCategoriesCommand().AddTo(this, strip);
			new EditNewLoopCommand().AddTo(this, strip);
			
			new EditNewPolygonCommand().AddTo(this, strip);
			new EditNewOvalCommand().AddTo(this, strip);
			new EditNewCursorCommand().AddTo(this, strip);

			Command.AddSeparatorTo(strip);

			new EditNewRectangleCommand().AddTo(this, strip);
			new EditNewRectangleTextCommand().AddTo(this, strip);
			new EditNewWithEffectCommand().AddTo(this, strip);
			new EditNewTriangleCommand().AddTo(this, strip);
			new EditNewQuadrilateralCommand().AddTo(this, strip);
			new EditNewXagonCommand().AddTo(this, strip);
			new EditNewStarCommand().AddTo(this, strip);
		}
		
		protected override void BuildStandardBottomToolStripItems(ToolStrip strip)
		{
			Command.AddLabelTo(strip, "Image Scale: ");
			new ViewScaleSetCommand().AddTo(this, strip);
			new ViewScaleDecreaseCommand().AddTo(this, strip);
			new ViewScale100Command().AddTo(this, strip);
			new ViewScaleIncreaseCommand().AddTo(this, strip);
			new ViewScaleToFitWidthCommand().AddTo(this, strip);
			new ViewScaleToFitHeightCommand().AddTo(this, strip);
		
			Command.AddSeparatorTo(strip);
			
			new ViewToggleShowAnchorControlsCommand().AddTo(this, strip);
			new ViewToggleShowConditionsCommand().AddTo(this, strip);
			
			// The grid menu, with its own leading separator, is added only for one brand. Other
			// brands get just the scale commands and view toggles.
			if ( Branding.Name == Brand.PreparedWorks )
			{
				Command.AddSeparatorTo(strip);
				new MenuGridCommand().AddTo(this, strip);
			}
		}
	}
}
