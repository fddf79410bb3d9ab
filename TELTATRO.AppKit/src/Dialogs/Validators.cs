using System;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>Checks a text the user typed; TryValidateWithUI tells the user what is wrong.</summary>
	public class Validator
	{
		private string mLabel;
		private bool mAllowEmpty;
		private string mErrorText;

		public Validator(string label, bool allowEmpty)
		{
			mLabel = label;
			mAllowEmpty = allowEmpty;
		}

		public string Label
		{
			get { return mLabel; }
		}

		public bool AllowEmpty
		{
			get { return mAllowEmpty; }
		}

		/// <summary>Why the last text was refused, or null.</summary>
		public string ErrorText
		{
			get { return mErrorText; }
			protected set { mErrorText = value; }
		}

		/// <summary>An empty text passes only when allowed; other checks are the subclass's.</summary>
		public virtual bool TryValidate(string text)
		{
			mErrorText = null;
			if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
			{
				if (mAllowEmpty)
					return true;
				mErrorText = string.Format("Please enter the {0}.", mLabel);
				return false;
			}
			return Check(text.Trim());
		}

		protected virtual bool Check(string text)
		{
			return true;
		}

		public bool TryValidateWithUI(string text)
		{
			return TryValidateWithUI(text, new UserAssistent());
		}

		public bool TryValidateWithUI(string text, UserAssistent ua)
		{
			if (TryValidate(text))
				return true;
			ua.ReportException(mErrorText);
			return false;
		}
	}

	/// <summary>A file name without a folder: none of \ / : * ? " &lt; &gt; | nor a trailing dot or space.</summary>
	public class FileNameValidator : Validator
	{
		private static readonly char[] sBadChars = "\\/:*?\"<>|".ToCharArray();

		public FileNameValidator(string label, bool allowEmpty)
			: base(label, allowEmpty)
		{
		}

		protected override bool Check(string text)
		{
			if (text.IndexOfAny(sBadChars) >= 0 || text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || text.EndsWith("."))
			{
				ErrorText = string.Format("The {0} \"{1}\" is not a valid file name. It must not contain any of \\ / : * ? \" < > |.", Label, text);
				return false;
			}
			return true;
		}
	}

	/// <summary>A full path to a file or folder, which may have to exist.</summary>
	public class PathValidator : Validator
	{
		private static readonly char[] sBadChars = "*?\"<>|".ToCharArray();

		public PathValidator(string label, bool allowEmpty)
			: base(label, allowEmpty)
		{
		}

		public bool CheckExistFile { get; set; }

		public bool CheckExistFolder { get; set; }

		protected override bool Check(string text)
		{
			if (text.IndexOfAny(sBadChars) >= 0 || text.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				ErrorText = string.Format("The {0} \"{1}\" is not a valid path.", Label, text);
				return false;
			}
			if (CheckExistFile && !File.Exists(text))
			{
				ErrorText = string.Format("The {0} \"{1}\" does not exist.", Label, text);
				return false;
			}
			if (CheckExistFolder && !Directory.Exists(text))
			{
				ErrorText = string.Format("The {0} folder \"{1}\" does not exist.", Label, text);
				return false;
			}
			return true;
		}
	}
}
