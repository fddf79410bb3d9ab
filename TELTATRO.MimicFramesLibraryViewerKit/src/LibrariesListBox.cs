/*
 * Subclass of CustomListBox whose constructor only suspends and resumes layout, adding nothing
 * else.
 */
using TELTATRO.AppKit;
using System.Windows.Forms;
namespace TELTATRO.MimicFramesLibraryViewerKit
{
    public class LibrariesListBox : CustomListBox
    {
        public LibrariesListBox()
        {
            this.SuspendLayout();
            this.ResumeLayout();
        }
    }
}
