/*
 * Declares the capture editor's view commands. Each gives a title and a tooltip, and all but one
 * load an image from the Resources assembly under a key made from the class name. None overrides
 * PostInit. Three of them are the entries MenuGridCommand puts in its Grid drop-down. The commands
 * that carry a url or a toolbar name take it through their constructors.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's view commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// The grid options entry, placed after the separator in the Grid drop-down.
	/// </summary>
	[ViewCommandGroup]
	public class ViewEditGridCommand : Command
	{
		public override string MenuTitle => "Grid Options...";
		public override string ToolTipText => "Set the size and color of the grid";
		/// <summary>
		/// The key repeats the class name, so renaming the class means renaming the resource too.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewEditGridCommand.Image");
	}

	/// <summary>
	/// The snap toggle, second in the Grid drop-down.
	/// </summary>
	[ViewCommandGroup]
	public class ViewEnableGridCommand : Command
	{
		public override string MenuTitle => "Snap to Grid";
		public override string ToolTipText => "Move and size shapes along the grid";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewEnableGridCommand.Image");
	}

	/// <summary>
	/// First entry in the Grid drop-down.
	/// </summary>
	[ViewCommandGroup]
	public class ViewShowGridCommand : Command
	{
		public override string MenuTitle => "Show Grid";
		public override string ToolTipText => "Show the grid";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewShowGridCommand.Image");
	}

	/// <summary>
	/// Unlike the profiles editor command, this one takes no constructor argument.
	/// </summary>
	[ViewCommandGroup]
	public class ViewImageProfileCommand : Command
	{
		public override string MenuTitle => "Image Profile";
		public override string ToolTipText => "The profile of this image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewImageProfileCommand.Image");
	}

	/// <summary>
	/// The Layers and Shapes pane commands come as a pair. This Shapes title is the same text as
	/// MenuShapesInCategoryCommand's title.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenLayersPaneCommand : Command
	{
		public override string MenuTitle => "Layers";
		public override string ToolTipText => "Open the Layers pane";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenLayersPaneCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewOpenShapesPaneCommand : Command
	{
		public override string MenuTitle => "Shapes";
		public override string ToolTipText => "Open the Shapes pane";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenShapesPaneCommand.Image");
	}

	/// <summary>
	/// The Fit Height and Fit Width commands form a pair that differs only in title, tooltip and
	/// image key.
	/// </summary>
	[ViewCommandGroup]
	public class ViewScaleToFitHeightCommand : Command
	{
		public override string MenuTitle => "Fit Height";
		public override string ToolTipText => "Scale the image to the height of the window";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewScaleToFitHeightCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewScaleToFitWidthCommand : Command
	{
		public override string MenuTitle => "Fit Width";
		public override string ToolTipText => "Scale the image to the width of the window";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewScaleToFitWidthCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleAutoConnectCommand : Command
	{
		public override string MenuTitle => "Connect Lines";
		public override string ToolTipText => "Connect new lines to the shapes they start or end on";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleAutoConnectCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleDrawPageBreaksCommand : Command
	{
		public override string MenuTitle => "Page Breaks";
		public override string ToolTipText => "Show where the printed pages break";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleDrawPageBreaksCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleDrawTrajectoriesCommand : Command
	{
		public override string MenuTitle => "Trajectories";
		public override string ToolTipText => "Show the paths shapes move along";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleDrawTrajectoriesCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleFadeOutImageCommand : Command
	{
		public override string MenuTitle => "Fade Image";
		public override string ToolTipText => "Show the image faded, so that the shapes stand out";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleFadeOutImageCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleFillShapesCommand : Command
	{
		public override string MenuTitle => "Fill Shapes";
		public override string ToolTipText => "Show the fill of the shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleFillShapesCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewTogglePreviewConditionsCommand : Command
	{
		public override string MenuTitle => "Preview Conditions";
		public override string ToolTipText => "Show only the shapes that the conditions include";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewTogglePreviewConditionsCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleShowAnchorControlsCommand : Command
	{
		public override string MenuTitle => "Anchors";
		public override string ToolTipText => "Show the anchor controls of the selected shape";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleShowAnchorControlsCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleShowShapesCommand : Command
	{
		public override string MenuTitle => "Show Shapes";
		public override string ToolTipText => "Show the shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewToggleShowShapesCommand.Image");
	}

	/// <summary>
	/// The only command here that sets a control type: a combo box whose Width override returns 70.
	/// It has no image.
	/// </summary>
	[ViewCommandGroup]
	public class ViewScaleSetCommand : Command
	{
		public override string MenuTitle => "Scale";
		public override string ToolTipText => "The scale of the image";
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		public override int Width => 70;
	}

	/// <summary>
	/// The url constructor stores the url as DefaultArgument; the parameterless one leaves
	/// DefaultArgument to the base.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenProfilesEditorCommand : Command
	{
		public ViewOpenProfilesEditorCommand() { }
		public ViewOpenProfilesEditorCommand(IUrl arg) { DefaultArgument = arg; }
		public override string MenuTitle => "Profiles";
		public override string ToolTipText => "Open the profiles editor";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenProfilesEditorCommand.Image");
	}

	/// <summary>
	/// Has the same constructor pair as ViewOpenProfilesEditorCommand.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenPaletteViewerCommand : Command
	{
		public ViewOpenPaletteViewerCommand() { }
		public ViewOpenPaletteViewerCommand(IUrl arg) { DefaultArgument = arg; }
		public override string MenuTitle => "Shape Palette";
		public override string ToolTipText => "Open the Shape Palette window";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenPaletteViewerCommand.Image");
	}

	/// <summary>
	/// Passes the name CaptureFormat to the ViewOpenToolStripCommand constructor. Apart from the
	/// title and image, that string is the only difference from the align toolbar command.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenShapeFormatToolStripCommand : ViewOpenToolStripCommand
	{
		public ViewOpenShapeFormatToolStripCommand() : base("CaptureFormat") { }
		public override string MenuTitle => "Format Toolbar";
		public override string ToolTipText => "Open the Format toolbar";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenShapeFormatToolStripCommand.Image");
	}

	/// <summary>
	/// Built the same way as the format toolbar command, with CaptureAlign as the name passed to
	/// the base.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenShapeAlignToolStripCommand : ViewOpenToolStripCommand
	{
		public ViewOpenShapeAlignToolStripCommand() : base("CaptureAlign") { }
		public override string MenuTitle => "Align Toolbar";
		public override string ToolTipText => "Open the Align toolbar";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/ViewOpenShapeAlignToolStripCommand.Image");
	}
}
