/*
 * Declares the capture editor's edit commands as Command subclasses, each tagged with
 * EditCommandGroup, that describe only how they appear: a menu title, a tooltip and, for most, an
 * image read from resources under a literal key. The three split-button commands (Effect, Basic
 * Shape, Action Shape) also make their own tool strip item. In PostInit they preset the command
 * the button's face runs and fill its drop-down with other commands from this file, bound to the
 * router's first responder. The two hyperlink commands appear as combo boxes 200 wide instead of
 * buttons and carry no image.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's edit commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Speech bubble draw command. Like most draw commands here it only names, describes and
	/// pictures the mode, and none of the three split-button lists below includes it.
	/// </summary>
	[EditCommandGroup]
	public class EditNewBubbleCommand : Command
	{
		public override string MenuTitle => "Bubble";
		public override string ToolTipText => "Draw a speech bubble";
		/// <summary>
		/// Expression-bodied, so every read of Image calls LoadImage again. The key is a literal,
		/// not built from the class name: renaming the class keeps the old key, and renaming the
		/// resource needs this string changed too. The same holds for every Image below.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewBubbleCommand.Image");
	}

	/// <summary>
	/// Annotation draw command; it is not placed in any of the split-button lists in this file.
	/// </summary>
	[EditCommandGroup]
	public class EditNewAnnotationCommand : Command
	{
		public override string MenuTitle => "Annotation";
		public override string ToolTipText => "Draw an annotation";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewAnnotationCommand.Image");
	}

	/// <summary>
	/// Loop draw command, for drawing around an area; it is absent from the split-button lists.
	/// </summary>
	[EditCommandGroup]
	public class EditNewLoopCommand : Command
	{
		public override string MenuTitle => "Loop";
		public override string ToolTipText => "Draw a loop around an area";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewLoopCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewArrowCommand : Command
	{
		public override string MenuTitle => "Arrow";
		public override string ToolTipText => "Draw an arrow";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewArrowCommand.Image");
	}

	/// <summary>
	/// Its tooltip describes two heads, which sets it apart from the single-headed
	/// EditNewArrowCommand above.
	/// </summary>
	[EditCommandGroup]
	public class EditNewSplitArrowCommand : Command
	{
		public override string MenuTitle => "Split Arrow";
		public override string ToolTipText => "Draw an arrow with two heads";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewSplitArrowCommand.Image");
	}

	/// <summary>
	/// Button draw command. It is the preset face of the Action Shape split button and the first
	/// entry of its list, so a click on that button's face draws a button until another entry is
	/// chosen.
	/// </summary>
	[EditCommandGroup]
	public class EditNewButtonCommand : Command
	{
		public override string MenuTitle => "Button";
		public override string ToolTipText => "Draw a button";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewButtonCommand.Image");
	}

	/// <summary>
	/// Second entry of the Action Shape list, right after Button.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRolloverCaptionCommand : Command
	{
		public override string MenuTitle => "Rollover Caption";
		public override string ToolTipText => "Draw a caption shown while the mouse is over an area";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRolloverCaptionCommand.Image");
	}

	/// <summary>
	/// Hint caption, added last in the Action Shape list after the failure caption. The list order
	/// there is input box, success, failure, hint, not the order of the classes here.
	/// </summary>
	[EditCommandGroup]
	public class EditNewInputHintCaptionCommand : Command
	{
		public override string MenuTitle => "Hint Caption";
		public override string ToolTipText => "Draw the hint caption of an input";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewInputHintCaptionCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewInputSuccessCaptionCommand : Command
	{
		public override string MenuTitle => "Success Caption";
		public override string ToolTipText => "Draw the caption shown after a right input";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewInputSuccessCaptionCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewInputFailureCaptionCommand : Command
	{
		public override string MenuTitle => "Failure Caption";
		public override string ToolTipText => "Draw the caption shown after a wrong input";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewInputFailureCaptionCommand.Image");
	}

	/// <summary>
	/// Input box: the first entry after the separator in the Action Shape list, heading the input
	/// section that the three caption commands follow.
	/// </summary>
	[EditCommandGroup]
	public class EditNewInputBoxCommand : Command
	{
		public override string MenuTitle => "Input Box";
		public override string ToolTipText => "Draw a box the viewer types into";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewInputBoxCommand.Image");
	}

	/// <summary>
	/// Typing box: third and last entry of the first section of the Action Shape list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewTypingBoxCommand : Command
	{
		public override string MenuTitle => "Typing Box";
		public override string ToolTipText => "Draw a box that types its text";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewTypingBoxCommand.Image");
	}

	/// <summary>
	/// Cursor draw command, the only entry after the second separator in the Basic Shape list.
	/// EditNewCursorFromFileCommand below inserts a cursor from a file instead.
	/// </summary>
	[EditCommandGroup]
	public class EditNewCursorCommand : Command
	{
		public override string MenuTitle => "Cursor";
		public override string ToolTipText => "Draw a mouse cursor";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewCursorCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewAnimationCommand : Command
	{
		public override string MenuTitle => "Animation";
		public override string ToolTipText => "Draw an animation";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewAnimationCommand.Image");
	}

	/// <summary>
	/// Oval: second entry of the Basic Shape list, after Rectangle.
	/// </summary>
	[EditCommandGroup]
	public class EditNewOvalCommand : Command
	{
		public override string MenuTitle => "Oval";
		public override string ToolTipText => "Draw an oval";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewOvalCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewQuadrilateralCommand : Command
	{
		public override string MenuTitle => "Quadrilateral";
		public override string ToolTipText => "Draw a quadrilateral";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewQuadrilateralCommand.Image");
	}

	/// <summary>
	/// Regular polygon, titled 'Polygon (n sides)' to set it apart from EditNewPolygonCommand,
	/// titled 'Polygon', which is drawn point by point. In the Basic Shape list Polygon is third
	/// and this one sixth.
	/// </summary>
	[EditCommandGroup]
	public class EditNewXagonCommand : Command
	{
		public override string MenuTitle => "Polygon (n sides)";
		public override string ToolTipText => "Draw a regular polygon";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewXagonCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewTriangleCommand : Command
	{
		public override string MenuTitle => "Triangle";
		public override string ToolTipText => "Draw a triangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewTriangleCommand.Image");
	}

	/// <summary>
	/// Arrow box, a box in the form of an arrow rather than a line. It is eighth in the Basic Shape
	/// list, before Cloud ends the first section.
	/// </summary>
	[EditCommandGroup]
	public class EditNewArrowBoxCommand : Command
	{
		public override string MenuTitle => "Arrow Box";
		public override string ToolTipText => "Draw a box shaped as an arrow";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewArrowBoxCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewCloudCommand : Command
	{
		public override string MenuTitle => "Cloud";
		public override string ToolTipText => "Draw a cloud";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewCloudCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewStarCommand : Command
	{
		public override string MenuTitle => "Star";
		public override string ToolTipText => "Draw a star";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewStarCommand.Image");
	}

	/// <summary>
	/// Closed polygon drawn point by point, third in the Basic Shape list; compare
	/// EditNewXagonCommand above.
	/// </summary>
	[EditCommandGroup]
	public class EditNewPolygonCommand : Command
	{
		public override string MenuTitle => "Polygon";
		public override string ToolTipText => "Draw a closed polygon point by point";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolygonCommand.Image");
	}

	/// <summary>
	/// Open polyline drawn point by point; second in the line section of the Basic Shape list,
	/// after Line.
	/// </summary>
	[EditCommandGroup]
	public class EditNewPolylineCommand : Command
	{
		public override string MenuTitle => "Polyline";
		public override string ToolTipText => "Draw a line point by point";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineCommand.Image");
	}

	/// <summary>
	/// Curved, right-angle, symbol and dashed lines follow Polyline in that order in the line
	/// section of the Basic Shape list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewPolylineCurvedCommand : Command
	{
		public override string MenuTitle => "Curved Line";
		public override string ToolTipText => "Draw a curved line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineCurvedCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineRightAngleCommand : Command
	{
		public override string MenuTitle => "Right-Angle Line";
		public override string ToolTipText => "Draw a line of right angles";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineRightAngleCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineWithSymbolsCommand : Command
	{
		public override string MenuTitle => "Line with Symbols";
		public override string ToolTipText => "Draw a line decorated with symbols";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineWithSymbolsCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineWithDashPatternCommand : Command
	{
		public override string MenuTitle => "Dashed Line";
		public override string ToolTipText => "Draw a dashed line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineWithDashPatternCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineZigZagCommand : Command
	{
		public override string MenuTitle => "Zigzag Line";
		public override string ToolTipText => "Draw a zigzag line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineZigZagCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineWaveCommand : Command
	{
		public override string MenuTitle => "Wave Line";
		public override string ToolTipText => "Draw a wavy line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineWaveCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewPolylineSpiralCommand : Command
	{
		public override string MenuTitle => "Spiral Line";
		public override string ToolTipText => "Draw a spiral line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewPolylineSpiralCommand.Image");
	}

	/// <summary>
	/// Straight line: the first entry after the first separator of the Basic Shape list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewLineCommand : Command
	{
		public override string MenuTitle => "Line";
		public override string ToolTipText => "Draw a straight line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewLineCommand.Image");
	}

	/// <summary>
	/// Rectangle: the preset face of the Basic Shape split button and the first entry of its list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRectangleCommand : Command
	{
		public override string MenuTitle => "Rectangle";
		public override string ToolTipText => "Draw a rectangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewRectangleTextCommand : Command
	{
		public override string MenuTitle => "Text Box";
		public override string ToolTipText => "Draw a rectangle with text";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleTextCommand.Image");
	}

	/// <summary>
	/// Blurred area: third in the Effect list, after Shaded and Gray.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRectangleBlurredCommand : Command
	{
		public override string MenuTitle => "Blurred Area";
		public override string ToolTipText => "Blur the area of a rectangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleBlurredCommand.Image");
	}

	/// <summary>
	/// Titled 'Blur Outside'. By its tooltip it blurs everything but the rectangle, the reverse of
	/// EditNewRectangleBlurredCommand above. It is fourth in the Effect list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRectangleBlurredInsideCommand : Command
	{
		public override string MenuTitle => "Blur Outside";
		public override string ToolTipText => "Blur everything but the area of a rectangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleBlurredInsideCommand.Image");
	}

	/// <summary>
	/// Shaded area: the preset face of the Effect split button and first in its list. By their
	/// tooltips, Shaded and Gray act on everything outside the rectangle, while Blurred Area and
	/// Zoomed Area act on its inside.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRectangleShadedCommand : Command
	{
		public override string MenuTitle => "Shaded Area";
		public override string ToolTipText => "Shade everything but the area of a rectangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleShadedCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewRectangleGrayScaledCommand : Command
	{
		public override string MenuTitle => "Gray Area";
		public override string ToolTipText => "Show everything but the area of a rectangle in gray";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleGrayScaledCommand.Image");
	}

	/// <summary>
	/// Zoomed area: fifth and last entry of the Effect list.
	/// </summary>
	[EditCommandGroup]
	public class EditNewRectangleZoomedCommand : Command
	{
		public override string MenuTitle => "Zoomed Area";
		public override string ToolTipText => "Show the area of a rectangle magnified";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewRectangleZoomedCommand.Image");
	}

	/// <summary>
	/// Image insert command; unlike the draw commands it takes its content from a file.
	/// </summary>
	[EditCommandGroup]
	public class EditNewImageCommand : Command
	{
		public override string MenuTitle => "Image...";
		public override string ToolTipText => "Insert an image from a file";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewImageCommand.Image");
	}

	[EditCommandGroup]
	public class EditNewCursorFromFileCommand : Command
	{
		public override string MenuTitle => "Cursor from File...";
		public override string ToolTipText => "Insert a cursor from a file";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewCursorFromFileCommand.Image");
	}

	/// <summary>
	/// Generic draw command for a shape type given by argument. It has no Image override, so it
	/// shows whatever image the base Command supplies.
	/// </summary>
	[EditCommandGroup]
	public class EditNewShapeCommand : Command
	{
		/// <summary>
		/// Leaves DefaultArgument as the base class sets it.
		/// </summary>
		public EditNewShapeCommand() { }
		/// <summary>
		/// Stores arg as DefaultArgument, so one class can stand for several shape types; the menu
		/// title stays 'Shape' whatever arg is.
		/// </summary>
		public EditNewShapeCommand(string arg) { DefaultArgument = arg; }
		public override string MenuTitle => "Shape";
		public override string ToolTipText => "Draw a shape of this type";
	}

	/// <summary>
	/// Effect split button grouping the five rectangle effect commands. Its title, tooltip and
	/// image belong to the button itself, not to any entry.
	/// </summary>
	[EditCommandGroup]
	public class EditNewWithEffectCommand : Command
	{
		public override string MenuTitle => "Effect";
		public override string ToolTipText => "Draw an effect rectangle";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewWithEffectCommand.Image");

		// A split button: its face runs the last chosen entry, its arrow opens the list.
		protected override ToolStripItem CreateToolStripItem(ToolStrip menu) { return new SelectCommandToolStripDropDownButton(); }

		/// <summary>
		/// Receives the item that was created for this command, presets the face command and builds
		/// the list of effect commands.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// A type test rather than a cast, so an item of another type still gets base setup
			// and, if it has a drop-down, the list.
			if (item is SelectCommandToolStripDropDownButton)
				((SelectCommandToolStripDropDownButton)item).Command = new EditNewRectangleShadedCommand();
			// When the item has no drop-down there is no list to fill, and only the preset face,
			// if any, remains.
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			// Entries are bound to the router's first responder as it stands while PostInit runs,
			// read once here. Each AddTo below appends one entry, so call order is list order.
			IResponder r = Router.FirstResponder;
			// Shaded leads the list and is also the preset face, though as an instance separate
			// from the one set above.
			new EditNewRectangleShadedCommand().AddTo(r, d);
			new EditNewRectangleGrayScaledCommand().AddTo(r, d);
			new EditNewRectangleBlurredCommand().AddTo(r, d);
			new EditNewRectangleBlurredInsideCommand().AddTo(r, d);
			// Zoomed closes the list; a new effect command needs its own AddTo here to appear in
			// it.
			new EditNewRectangleZoomedCommand().AddTo(r, d);
		}
	}

	[EditCommandGroup]
	public class EditNewBasicCommand : Command
	{
		public override string MenuTitle => "Basic Shape";
		public override string ToolTipText => "Draw a basic shape or line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewBasicCommand.Image");

		// A split button: its face runs the last chosen entry, its arrow opens the list.
		protected override ToolStripItem CreateToolStripItem(ToolStrip menu) { return new SelectCommandToolStripDropDownButton(); }

		/// <summary>
		/// Same pattern as the Effect button: preset the face, then fill the list if the item has a
		/// drop-down.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// The preset face is Rectangle, a fresh instance apart from the list entry added
			// below.
			if (item is SelectCommandToolStripDropDownButton)
				((SelectCommandToolStripDropDownButton)item).Command = new EditNewRectangleCommand();
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			// Bound once to the first responder at build time, as in the other two split buttons.
			IResponder r = Router.FirstResponder;
			// First section: the nine closed shapes, from Rectangle to Cloud.
			new EditNewRectangleCommand().AddTo(r, d);
			new EditNewOvalCommand().AddTo(r, d);
			new EditNewPolygonCommand().AddTo(r, d);
			new EditNewTriangleCommand().AddTo(r, d);
			new EditNewQuadrilateralCommand().AddTo(r, d);
			new EditNewXagonCommand().AddTo(r, d);
			new EditNewStarCommand().AddTo(r, d);
			new EditNewArrowBoxCommand().AddTo(r, d);
			new EditNewCloudCommand().AddTo(r, d);
			// The two separators split the list into closed shapes, lines and the cursor.
			AddSeparatorTo(d);
			// Second section: the six line commands, from Line to Dashed Line.
			new EditNewLineCommand().AddTo(r, d);
			new EditNewPolylineCommand().AddTo(r, d);
			new EditNewPolylineCurvedCommand().AddTo(r, d);
			new EditNewPolylineRightAngleCommand().AddTo(r, d);
			new EditNewPolylineWithSymbolsCommand().AddTo(r, d);
			new EditNewPolylineWithDashPatternCommand().AddTo(r, d);
			AddSeparatorTo(d);
			// The third section holds only the cursor.
			new EditNewCursorCommand().AddTo(r, d);
		}
	}

	[EditCommandGroup]
	public class EditNewActionShapeCommand : Command
	{
		public override string MenuTitle => "Action Shape";
		public override string ToolTipText => "Draw a shape the viewer acts on";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditNewActionShapeCommand.Image");

		// A split button: its face runs the last chosen entry, its arrow opens the list.
		protected override ToolStripItem CreateToolStripItem(ToolStrip menu) { return new SelectCommandToolStripDropDownButton(); }

		/// <summary>
		/// Action Shape split button: the face is preset to Button, and the list holds three
		/// display shapes and, after a separator, four input shapes.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			if (item is SelectCommandToolStripDropDownButton)
				((SelectCommandToolStripDropDownButton)item).Command = new EditNewButtonCommand();
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditNewButtonCommand().AddTo(r, d);
			new EditNewRolloverCaptionCommand().AddTo(r, d);
			new EditNewTypingBoxCommand().AddTo(r, d);
			// Divides the shapes shown to the viewer from the input box and its three captions.
			AddSeparatorTo(d);
			// Input box first, then its success, failure and hint captions.
			new EditNewInputBoxCommand().AddTo(r, d);
			new EditNewInputSuccessCaptionCommand().AddTo(r, d);
			new EditNewInputFailureCaptionCommand().AddTo(r, d);
			new EditNewInputHintCaptionCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Adds a rollover caption to the selected area, whereas EditPickRolloverCaptionCommand below
	/// picks an existing caption for it.
	/// </summary>
	[EditCommandGroup]
	public class EditAddRolloverCaptionCommand : Command
	{
		public override string MenuTitle => "Add Rollover Caption";
		public override string ToolTipText => "Add a rollover caption to the selected area";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditAddRolloverCaptionCommand.Image");
	}

	[EditCommandGroup]
	public class EditPickRolloverCaptionCommand : Command
	{
		public override string MenuTitle => "Pick Rollover Caption";
		public override string ToolTipText => "Pick the caption that the selected area shows";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditPickRolloverCaptionCommand.Image");
	}

	/// <summary>
	/// Adds the selected shape to the current palette; this class itself holds no reference to any
	/// palette.
	/// </summary>
	[EditCommandGroup]
	public class EditAddToPaletteCommand : Command
	{
		public override string MenuTitle => "Add to Palette";
		public override string ToolTipText => "Add the selected shape to the current palette";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditAddToPaletteCommand.Image");
	}

	/// <summary>
	/// Trajectory edit mode for the path the selected shape moves along;
	/// EditShapeResetTrajectoryCommand below makes the path straight again.
	/// </summary>
	[EditCommandGroup]
	public class EditAnimationTrajectoryModeCommand : Command
	{
		public override string MenuTitle => "Edit Trajectory";
		public override string ToolTipText => "Edit the path the selected shape moves along";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditAnimationTrajectoryModeCommand.Image");
	}

	[EditCommandGroup]
	public class EditApplySelectedGradientCommand : Command
	{
		public override string MenuTitle => "Apply Gradient";
		public override string ToolTipText => "Fill the selection with the gradient selected in the palette";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditApplySelectedGradientCommand.Image");
	}

	/// <summary>
	/// The three connector commands set how a connector runs: curved, right-angle or straight.
	/// </summary>
	[EditCommandGroup]
	public class EditConnectorSetCurveTypeCommand : Command
	{
		public override string MenuTitle => "Curved Connector";
		public override string ToolTipText => "Make the connector curved";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditConnectorSetCurveTypeCommand.Image");
	}

	[EditCommandGroup]
	public class EditConnectorSetRightAngleTypeCommand : Command
	{
		public override string MenuTitle => "Right-Angle Connector";
		public override string ToolTipText => "Make the connector run in right angles";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditConnectorSetRightAngleTypeCommand.Image");
	}

	[EditCommandGroup]
	public class EditConnectorSetStraightTypeCommand : Command
	{
		public override string MenuTitle => "Straight Connector";
		public override string ToolTipText => "Make the connector straight";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditConnectorSetStraightTypeCommand.Image");
	}

	/// <summary>
	/// Deletes every point whose removal leaves the line unchanged, whereas EditDeletePointCommand
	/// below deletes only the selected point.
	/// </summary>
	[EditCommandGroup]
	public class EditDeleteExtraPointsCommand : Command
	{
		public override string MenuTitle => "Delete Extra Points";
		public override string ToolTipText => "Delete the points that do not change the line";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDeleteExtraPointsCommand.Image");
	}

	[EditCommandGroup]
	public class EditDeletePointCommand : Command
	{
		public override string MenuTitle => "Delete Point";
		public override string ToolTipText => "Delete the selected point";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDeletePointCommand.Image");
	}

	/// <summary>
	/// Resets the crop area so that, by its tooltip, nothing is cropped away.
	/// </summary>
	[EditCommandGroup]
	public class EditMaximizeCropRectangleCommand : Command
	{
		public override string MenuTitle => "Maximize Crop Area";
		public override string ToolTipText => "Crop nothing away";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditMaximizeCropRectangleCommand.Image");
	}

	[EditCommandGroup]
	public class EditRenameCommand : Command
	{
		public override string MenuTitle => "Edit Text";
		public override string ToolTipText => "Edit the text of the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRenameCommand.Image");
	}

	/// <summary>
	/// Select mode for selecting and moving shapes; EditToggleHandModeCommand below scrolls by
	/// dragging instead.
	/// </summary>
	[EditCommandGroup]
	public class EditSelectModeCommand : Command
	{
		public override string MenuTitle => "Select";
		public override string ToolTipText => "Select and move shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditSelectModeCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapeEmbeddedShapesCommand : Command
	{
		public override string MenuTitle => "Edit Embedded Shapes...";
		public override string ToolTipText => "Edit the shapes inside the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeEmbeddedShapesCommand.Image");
	}

	/// <summary>
	/// Copies the look of the selected shape onto all shapes of its kind, whereas
	/// EditShapeSetDefaultLookCommand below applies that look only to new shapes.
	/// </summary>
	[EditCommandGroup]
	public class EditShapeMakeAllLookTheSameCommand : Command
	{
		public override string MenuTitle => "Make All Look the Same";
		public override string ToolTipText => "Give all shapes of this kind the look of the selected one";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeMakeAllLookTheSameCommand.Image");
	}

	/// <summary>
	/// Group and Ungroup act on the selection: several shapes into one group, and a group back into
	/// shapes.
	/// </summary>
	[EditCommandGroup]
	public class EditShapeMakeGroupCommand : Command
	{
		public override string MenuTitle => "Group";
		public override string ToolTipText => "Group the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeMakeGroupCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapeUngroupCommand : Command
	{
		public override string MenuTitle => "Ungroup";
		public override string ToolTipText => "Ungroup the selected group";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeUngroupCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapePickStyleCommand : Command
	{
		public override string MenuTitle => "Pick Style...";
		public override string ToolTipText => "Pick a look for the selected shape from a palette";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapePickStyleCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapePropertiesCommand : Command
	{
		public override string MenuTitle => "Shape Properties...";
		public override string ToolTipText => "Show the properties of the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapePropertiesCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapeResetTrajectoryCommand : Command
	{
		public override string MenuTitle => "Reset Trajectory";
		public override string ToolTipText => "Make the selected shape move straight again";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeResetTrajectoryCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapeSetDefaultLookCommand : Command
	{
		public override string MenuTitle => "Set as Default Look";
		public override string ToolTipText => "Use the look of the selected shape for new shapes of its kind";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeSetDefaultLookCommand.Image");
	}

	[EditCommandGroup]
	public class EditShapeUseDefaultLookCommand : Command
	{
		public override string MenuTitle => "Use Default Look";
		public override string ToolTipText => "Give the selected shape the default look of its kind";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditShapeUseDefaultLookCommand.Image");
	}

	[EditCommandGroup]
	public class EditToggleCursorContinuityCommand : Command
	{
		public override string MenuTitle => "Continue from Last Frame";
		public override string ToolTipText => "Start the cursor where it stopped in the previous frame";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditToggleCursorContinuityCommand.Image");
	}

	[EditCommandGroup]
	public class EditToggleHandModeCommand : Command
	{
		public override string MenuTitle => "Hand";
		public override string ToolTipText => "Scroll the image by dragging it";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditToggleHandModeCommand.Image");
	}

	/// <summary>
	/// Layer commands: add a layer, delete the selected one, and show its properties.
	/// </summary>
	[EditCommandGroup]
	public class EditLayerAddCommand : Command
	{
		public override string MenuTitle => "New Layer";
		public override string ToolTipText => "Add a layer";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditLayerAddCommand.Image");
	}

	[EditCommandGroup]
	public class EditLayerDeleteCommand : Command
	{
		public override string MenuTitle => "Delete Layer";
		public override string ToolTipText => "Delete the selected layer";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditLayerDeleteCommand.Image");
	}

	[EditCommandGroup]
	public class EditLayerPropertiesCommand : Command
	{
		public override string MenuTitle => "Layer Properties...";
		public override string ToolTipText => "Show the properties of the selected layer";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditLayerPropertiesCommand.Image");
	}

	/// <summary>
	/// Paste Before and Paste After place the pasted content relative to the selected shape.
	/// </summary>
	[EditCommandGroup]
	public class EditPasteBeforeCommand : Command
	{
		public override string MenuTitle => "Paste Before";
		public override string ToolTipText => "Paste before the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditPasteBeforeCommand.Image");
	}

	[EditCommandGroup]
	public class EditPasteAfterCommand : Command
	{
		public override string MenuTitle => "Paste After";
		public override string ToolTipText => "Paste after the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditPasteAfterCommand.Image");
	}

	/// <summary>
	/// Link field for the selected shape, shown as a combo box rather than a button; it has no
	/// image.
	/// </summary>
	[EditCommandGroup]
	public class EditHyperlinkLinkCommand : Command
	{
		public override string MenuTitle => "Link";
		public override string ToolTipText => "The address the selected shape links to";
		/// <summary>
		/// ComboBox makes the tool strip show this command as a combo box instead of a button.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		/// <summary>
		/// Width of the combo box; EditHyperlinkAltCommand below uses the same 200, so the two
		/// fields match.
		/// </summary>
		public override int Width => 200;
	}

	/// <summary>
	/// Alternate text field, with the same combo box type and width as the link field above.
	/// </summary>
	[EditCommandGroup]
	public class EditHyperlinkAltCommand : Command
	{
		public override string MenuTitle => "Alternate Text";
		public override string ToolTipText => "The text shown for the selected shape where it cannot be seen";
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		public override int Width => 200;
	}

	/// <summary>
	/// The four depth commands reuse their menu title as the tooltip and appear here from the
	/// topmost move to the bottommost.
	/// </summary>
	[EditCommandGroup]
	public class EditDepthFloatToTopCommand : Command
	{
		public override string MenuTitle => "Bring to Front";
		public override string ToolTipText => "Bring to Front";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDepthFloatToTopCommand.Image");
	}

	[EditCommandGroup]
	public class EditDepthFloatCommand : Command
	{
		public override string MenuTitle => "Bring Forward";
		public override string ToolTipText => "Bring Forward";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDepthFloatCommand.Image");
	}

	[EditCommandGroup]
	public class EditDepthSinkCommand : Command
	{
		public override string MenuTitle => "Send Backward";
		public override string ToolTipText => "Send Backward";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDepthSinkCommand.Image");
	}

	[EditCommandGroup]
	public class EditDepthSinkToBottomCommand : Command
	{
		public override string MenuTitle => "Send to Back";
		public override string ToolTipText => "Send to Back";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditDepthSinkToBottomCommand.Image");
	}

	/// <summary>
	/// The Align toolbar adds the alignment commands in the order Left, Horizontal Center, Right,
	/// Top, Vertical Center, Bottom, which differs from the class order here.
	/// </summary>
	[EditCommandGroup]
	public class EditRectangleSameLeftCommand : Command
	{
		public override string MenuTitle => "Align Left";
		public override string ToolTipText => "Align Left";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameLeftCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameRightCommand : Command
	{
		public override string MenuTitle => "Align Right";
		public override string ToolTipText => "Align Right";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameRightCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameTopCommand : Command
	{
		public override string MenuTitle => "Align Top";
		public override string ToolTipText => "Align Top";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameTopCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameBottomCommand : Command
	{
		public override string MenuTitle => "Align Bottom";
		public override string ToolTipText => "Align Bottom";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameBottomCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameHorizontalCenterCommand : Command
	{
		public override string MenuTitle => "Align Centers Horizontally";
		public override string ToolTipText => "Align Centers Horizontally";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameHorizontalCenterCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameVerticalCenterCommand : Command
	{
		public override string MenuTitle => "Align Centers Vertically";
		public override string ToolTipText => "Align Centers Vertically";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameVerticalCenterCommand.Image");
	}

	/// <summary>
	/// Width, Height and Size follow a separator on the Align toolbar, in that order.
	/// </summary>
	[EditCommandGroup]
	public class EditRectangleSameWidthCommand : Command
	{
		public override string MenuTitle => "Same Width";
		public override string ToolTipText => "Same Width";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameWidthCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameHeightCommand : Command
	{
		public override string MenuTitle => "Same Height";
		public override string ToolTipText => "Same Height";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameHeightCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleSameSizeCommand : Command
	{
		public override string MenuTitle => "Same Size";
		public override string ToolTipText => "Same Size";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleSameSizeCommand.Image");
	}

	/// <summary>
	/// Centering on the image: the Align toolbar does not add these three commands and adds
	/// MenuCenterCommand instead.
	/// </summary>
	[EditCommandGroup]
	public class EditRectangleCenteredOnCanvasCommand : Command
	{
		public override string MenuTitle => "Center on Image";
		public override string ToolTipText => "Center on Image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleCenteredOnCanvasCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleHorizontallyCenteredOnCanvasCommand : Command
	{
		public override string MenuTitle => "Center Horizontally on Image";
		public override string ToolTipText => "Center Horizontally on Image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleHorizontallyCenteredOnCanvasCommand.Image");
	}

	[EditCommandGroup]
	public class EditRectangleVerticallyCenteredOnCanvasCommand : Command
	{
		public override string MenuTitle => "Center Vertically on Image";
		public override string ToolTipText => "Center Vertically on Image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/EditRectangleVerticallyCenteredOnCanvasCommand.Image");
	}

	/// <summary>
	/// Capture insert commands; though named Insert, they carry the same EditCommandGroup tag as
	/// the rest.
	/// </summary>
	[EditCommandGroup]
	public class InsertCaptureRegionCommand : Command
	{
		public override string MenuTitle => "Capture Region...";
		public override string ToolTipText => "Insert a capture of a screen region";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/InsertCaptureRegionCommand.Image");
	}

	/// <summary>
	/// Like Capture Region, but for a single window.
	/// </summary>
	[EditCommandGroup]
	public class InsertCaptureWindowCommand : Command
	{
		public override string MenuTitle => "Capture Window...";
		public override string ToolTipText => "Insert a capture of a window";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/InsertCaptureWindowCommand.Image");
	}
}
