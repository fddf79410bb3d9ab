/*
 * Declares the drop-down groups of the capture editor's toolbars and menus. Each group with a
 * PostInit fills its drop-down there. It calls the base first, fetches the item's drop-down and
 * stops if there is none. It then reads Router.FirstResponder once and adds a fresh instance of
 * each Edit, Format or View command with that responder, with AddSeparatorTo between sets. The
 * Format groups repeat parts of the Align, Order and Center groups as separate lists, so an edit
 * to one list does not reach its twin.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's menu commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Lines drop-down holds nine line and polyline kinds, then a separator, then the two arrow
	/// kinds.
	/// </summary>
	[MenuCommandGroup]
	public class MenuNewLineShapeCommand : Command
	{
		public override string MenuTitle => "Lines";
		public override string ToolTipText => "Draw a line";
		/// <summary>
		/// The resource key is the class name written out under CaptureEditor/, so renaming this
		/// class does not change the image it loads; every image in this file follows the same
		/// pattern.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuNewLineShapeCommand.Image");
		/// <summary>
		/// Every group in this file that fills a drop-down in PostInit asks for this control type;
		/// MenuShapesInCategoryCommand and MenuObjectCommand set none and keep the base's type.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			// The base runs before any entries are added.
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			// When the item has no drop-down, the method stops here and the group gets no entries.
			if (d == null)
				return;
			// The first responder is read once, at this point, and every entry below is given that
			// same one.
			IResponder r = Router.FirstResponder;
			// New command instances are made each time PostInit runs. The entries are added in the
			// order of these calls.
			new EditNewLineCommand().AddTo(r, d);
			new EditNewPolylineCommand().AddTo(r, d);
			new EditNewPolylineCurvedCommand().AddTo(r, d);
			new EditNewPolylineRightAngleCommand().AddTo(r, d);
			new EditNewPolylineWithSymbolsCommand().AddTo(r, d);
			new EditNewPolylineWithDashPatternCommand().AddTo(r, d);
			new EditNewPolylineZigZagCommand().AddTo(r, d);
			new EditNewPolylineWaveCommand().AddTo(r, d);
			new EditNewPolylineSpiralCommand().AddTo(r, d);
			// Separates the line and polyline kinds from the arrow kinds.
			AddSeparatorTo(d);
			new EditNewArrowCommand().AddTo(r, d);
			new EditNewSplitArrowCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Callouts drop-down holds five entries with no separators.
	/// </summary>
	[MenuCommandGroup]
	public class MenuNewCalloutShapeCommand : Command
	{
		public override string MenuTitle => "Callouts";
		public override string ToolTipText => "Draw a callout";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuNewCalloutShapeCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			// As in the Lines group, one responder serves all five entries.
			IResponder r = Router.FirstResponder;
			new EditNewBubbleCommand().AddTo(r, d);
			new EditNewAnnotationCommand().AddTo(r, d);
			new EditNewCloudCommand().AddTo(r, d);
			new EditNewArrowBoxCommand().AddTo(r, d);
			new EditNewRectangleTextCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Asks for a drop-down button but has no PostInit, so nothing in this file adds entries to its
	/// drop-down.
	/// </summary>
	[MenuCommandGroup]
	public class MenuShapeCategoriesCommand : Command
	{
		public override string MenuTitle => "More Shapes";
		public override string ToolTipText => "Draw a shape of another kind";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuShapeCategoriesCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;
	}

	/// <summary>
	/// The category constructor uses the category name as both the caption and the default
	/// argument. The parameterless one leaves both as the base sets them. The class has no image or
	/// control type of its own.
	/// </summary>
	[MenuCommandGroup]
	public class MenuShapesInCategoryCommand : Command
	{
		public MenuShapesInCategoryCommand() { }
		public MenuShapesInCategoryCommand(string category) { DefaultArgument = category; Caption = category; }
		public override string MenuTitle => "Shapes";
		public override string ToolTipText => "Shapes of this category";
	}

	/// <summary>
	/// The full alignment drop-down has three sets split by separators: left, horizontal centre and
	/// right; then top, vertical centre and bottom; then width, height and size.
	/// </summary>
	[MenuCommandGroup]
	public class MenuAlignCommand : Command
	{
		public override string MenuTitle => "Align";
		public override string ToolTipText => "Align the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuAlignCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			// The same responder goes to all nine entries across the three sets.
			IResponder r = Router.FirstResponder;
			new EditRectangleSameLeftCommand().AddTo(r, d);
			new EditRectangleSameHorizontalCenterCommand().AddTo(r, d);
			new EditRectangleSameRightCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new EditRectangleSameTopCommand().AddTo(r, d);
			new EditRectangleSameVerticalCenterCommand().AddTo(r, d);
			new EditRectangleSameBottomCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new EditRectangleSameWidthCommand().AddTo(r, d);
			new EditRectangleSameHeightCommand().AddTo(r, d);
			new EditRectangleSameSizeCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Holds the same three centring commands, in the same order, as
	/// MenuFormatAlignInCanvasCommand, under another title and image.
	/// </summary>
	[MenuCommandGroup]
	public class MenuCenterCommand : Command
	{
		public override string MenuTitle => "Center";
		public override string ToolTipText => "Center the selected shapes on the image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuCenterCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditRectangleCenteredOnCanvasCommand().AddTo(r, d);
			new EditRectangleHorizontallyCenteredOnCanvasCommand().AddTo(r, d);
			new EditRectangleVerticallyCenteredOnCanvasCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Holds the same four depth commands, in the same order, as MenuFormatOrderCommand.
	/// </summary>
	[MenuCommandGroup]
	public class MenuOrderCommand : Command
	{
		public override string MenuTitle => "Order";
		public override string ToolTipText => "Change the order of the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuOrderCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditDepthFloatToTopCommand().AddTo(r, d);
			new EditDepthFloatCommand().AddTo(r, d);
			new EditDepthSinkCommand().AddTo(r, d);
			new EditDepthSinkToBottomCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// The rotation steps of 90, 45 and 1 each come as a clockwise and counter-clockwise pair.
	/// Reset stands alone after a separator.
	/// </summary>
	[MenuCommandGroup]
	public class MenuRotateCommand : Command
	{
		public override string MenuTitle => "Rotate";
		public override string ToolTipText => "Rotate the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuRotateCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new FormatRotate90ClockwiseCommand().AddTo(r, d);
			new FormatRotate90CounterClockwiseCommand().AddTo(r, d);
			new FormatRotate45ClockwiseCommand().AddTo(r, d);
			new FormatRotate45CounterClockwiseCommand().AddTo(r, d);
			new FormatRotate1ClockwiseCommand().AddTo(r, d);
			new FormatRotate1CounterClockwiseCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new FormatRotateResetCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// The Grid drop-down holds three commands from Commands.View.cs: show grid and snap to grid, a
	/// separator, then the grid options entry.
	/// </summary>
	[MenuCommandGroup]
	public class MenuGridCommand : Command
	{
		public override string MenuTitle => "Grid";
		public override string ToolTipText => "Grid settings";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuGridCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new ViewShowGridCommand().AddTo(r, d);
			new ViewEnableGridCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new ViewEditGridCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Sets no image, control type or PostInit, so everything but its title and tooltip comes from
	/// the base.
	/// </summary>
	[MenuCommandGroup]
	public class MenuObjectCommand : Command
	{
		public override string MenuTitle => "Object";
		public override string ToolTipText => "Shapes of the current frame";
	}

	/// <summary>
	/// Holds the first six entries of MenuAlignCommand with its first separator. The width, height
	/// and size entries are in MenuFormatMakeSameCommand instead.
	/// </summary>
	[MenuCommandGroup]
	public class MenuFormatAlignCommand : Command
	{
		public override string MenuTitle => "Align";
		public override string ToolTipText => "Align the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuFormatAlignCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditRectangleSameLeftCommand().AddTo(r, d);
			new EditRectangleSameHorizontalCenterCommand().AddTo(r, d);
			new EditRectangleSameRightCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new EditRectangleSameTopCommand().AddTo(r, d);
			new EditRectangleSameVerticalCenterCommand().AddTo(r, d);
			new EditRectangleSameBottomCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Holds the last three entries of MenuAlignCommand, with no separator.
	/// </summary>
	[MenuCommandGroup]
	public class MenuFormatMakeSameCommand : Command
	{
		public override string MenuTitle => "Make Same Size";
		public override string ToolTipText => "Give the selected shapes the same size";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuFormatMakeSameCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditRectangleSameWidthCommand().AddTo(r, d);
			new EditRectangleSameHeightCommand().AddTo(r, d);
			new EditRectangleSameSizeCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Same list as MenuOrderCommand, under its own image key.
	/// </summary>
	[MenuCommandGroup]
	public class MenuFormatOrderCommand : Command
	{
		public override string MenuTitle => "Order";
		public override string ToolTipText => "Change the order of the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuFormatOrderCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditDepthFloatToTopCommand().AddTo(r, d);
			new EditDepthFloatCommand().AddTo(r, d);
			new EditDepthSinkCommand().AddTo(r, d);
			new EditDepthSinkToBottomCommand().AddTo(r, d);
		}
	}

	/// <summary>
	/// Same list as MenuCenterCommand, titled for the frame rather than the image.
	/// </summary>
	[MenuCommandGroup]
	public class MenuFormatAlignInCanvasCommand : Command
	{
		public override string MenuTitle => "Center in Frame";
		public override string ToolTipText => "Center the selected shapes in the frame";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/MenuFormatAlignInCanvasCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new EditRectangleCenteredOnCanvasCommand().AddTo(r, d);
			new EditRectangleHorizontallyCenteredOnCanvasCommand().AddTo(r, d);
			new EditRectangleVerticallyCenteredOnCanvasCommand().AddTo(r, d);
		}
	}
}
