/*
 * Handles the view's zoom and object-properties commands and builds the properties dialog for the
 * current selection. Each command handler runs in two phases. When cc.InUpdate is true it only
 * reports its enabled state, caption, value or item list; otherwise it carries out the action.
 * OnEditPropertiesCommand creates the dialog and calls the virtual LoadPropertiesDialog, which
 * forwards to the internal overload; that overload picks pages by the selection's shape type and
 * brand. SetSourceImage gives an image-format page either the view's Image or a bitmap painted
 * from the background shape.
 */
using System;
using TELTATRO.AppKit;
using System.Drawing;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlTextApi;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureControllerKit;
using System.Windows.Forms;
using TELTATRO.CommonDialogsKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.ControlsKit;


namespace TELTATRO.CaptureEditorKit
{
	public partial class CaptureEditorPaneView : PaneView, IShapeView,
		ICaptureEditorView
	{
		/// <summary>
		/// Zoom combo handler. In the update phase it shows the current scale as a percentage and,
		/// when asked, fills in the preset list. In the execute phase it parses the typed or picked
		/// text and applies it only if it is a percent value.
		/// </summary>
		protected bool OnViewScaleSetCommand( CommandContext cc )
		{
			if( cc.InUpdate ) {
				cc.Enabled = true;
				// Math.Round rounds halves to even, so a preset can display differently from its
				// list text: mScale 0.375 gives 37.5, shown as "38%", and 0.125 gives 12.5, shown
				// as "12%".
				cc.Value = String.Format( "{0}%", Math.Round( mScale * 100f ) );
				// The preset list is built only when the caller requests new items, not on every
				// update pass.
				if( cc.LoadNewItems ) {
					DialogItemList itemList = new DialogItemList();
					itemList.Add( new DialogItem( "12.5%" ) );
					itemList.Add( new DialogItem( "25%" ) );
					itemList.Add( new DialogItem( "37.5%" ) );
					itemList.Add( new DialogItem( "50%" ) );
					itemList.Add( new DialogItem( "62.5%" ) );
					itemList.Add( new DialogItem( "75%" ) );
					itemList.Add( new DialogItem( "87.5%" ) );
					itemList.Add( new DialogItem( "100%" ) );
					itemList.Add( new DialogItem( "200%" ) );
					itemList.Add( new DialogItem( "300%" ) );
					itemList.Add( new DialogItem( "400%" ) );
					itemList.Add( new DialogItem( "500%" ) );
					itemList.Add( new DialogItem( "600%" ) );
					itemList.Add( new DialogItem( "700%" ) );
					itemList.Add( new DialogItem( "800%" ) );
					itemList.Add( new DialogItem( "900%" ) );
					itemList.Add( new DialogItem( "1000%" ) );
					itemList.Add( new DialogItem( "1100%" ) );
					itemList.Add( new DialogItem( "1200%" ) );
					itemList.Add( new DialogItem( "1300%" ) );
					itemList.Add( new DialogItem( "1400%" ) );
					itemList.Add( new DialogItem( "1500%" ) );
					itemList.Add( new DialogItem( "1600%" ) );

					// For a toolbar combo box, auto-size is turned off and the width is fixed at
					// 60 pixels, so the box does not resize to fit its entries.
					cc.Items = itemList;
					if( cc.Sender is ToolStripComboBox ) {
						((ToolStripComboBox)cc.Sender).AutoSize = false;
						((ToolStripComboBox)cc.Sender).Width = 60;
					}
				}
			} else {
				// Execute phase. cc.Argument is parsed as a Value. Text that is not a percentage,
				// such as "abc" or a bare "2", is ignored and the scale stays the same.
				Value val = new Value( cc.Argument );

				if( val.IsPercent ) {
					// The percentage is converted to a scale factor before it is applied: "200%"
					// gives 200 / 100 = 2.0, and "12.5%" gives 0.125.
					SetScale( (float)(val.NumberValue / 100f) );
				}
			}
			// Both phases report the command as handled, even when the argument was rejected.
			return true;
		}

		/// <summary>
		/// Label variant of the zoom display. Unlike the combo value, the caption is not rounded:
		/// mScale 0.375 shows "37.5%", and a scale of 1/3 shows the float's full decimal text.
		/// Nothing happens outside the update phase.
		/// </summary>
		protected bool OnLabelZoomFactorCommand( CommandContext cc )
		{
			if( cc.InUpdate ) {
				cc.Enabled = true;
				cc.Caption = String.Format( "{0}%", mScale * 100f );
			}
			return true;
		}

		/// <summary>
		/// Called by the properties loader for most shape types. Because it is virtual, a derived
		/// view can replace or drop the blur page.
		/// </summary>
		protected virtual void AddBlurEffectDialogPage( PropertiesDialog dialog )
		{
			dialog.AddPage( new BlurEffectDialogPage() );
		}

		/// <summary>
		/// Called only for flow-chart shapes and rectangles. It is virtual, like the blur hook.
		/// </summary>
		protected virtual void AddZoomEffectDialogPage( PropertiesDialog dialog )
		{
			dialog.AddPage( new ZoomEffectDialogPage() );
		}
		
		/// <summary>
		/// Opens the object properties dialog. Under the MediaSite brand the command is hidden and
		/// disabled, and executing it does nothing. Otherwise it is enabled only when the mouse
		/// mode is not Pan and the selection reports that it can run properties.
		/// </summary>
		protected bool OnEditPropertiesCommand( CommandContext cc )
		{
			if( cc.InUpdate ) {
				if( Branding.Name == Brand.MediaSite ) {
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				cc.Enabled = mMode != MouseMode.Pan && Selection.CanRunProperties;
			} else {
				if( Branding.Name == Brand.MediaSite ) {
					return true;
				}
				// The using block disposes the dialog after Run returns.
				using( PropertiesDialog dialog = new PropertiesDialog() ) {
					dialog.InitLocalizedStrings();
					// These are defaults set before the loader runs. Most shape branches overwrite
					// HelpSystemCSHID. Multi-selection, Animation and Group do not, so they keep
					// "Object_Properties_Dialog".
					dialog.Text = "Object Properties";
					dialog.HelpSystemCSHID = "Object_Properties_Dialog";
					// The property bag wraps the current Selection, and the pages added below edit
					// it.
					dialog.PropertyBag = new LazyPropertyBag( Selection );
					LoadPropertiesDialog( dialog );
					// The language page is added after every page the loader adds, including the
					// connections and hyperlink pages.
					if( Selection.SupportsText ) {
						dialog.AddPage( new CommonXmlLanguageDialogPage() );
					}

					// The title names the primary shape only when the selection has a single,
					// non-null shape type. A mixed selection yields a MultiplePropertyValue and
					// keeps the generic title.
					if( !(Selection.ShapeType is MultiplePropertyValue) && Selection.ShapeType != null ) {
						string title = String.Format( "{0} Properties", Selection.PrimaryShape.PrettyName );
						dialog.Text = title;
					}

					// Both fields are recorded from mSelection after all pages are added and
					// immediately before the dialog runs.
					mDialogSelection = mSelection;
					mDialogPropertyHolder = mSelection;
					dialog.Run( this );
				}
			}
			return true;
		}

		/// <summary>
		/// Virtual entry point used by OnEditPropertiesCommand. The default passes the view's
		/// current Selection to the internal overload.
		/// </summary>
		protected virtual void LoadPropertiesDialog( PropertiesDialog dialog )
		{
			LoadPropertiesDialog( dialog, Selection );
		}

		/// <summary>
		/// Adds pages in a fixed order that depends on the selection's shape type; the first
		/// matching branch wins. Nearly every branch ends with the condition-tags page. A shape
		/// type that matches no branch gets no shape pages and no condition-tags page, only the
		/// optional connections and hyperlink pages at the end.
		/// </summary>
		internal void LoadPropertiesDialog( PropertiesDialog dialog, Selection selection )
		{
			SelectConditionTagsDialogPage selPage = GetSelectConditionTagsDialogPage();
			// The inner-appearance page is allowed only under the CaptureEditor brand. It is also
			// withheld when a primary shape exists but does not support an inner path. A null
			// primary shape leaves the flag as the brand decided.
			bool supportsFlowChartAppearance = Branding.Name == Brand.CaptureEditor;
			if( selection.PrimaryShape != null && !selection.PrimaryShape.SupportsInnerPath )
				supportsFlowChartAppearance = false;

			// A selection of differing shape types gets only the multi-selection page and the
			// condition-tags page.
			if( selection.ShapeType is MultiplePropertyValue ) {
				dialog.AddPage( new MultiSelectionDialogPage() );
				dialog.AddPage( selPage );
			} else if( selection.PrimaryShape is FlowChartShape ) {
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddZoomEffectDialogPage( dialog );
				AddBlurEffectDialogPage( dialog );

				// The shape type's text is passed to the rectangle page. This requires a non-null
				// ShapeType, which holds whenever a string comparison or the flow-chart check
				// matched.
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Annotation" ) ) {
				dialog.AddPage( new AnnotationShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddBlurEffectDialogPage( dialog );

				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Bubble" ) ) {
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddBlurEffectDialogPage( dialog );

				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( new BubbleShapeDialogPage() );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Bubble_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Arrow" ) ) {
				dialog.AddPage( new ArrowShapeDialogPage() );
				dialog.AddPage( new ArrowShapeColorsDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddBlurEffectDialogPage( dialog );

				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Arrow_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "SplitArrow" ) ) {
				dialog.AddPage( new SplitArrowShapeDialogPage() );
				dialog.AddPage( new ArrowShapeColorsDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );

				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Loop" ) ) {
				dialog.AddPage( new LoopShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddBlurEffectDialogPage( dialog );

				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Loop_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Animation" ) ) {
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
			} else if( Value.EqualStringValue( selection.ShapeType, "Group" ) ) {
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
			} else if( Value.EqualStringValue( selection.ShapeType, "Rectangle" ) ) {
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddZoomEffectDialogPage( dialog );
				AddBlurEffectDialogPage( dialog );

				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Rectangle_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Button" ) ) {
				dialog.AddPage( new ButtonDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( new MouseHoverDialogPage( "Hover" ), "Mouse Hover", "Mouse Hover" );
				dialog.AddPage( new MouseHoverDialogPage( "Pressed" ), "Mouse Pressed", "Mouse Pressed" );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Button_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "InputBox" ) ) {
				dialog.AddPage( new InputBoxDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Input_Box_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "TypingBox" ) ) {
				dialog.AddPage( new TypingBoxDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new TextDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Typing_Box_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Oval" ) ) {
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Oval_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType , "SemiOval" ) ) {
				dialog.AddPage( new SemiOvalShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Oval_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType , "Pie" ) ) {
				dialog.AddPage( new PieShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Oval_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Quadrilateral" ) ) {
				dialog.AddPage( new QuadrilateralShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Xagon" ) ) {
				dialog.AddPage( new XagonShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Triangle" ) ) {
				dialog.AddPage( new TriangleShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "ArrowBox" ) ) {
				dialog.AddPage( new ArrowBoxShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Cloud" ) ) {
				dialog.AddPage( new CloudShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Star" ) ) {
				dialog.AddPage( new StarShapeDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "CSHIDXXX";
			} else if( Value.EqualStringValue( selection.ShapeType, "Cursor" ) ) {
				dialog.AddPage( new CursorDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Cursor_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Polygon" ) ) {
				dialog.AddPage( new AppearanceDialogPage() );
				if( supportsFlowChartAppearance )
					dialog.AddPage( new AppearanceInnerDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( new TextFontDialogPage() );
				dialog.AddPage( new TextRichDialogPage() );
				AddBlurEffectDialogPage( dialog );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Polygon_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Polyline" ) ) {
				dialog.AddPage( new ArrowDialogPage() );
				dialog.AddPage( new AppearanceDialogPage() );
				dialog.AddPage( new ShadowDialogPage() );
				if( Branding.Name == Brand.CaptureEditor )
					dialog.AddPage( new LineDecorationsDialogPage() );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Polyline_Properties_Dialog";
			} else if( Value.EqualStringValue( selection.ShapeType, "Image" ) ) {
				dialog.AddPage( new ImageShapeDialogPage() );
				dialog.AddPage( new EdgeEffectsDialogPage() );
				dialog.AddPage( new RectangleShapeDialogPage( selection.ShapeType.ToString() ) );
				dialog.AddPage( new ShadowDialogPage() );
				dialog.AddPage( selPage );
				dialog.HelpSystemCSHID = "Image_Properties_Dialog";
			}
			
			// The connections page is added after the type-specific pages, and only when
			// connectors are supported. The `is string` test excludes mixed and null shape types
			// before PrimaryShape is used.
			if( SupportsConnectors ) {
				if( selection.ShapeType is string && selection.PrimaryShape.IsConnectorSourceCandidate )
					dialog.AddPage( new ConnectionsDialogPage() );
			}

			// Only under the CaptureEditor brand does a single-type selection whose primary shape
			// has a fill path get the hyperlink page.
			if( Branding.Name == Brand.CaptureEditor ) {
				if( selection.ShapeType is string && selection.PrimaryShape.FillPath != null ) {
					dialog.AddPage( new HyperlinkDialogPage() );
				}
			}
		}
		
		/// <summary>
		/// Gives an image-format page its source image. The view's Image is preferred. Failing
		/// that, the background shape is painted into a new bitmap the size of the display
		/// rectangle. If neither exists, the page is left unchanged.
		/// </summary>
		private void SetSourceImage( ImageFormatDialogPage page )
		{
			if( Image != null ) {
				page.SourceImage = Image;
			} else if( BackgroundShape != null ) {
				Bitmap image = null;
				try {
					Rectangle r = this.DisplayRectangle;
					image = new Bitmap( r.Width, DisplayRectangle.Height );
					using( Graphics graphics = Graphics.FromImage( image ) ) {
						// The Graphics object is disposed before the bitmap is handed to the page,
						// so the drawing is complete when the page receives it.
						PaintBackground( new DrawContext( graphics ) );
					}
					page.SourceImage = image;
					// Only the rendered bitmap is flagged as owned by the page; the view's own
					// Image in the first branch is passed without the flag.
					page.OwnsSourceImage = true;
				} catch {
					// If creating or painting the bitmap fails, for example because the display
					// rectangle has zero width or height, the partial bitmap is disposed and the
					// exception is rethrown to the caller.
					if( image != null )
						image.Dispose();
					throw;
				}
			}
		}
	}
}
