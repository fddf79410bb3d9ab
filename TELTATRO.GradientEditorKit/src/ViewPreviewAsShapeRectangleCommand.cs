/*
 * Defines the view command for previewing with a rectangle shape, supplying fixed title and
 * tooltip literals, and can be built with or without a default URL argument.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    [ViewCommandGroup]
    public class ViewPreviewAsShapeRectangleCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Preview with Rectangle Shape";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Preview with rectangle shape";
            }
        }

        public ViewPreviewAsShapeRectangleCommand()
        { }

        /// <summary>
        /// The only state set here is DefaultArgument, and no Image override is present for this
        /// command.
        /// </summary>
        public ViewPreviewAsShapeRectangleCommand(IUrl a)
        {
            DefaultArgument = a;
        }
    }
}
