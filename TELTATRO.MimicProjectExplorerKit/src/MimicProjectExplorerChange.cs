/*
 * Base for explorer changes; exposes the operation's originator as a MovieListView, or null for
 * other originators.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectExplorerKit
{
    public class MimicProjectExplorerChange : Change
    {
        public MovieListView MovieListView
        {
            get { return Operation.Originator as MovieListView; }
        }

        public MimicProjectExplorerChange()
        {
        }
    }
}
