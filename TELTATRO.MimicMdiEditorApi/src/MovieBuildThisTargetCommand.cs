/*
 * Defines a project-group Build command for a specific target, with a fixed menu title, a ribbon
 * label taken from Caption, a tooltip and an icon. An optional constructor argument becomes the
 * command's DefaultArgument.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class MovieBuildThisTargetCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Build"; }
		}

		public override string RibbonTitle
		{
			// The ribbon label follows Caption instead of a fixed string.
			get { return Caption; }
		}

		public override string ToolTipText
		{
			get { return "Build the movie as this target type"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ProjectBuildPrimaryTargetCommand.Image"); 
			}

		}

		public MovieBuildThisTargetCommand()
		{
		}

		/// <summary>
		/// arg is stored as DefaultArgument; the parameterless constructor leaves it at the base
		/// default.
		/// </summary>
		public MovieBuildThisTargetCommand( object arg)
		{
			DefaultArgument = arg;
		}

	}
}
