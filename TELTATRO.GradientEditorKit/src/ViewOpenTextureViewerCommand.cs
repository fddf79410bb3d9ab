/*
 * A view-group command whose strings describe opening the Textures window. It loads its image from
 * the Resources type and uses localized menu and tooltip text. A constructor can preset its
 * argument.
 */
using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.GradientEditorKit
{
	[ViewCommandGroup]
	public class ViewOpenTextureViewerCommand : Command
	{
		//*********** Properties ***********

		public override Image Image
		{
			get
			{
				return this.LoadImage(typeof(Resources), "GradientEditor\\ViewOpenTextureViewerCommand.Image");
			}
		}

		public override string MenuTitle
		{
            get { return S.Get(6, "Textures"); }
		}

		public override string ToolTipText
		{
            get { return S.Get(7, "Open the Textures window"); }
		}

        // *********** Constructor ***********

        public ViewOpenTextureViewerCommand()
        {
        }

        /// <summary>
        /// The given IUrl becomes DefaultArgument, which the parameterless constructor does not
        /// assign.
        /// </summary>
        public ViewOpenTextureViewerCommand(IUrl g)
        {
            DefaultArgument = g;
        }

    }
}
