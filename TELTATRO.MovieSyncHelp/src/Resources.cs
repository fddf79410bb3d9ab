/*
 * Declares a public class with no members except a parameterless constructor that does nothing.
 */
namespace TELTATRO.MovieSyncHelp
{
    public class Resources
    {
        public Resources()
        {
 
        }
    }
}
