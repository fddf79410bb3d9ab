/*
 * Supplies the image, menu title and tooltip for two view-group commands that open the frames and
 * properties windows. Also declares the empty Resources type that each command in this namespace
 * passes to LoadImage as the anchor for its image key.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieSyncMdiEditorApi
{
	/// <summary>
	/// Command to open the frames window.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenMovieSyncExplorerCommand : Command
	{
		/// <summary>
		/// These keys use forward slashes and a different prefix from the backslash-separated Mimic
		/// keys used by the other commands.
		/// </summary>
		public override System.Drawing.Image Image { get { return LoadImage(typeof(Resources), @"MimicMovieSyncMdiEditor/ViewOpenMovieSyncExplorerCommand.Image"); } }

		public override string MenuTitle { get { return "Frames Window"; } }
		public override string ToolTipText { get { return "Open the Frames Window"; } }
	}

	/// <summary>
	/// Command to open the properties window.
	/// </summary>
	[ViewCommandGroup]
	public class ViewOpenMovieSyncPropertiesCommand : Command
	{
		public override System.Drawing.Image Image { get { return LoadImage(typeof(Resources), @"MimicMovieSyncMdiEditor/ViewOpenMovieSyncPropertiesCommand.Image"); } }

		public override string MenuTitle { get { return "Properties Window"; } }
		public override string ToolTipText { get { return "Open the Properties Window"; } }
	}

	public class Resources
	{
	}
}
