/*
 * A view-group command titled for previewing with an oval shape. Its optional IUrl constructor
 * argument becomes DefaultArgument, and the parameterless constructor does not assign that.
 */
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    [ViewCommandGroup]
    public class ViewPreviewAsShapeOvalCommand : Command
    {
        //*********** Properties ***********

        public override string MenuTitle
        {
            get
            {
                // The title and tooltip are literal strings, not passed through S.Get as in the
                // other commands here.
                return "Preview with Oval Shape";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Preview with oval shape";
            }
        }

        // *********** Constructor ***********

        public ViewPreviewAsShapeOvalCommand()
        {
        }

        public ViewPreviewAsShapeOvalCommand(IUrl g)
        {
            DefaultArgument = g;
        }

    }
}
