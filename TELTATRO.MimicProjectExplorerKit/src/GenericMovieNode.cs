/*
 * A movie tile type that adds nothing to MovieNode.
 */
namespace TELTATRO.MimicProjectExplorerKit
{
	public class GenericMovieNode : MovieNode
	{
		public GenericMovieNode ()
		{ }
	}
}
