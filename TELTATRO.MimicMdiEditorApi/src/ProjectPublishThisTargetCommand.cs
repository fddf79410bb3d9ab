/*
 * Defines a project-group command that publishes the movie collection as a given target, with an
 * icon, a ribbon label from Caption, a menu title and a tooltip.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class ProjectPublishThisTargetCommand : Command
	{
		public override Image Image
		{
			get 
			{ 
		return LoadImage(typeof(Resources), "Mimic\\ProjectPublishPrimaryTargetCommand.Image"); 
			}
		}

		/// <summary>
		/// The ribbon label follows Caption instead of a fixed string.
		/// </summary>
		public override string RibbonTitle
		{
			get { return Caption; }
		}
		
		public override string MenuTitle
		{
			get { return "Publish"; }
		}

		public override string ToolTipText
		{
			get { return "Publish the Generated Movie Collection as the target type"; }
		}

		public ProjectPublishThisTargetCommand()
		{
		}

		/// <summary>
		/// arg becomes DefaultArgument; the parameterless constructor keeps the base default.
		/// </summary>
		public ProjectPublishThisTargetCommand(object arg)
		{
			DefaultArgument = arg;
		}
	}
}
