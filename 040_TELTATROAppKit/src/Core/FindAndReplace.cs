namespace TELTATRO.AppKit
{
	// A view whose text can be searched (the editor gives it by GetFindAndReplaceable).
	public interface IFindAndReplaceable
	{
	}

	// Where a search found its text.
	public class FindSelection
	{
	}

	// What to search for and replace with.
	public class FindAndReplaceContext
	{
	}
}
