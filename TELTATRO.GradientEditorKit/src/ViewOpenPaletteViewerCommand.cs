/*
 * Defines the "Gradients" view command with its icon and text, obtained through S.Get, and is
 * tagged with the ViewCommandGroup attribute; its two constructors differ only in whether a
 * default URL argument is stored.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.GradientEditorKit
{
    [ViewCommandGroup]
    public class ViewOpenPaletteViewerCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get { return LoadImage(typeof(Resources), "GradientEditor\\ViewOpenPaletteViewerCommand.Image"); }
        }

        public override string MenuTitle
        {
            get { return S.Get(17, "Gradients"); }
        }

        public override string ToolTipText
        {
            get { return S.Get(18, "Open the Gradients window"); }
        }

        public ViewOpenPaletteViewerCommand()
        { }

        /// <summary>
        /// Stores the given URL as DefaultArgument; the parameterless constructor leaves it unset.
        /// </summary>
        public ViewOpenPaletteViewerCommand(IUrl a)
        {
            DefaultArgument = a;
        }
    }
}
