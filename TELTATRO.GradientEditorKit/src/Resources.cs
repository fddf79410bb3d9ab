/*
 * Empty class whose type is passed to LoadImage as the anchor for the commands' icon lookups.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
    public class Resources
    {
    }
}
