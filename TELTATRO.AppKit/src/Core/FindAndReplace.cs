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

	// A main window that names the files of its project that pages link to (topics, stylesheets,
	// scripts).
	public interface IFilePatternProvider
	{
	}

	// A main window that collects the files of its project to search in.
	public interface IFileSearchProvider
	{
	}
}
