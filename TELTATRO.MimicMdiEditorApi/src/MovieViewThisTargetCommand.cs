/*
 * Defines a project-group View command for a given target, with a fixed menu title, a ribbon label
 * from Caption, a tooltip and an icon.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class MovieViewThisTargetCommand : Command
	{
		public override string MenuTitle
		{
			get { return "View"; }
		}

		public override string RibbonTitle
		{
			get { return Caption; }
		}

		public override string ToolTipText
		{
			get { return "View the movie as this target type"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ProjectViewPrimaryTargetCommand.Image"); 
			}
		}

		public MovieViewThisTargetCommand()
		{
		}

		/// <summary>
		/// arg becomes DefaultArgument; the parameterless constructor keeps the base default.
		/// </summary>
		public MovieViewThisTargetCommand(object arg)
		{
			DefaultArgument = arg;
		}
	}
}
