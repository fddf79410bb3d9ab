using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieSyncMdiEditorApi
{
	/// <summary>
	/// Command to copy objects to a new frame.
	/// </summary>
	[ViewCommandGroup]
	public class EditCopyShapesToNewCommand : Command
	{
		/// <summary>
		/// Unlike the copy-to-new command, this one has no Image override and supplies only menu
		/// and tooltip text.
		/// </summary>
		public override string MenuTitle { get { return "Copy Objects To New"; } }
		public override string ToolTipText { get { return "Copy objects to the new frame"; } }
	}

	/// <summary>
	/// Command to copy properties to a new frame or movie.
	/// </summary>
	[ViewCommandGroup]
	public class EditCopyToNewCommand : Command
	{
		/// <summary>
		/// The resource key is a literal that repeats the class name, so renaming the class does
		/// not change the key.
		/// </summary>
		public override System.Drawing.Image Image { get { return LoadImage(typeof(Resources), @"Mimic\EditCopyToNewCommand.Image"); } }

		public override string MenuTitle { get { return "Copy To New"; } }
		public override string ToolTipText { get { return "Copy properties to the new frame/movie"; } }
	}

#if MOVIESYNC_OWN_FRAME_MARKS // repeats of 015's commands, which the callers use
	/// <summary>
	/// Command to mark a frame as 'removed'.
	/// </summary>
	[ViewCommandGroup]
	public class EditFrameMarkAsRemovedCommand : Command
	{
		/// <summary>
		/// The two mark commands differ only in their text; both carry the same attribute and no
		/// image.
		/// </summary>
		public override string MenuTitle { get { return "Mark As Removed Frame"; } }
		public override string ToolTipText { get { return "Mark this frame as 'removed'"; } }
	}

	/// <summary>
	/// Command to mark a frame as 'new'.
	/// </summary>
	[ViewCommandGroup]
	public class EditFrameMarkAsNewCommand : Command
	{
		public override string MenuTitle { get { return "Mark As New Frame"; } }
		public override string ToolTipText { get { return "Mark this frame as 'new'"; } }
	}
#endif
}
