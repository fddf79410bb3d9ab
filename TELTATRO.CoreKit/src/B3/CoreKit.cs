using System;

// The B3 names that the console compiler (018) uses. They stand on the TELTATRO.CoreKit types,
// so that its locations, lists and contexts go straight into TELTATRO code.
namespace B3.CoreKit
{
	public interface IUrl : TELTATRO.CoreKit.IUrl
	{
	}

	public class Url : TELTATRO.CoreKit.Url, IUrl
	{
		public Url(string url)
			: base(url)
		{
		}
	}

	public class StringList : TELTATRO.CoreKit.StringList
	{
		public StringList()
		{
		}
	}

	/// <summary>Holds no value of its own: it gives the TELTATRO.CoreKit.Value conversions their B3 name.</summary>
	public abstract class Value : TELTATRO.CoreKit.Value
	{
		protected Value()
			: base(null)
		{
		}
	}

	public abstract class StringManager : TELTATRO.CoreKit.StringManager
	{
	}

	public static class FileSystem
	{
		/// <summary>The full local path of a path that may be relative to the working folder.</summary>
		public static string MakeAbsoluteLocalPath(string path)
		{
			return System.IO.Path.GetFullPath(path);
		}

		public static bool DoesFileExist(TELTATRO.CoreKit.IUrl url)
		{
			return TELTATRO.CoreKit.FileSystem.Shared.DoesFileExist(url);
		}
	}
}
