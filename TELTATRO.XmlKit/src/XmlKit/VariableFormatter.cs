using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// Resolves [%=Set.Name%] references: first in Overrides, then through the VariableSource
	/// (computed System values and the like), then in the VariableSets named Set.
	/// </summary>
	public class VariableFormatter
	{
		public const string Start = "[%=";
		public const string End = "%]";

		private IUrl mSourceUrl;
		private IUrl mTargetUrl;
		private List<VariablesFile> mVariableSets = new List<VariablesFile>();
		private IVariableSource mVariableSource;
		private VariablesFile mOverrides;

		/// <summary>The document whose text is formatted; a linked project path is relative to its folder.</summary>
		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}

		/// <summary>Where the formatted output goes.</summary>
		public IUrl TargetUrl
		{
			get { return mTargetUrl; }
			set { mTargetUrl = value; }
		}

		public List<VariablesFile> VariableSets
		{
			get { return mVariableSets; }
		}

		public IVariableSource VariableSource
		{
			get { return mVariableSource; }
			set { mVariableSource = value; }
		}

		/// <summary>Values that win over every other definition (a build's -variables file).</summary>
		public VariablesFile Overrides
		{
			get { return mOverrides; }
			set { mOverrides = value; }
		}

		public static string FormatTextVariable(string longname)
		{
			return Start + longname + End;
		}

		/// <summary>"Set.Name" into its set and name (the name is after the last dot).</summary>
		public static void SplitLongVariable(string longname, out string set, out string name)
		{
			int i = longname == null ? -1 : longname.LastIndexOf('.');
			set = i < 0 ? null : longname.Substring(0, i);
			name = i < 0 ? longname : longname.Substring(i + 1);
		}

		/// <summary>The project file (*.flpro) in the folder of url or in one above it, or null.</summary>
		public static IUrl GetTorbeTraProject(IUrl url)
		{
			if (url == null || url.Scheme != "file")
				return null;
			string path = url.ToFileSystemPath();
			for (DirectoryInfo dir = new FileInfo(path).Directory; dir != null; dir = dir.Parent)
			{
				if (!dir.Exists)
					continue;
				FileInfo[] files = dir.GetFiles("*.flpro");
				if (files.Length > 0)
					return new Url(files[0].FullName);
			}
			return null;
		}

		/// <summary>Adds the variable sets (Project/VariableSets/*.flvar) of a linked project, named after their files.</summary>
		public void AddProjectSets(string project)
		{
			if (string.IsNullOrEmpty(project))
				return;
			IUrl projectUrl = mSourceUrl == null ? new Url(project) : new Url(mSourceUrl.ToFolder(), project);
			DirectoryInfo dir = new DirectoryInfo(projectUrl.ToFolder().AddFolder("Project").AddFolder("VariableSets").ToFileSystemPath());
			if (!dir.Exists)
				return;
			foreach (FileInfo file in dir.GetFiles("*.flvar"))
			{
				VariablesFile set = new VariablesFile();
				if (!set.TryLoad(new Url(file.FullName)))
					continue;
				set.Name = Path.GetFileNameWithoutExtension(file.Name);
				mVariableSets.Add(set);
			}
		}

		/// <summary>The value of "Set.Name", or null when nothing defines it.</summary>
		public string LookupVariable(string longname)
		{
			string set, name;
			SplitLongVariable(longname, out set, out name);
			string value = null;
			if (mOverrides != null && (mOverrides.Name == null || mOverrides.Name == set))
				value = mOverrides.Lookup(name);
			if (value == null && mVariableSource != null)
				value = mVariableSource.LookupVariable(set, name);
			for (int i = 0; value == null && i < mVariableSets.Count; i++)
				if (mVariableSets[i].Name == set)
					value = mVariableSets[i].Lookup(name);
			return value;
		}

		/// <summary>Text with its variable references replaced; unknown ones are left as they are.</summary>
		public string Format(string text)
		{
			if (text == null || text.IndexOf(Start) < 0)
				return text;
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			while (true)
			{
				int start = text.IndexOf(Start, pos);
				int end = start < 0 ? -1 : text.IndexOf(End, start + Start.Length);
				if (end < 0)
					break;
				string value = LookupVariable(text.Substring(start + Start.Length, end - start - Start.Length).Trim());
				sb.Append(text, pos, start - pos);
				sb.Append(value ?? text.Substring(start, end + End.Length - start));
				pos = end + End.Length;
			}
			sb.Append(text, pos, text.Length - pos);
			return sb.ToString();
		}

		/// <summary>Replaces the variable references in the text and attributes below node.</summary>
		public void SetVariables(XmlNode node)
		{
			if (node.Attributes != null)
				foreach (XmlAttribute attr in node.Attributes)
					if (attr.Value.IndexOf(Start) >= 0)
						attr.Value = Format(attr.Value);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
				{
					if (child.Value.IndexOf(Start) >= 0)
						child.Value = Format(child.Value);
				}
				else if (child.NodeType == XmlNodeType.Element)
					SetVariables(child);
			}
		}
	}
}
