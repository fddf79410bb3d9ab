/*
 * Resources class with only an empty parameterless constructor.
 */
namespace TELTATRO.MimicMovieSyncMdiFullDependencyEditorKit
{
    public class Resources
    {
        public Resources()
        {
        }
    }
}
