/*
 * Supplies menu metadata for two view-group commands: each overrides the Command base's image,
 * menu title and tooltip, and its image is loaded through a resource key anchored on the Resources
 * type.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieSyncMdiEditorApi
{
	/// <summary>
	/// Command to toggle showing the frame properties.
	/// </summary>
	[ViewCommandGroup]
	public class ViewToggleShowFramePropertiesCommand : Command
	{
		/// <summary>
		/// LoadImage is called on every read of this property, and the key is a backslash-separated
		/// path under the Mimic prefix.
		/// </summary>
		public override System.Drawing.Image Image { get { return LoadImage(typeof(Resources), @"Mimic\ViewToggleShowFramePropertiesCommand.Image"); } }

		public override string MenuTitle { get { return "Frame"; } }
		public override string ToolTipText { get { return "Show/Hide Frame Properties"; } }
	}

	/// <summary>
	/// Command to toggle showing the movie properties.
	/// </summary>
	[ViewCommandGroup]
	public class ViewToggleShowMoviePropertiesCommand : Command
	{
		public override System.Drawing.Image Image { get { return LoadImage(typeof(Resources), @"Mimic\ViewToggleShowMoviePropertiesCommand.Image"); } }

		public override string MenuTitle { get { return "Movie"; } }
		public override string ToolTipText { get { return "Show/Hide Movie Properties"; } }
	}
}
