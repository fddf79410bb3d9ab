/*
 * Describes seventeen file commands as data only: each subclass of Command overrides read-only
 * properties for its menu title, its tooltip and, for all but FileOpenPaletteCommand, an image,
 * and none of them declares an action. Every image is fetched through LoadImage with the Resources
 * type and a literal key of the form CaptureEditor/<class name>.Image. The key is a literal and is
 * not derived from the type, so renaming a class leaves its key unchanged and the two must be
 * edited together. FileOpenPaletteCommand asks for a string-value control with a set width instead
 * of an image.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's file commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Every class below carries FileCommandGroup, so a new file command should carry it as well to
	/// be grouped with its neighbours.
	/// </summary>
	[FileCommandGroup]
	public class FileCropModeCommand : Command
	{
		public override string MenuTitle => "Crop";
		public override string ToolTipText => "Crop the image";
		/// <summary>
		/// The getter is expression-bodied, so LoadImage is called on every read of Image, not once
		/// per instance; any caching is left to LoadImage.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileCropModeCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveAndExitCropModeCommand : Command
	{
		public override string MenuTitle => "Apply Crop";
		public override string ToolTipText => "Crop the image and leave crop mode";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileSaveAndExitCropModeCommand.Image");
	}

	[FileCommandGroup]
	public class FileDetachProfileCommand : Command
	{
		public override string MenuTitle => "Detach Profile";
		public override string ToolTipText => "Detach the image from its profile";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileDetachProfileCommand.Image");
	}

	[FileCommandGroup]
	public class FileImportProfileCommand : Command
	{
		/// <summary>
		/// The class name says import while the title and tooltip say apply, so search for both
		/// words when tracing this command.
		/// </summary>
		public override string MenuTitle => "Apply Profile...";
		public override string ToolTipText => "Apply the settings and shapes of a profile";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileImportProfileCommand.Image");
	}

	[FileCommandGroup]
	public class FileNewCaptureSelectedShapeCommand : Command
	{
		public override string MenuTitle => "New Image from Shape";
		public override string ToolTipText => "Open the area of the selected shape as a new image";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileNewCaptureSelectedShapeCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenContainingFolderCommand : Command
	{
		public override string MenuTitle => "Open Containing Folder";
		public override string ToolTipText => "Open the folder of this file";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileOpenContainingFolderCommand.Image");
	}

	[FileCommandGroup]
	public class FileRecaptureCommand : Command
	{
		public override string MenuTitle => "Recapture";
		public override string ToolTipText => "Capture the same screen region again";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileRecaptureCommand.Image");
	}

	[FileCommandGroup]
	public class FileReplaceBackgroundCommand : Command
	{
		public override string MenuTitle => "Replace Background...";
		public override string ToolTipText => "Replace the image under the shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileReplaceBackgroundCommand.Image");
	}

	[FileCommandGroup]
	public class FileReloadCommand : Command
	{
		public override string MenuTitle => "Reload";
		public override string ToolTipText => "Load the file again";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileReloadCommand.Image");
	}

	[FileCommandGroup]
	public class FileRenameCommand : Command
	{
		public override string MenuTitle => "Rename...";
		public override string ToolTipText => "Rename this file";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileRenameCommand.Image");
	}

	[FileCommandGroup]
	public class FileSavePrintFormatCommand : Command
	{
		public override string MenuTitle => "Save Print Version";
		public override string ToolTipText => "Save the version of the image made for printing";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileSavePrintFormatCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveTargetsCommand : Command
	{
		/// <summary>
		/// The class name says targets while the title says profiles.
		/// </summary>
		public override string MenuTitle => "Save to Profiles...";
		public override string ToolTipText => "Save the image with the settings of several profiles";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileSaveTargetsCommand.Image");
	}

	[FileCommandGroup]
	public class FileSendToClipboardCommand : Command
	{
		/// <summary>
		/// This title and the Web Page title name only the destination; the send-to verb appears
		/// only in the class names.
		/// </summary>
		public override string MenuTitle => "Clipboard";
		public override string ToolTipText => "Copy the image to the clipboard";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileSendToClipboardCommand.Image");
	}

	[FileCommandGroup]
	public class FileSendToWebPageCommand : Command
	{
		public override string MenuTitle => "Web Page";
		public override string ToolTipText => "Send the image as a web page";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileSendToWebPageCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenPaletteCommand : Command
	{
		public override string MenuTitle => "Palette";
		public override string ToolTipText => "Open a palette";
		/// <summary>
		/// This is the only class in this block that overrides PrimaryControlType, choosing
		/// StringValue; the rest keep whatever the base type returns.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.StringValue;
		/// <summary>
		/// No other class in this block sets Width, so 150 applies only to this control.
		/// </summary>
		public override int Width => 150;
	}

	[FileCommandGroup]
	public class FileNewPaletteCommand : Command
	{
		public override string MenuTitle => "New Palette...";
		public override string ToolTipText => "Make a new palette";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileNewPaletteCommand.Image");
	}

	[FileCommandGroup]
	public class FileDeletePaletteCommand : Command
	{
		public override string MenuTitle => "Delete Palette";
		public override string ToolTipText => "Delete this palette";
		/// <summary>
		/// Unlike New Palette..., this title has no ellipsis.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FileDeletePaletteCommand.Image");
	}
}
