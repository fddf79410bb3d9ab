using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.MarkupKit;
using System.ComponentModel;
using TELTATRO.AppKit;


namespace TELTATRO.CapturePaletteViewerKit
{
    /// <summary>
    /// Event args that let listeners cancel an event concerning a shape node.
    /// </summary>
    public class PaletteViewCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Null until a listener or raiser assigns it; set it before raising so handlers know which
        /// node the event concerns.
        /// </summary>
        ShapeNode mNode;

        public ShapeNode  Node
        {
            get { return mNode; }
            set { mNode = value; }
        }

    }
}
