/*
 * Defines a project-group Publish command for a given target, with a fixed menu title, a ribbon
 * label from Caption, a tooltip and an icon.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class MoviePublishThisTargetCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Publish"; }
		}

		public override string RibbonTitle
		{
			get { return Caption; }
		}

		public override string ToolTipText
		{
			get { return "Publish the movie as this target type"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ProjectPublishPrimaryTargetCommand.Image"); 
			}
		}

		public MoviePublishThisTargetCommand()
		{
		}

		/// <summary>
		/// arg becomes DefaultArgument; without it the base default is kept.
		/// </summary>
		public MoviePublishThisTargetCommand(object arg)
		{
			DefaultArgument = arg;
		}
	}
}
