using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>Where a progress dialog writes its log lines, by category.</summary>
	public interface IOutputControl
	{
		void Log(string category, LogEntry entry);
		void Clear();
	}

	/// <summary>One tab of an OutputTabControl: its lines and how many there are.</summary>
	public class OutputPage : TabPage
	{
		private ListBox mList = new ListBox();
		private List<KeyValuePair<string, LogEntry>> mEntries = new List<KeyValuePair<string, LogEntry>>();

		public OutputPage(string title)
			: base(title)
		{
			mList.Dock = DockStyle.Fill;
			mList.IntegralHeight = false;
			mList.HorizontalScrollbar = true;
			Controls.Add(mList);
		}

		public int EntryCount
		{
			get { return mEntries.Count; }
		}

		public IList<KeyValuePair<string, LogEntry>> Entries
		{
			get { return mEntries; }
		}

		public void Add(string category, LogEntry entry)
		{
			mEntries.Add(new KeyValuePair<string, LogEntry>(category, entry));
			mList.Items.Add(entry.ToString());
			mList.TopIndex = mList.Items.Count - 1;
		}

		public void Clear()
		{
			mEntries.Clear();
			mList.Items.Clear();
		}
	}

	/// <summary>
	/// The log of a progress dialog: an "Output" tab for the job's own lines ("standard", "Output")
	/// and an "Errors" tab for errors and warnings.
	/// </summary>
	public class OutputTabControl : TabControl, IOutputControl
	{
		private OutputPage mOutputPage = new OutputPage("Output");
		private OutputPage mErrorPage = new OutputPage("Errors");

		public OutputTabControl()
		{
			TabPages.Add(mOutputPage);
			TabPages.Add(mErrorPage);
		}

		public OutputPage OutputPage
		{
			get { return mOutputPage; }
		}

		public OutputPage ErrorPage
		{
			get { return mErrorPage; }
		}

		public void Log(string category, LogEntry entry)
		{
			bool error = category == "Errors" || category == "Warnings" || category == "Error" || category == "Warning";
			(error ? mErrorPage : mOutputPage).Add(category, entry);
			if (error && mErrorPage.EntryCount == 1)
				SelectedTab = mErrorPage;
		}

		public void Clear()
		{
			mOutputPage.Clear();
			mErrorPage.Clear();
		}

		/// <summary>Copies every line, output first, into the log file.</summary>
		public void WriteToFile(LogFile log)
		{
			foreach (OutputPage page in new OutputPage[] { mOutputPage, mErrorPage })
				foreach (KeyValuePair<string, LogEntry> e in page.Entries)
					log.Add(e.Key, e.Value);
		}
	}

	/// <summary>A saved log (a report of the project): date, description and the log lines, as XML.</summary>
	public class LogFile
	{
		public const string Extension = "mclog";

		private List<KeyValuePair<string, LogEntry>> mEntries = new List<KeyValuePair<string, LogEntry>>();

		public DateTime Date { get; set; }

		public string Description { get; set; }

		public void Add(string category, LogEntry entry)
		{
			mEntries.Add(new KeyValuePair<string, LogEntry>(category, entry));
		}

		public XmlDocument ToXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Log");
			doc.AppendChild(root);
			root.SetAttribute("Date", Date.ToString("s"));
			root.SetAttribute("Description", Description ?? "");
			foreach (KeyValuePair<string, LogEntry> e in mEntries)
			{
				XmlElement entry = doc.CreateElement("Entry");
				entry.SetAttribute("Category", e.Key ?? "");
				if (e.Value.Subsystem != null)
					entry.SetAttribute("Subsystem", e.Value.Subsystem);
				entry.InnerText = e.Value.Message ?? "";
				root.AppendChild(entry);
			}
			return doc;
		}

		/// <summary>Writes the log; a failure is reported to the user and gives false.</summary>
		public bool TrySaveWithUI(IUrl url, UserAssistent ua)
		{
			try
			{
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(url.ToFileSystemPath()));
				ToXml().Save(url.ToFileSystemPath());
				return true;
			}
			catch (Exception ex)
			{
				ua.ReportException(string.Format("Failed to save the log file \"{0}\" [{1}]", url.ToFileSystemPath(), ex.Message));
				return false;
			}
		}
	}
}
