// Holds the stand-in for e-mail (MapiWrapper, below): it hands the file to Simple MAPI (MAPI32.DLL,
// through which Windows reaches the user's mail program); where there is none, as under Mono,
// EmailFile returns false.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>The small borderless label the pane keeps for showing measures beside the mouse.</summary>
	public class TorbeTraInfoLabelForm : Form
	{
		public enum LabelType { Rectangular }

		public TorbeTraInfoLabelForm(LabelType type)
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
		}
	}

	/// <summary>List comparisons.</summary>
	public static class ListHelper
	{
		/// <summary>True when both hold equal items in the same order (two nulls are equal).</summary>
		public static bool MemberwiseEquals<T>(IList<T> a, IList<T> b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (!Equals(a[i], b[i]))
					return false;
			}
			return true;
		}
	}

	/// <summary>Sends a file as an e-mail attachment through Simple MAPI (the user's mail program).</summary>
	public class MapiWrapper
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiMessage
		{
			public int Reserved;
			public string Subject;
			public string NoteText;
			public string MessageType;
			public string DateReceived;
			public string ConversationID;
			public int Flags;
			public IntPtr Originator;
			public int RecipCount;
			public IntPtr Recips;
			public int FileCount;
			public IntPtr Files;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiFileDesc
		{
			public int Reserved;
			public int Flags;
			public int Position = -1;
			public string PathName;
			public string FileName;
			public IntPtr FileType;
		}

		private const int MAPI_LOGON_UI = 0x1;
		private const int MAPI_DIALOG = 0x8;

		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		/// <summary>Opens the mail program's new message with the file attached as name; false when that fails.</summary>
		public bool EmailFile(IUrl file, string name)
		{
			MapiFileDesc desc = new MapiFileDesc { PathName = file.ToFileSystemPath(), FileName = name };
			IntPtr files = Marshal.AllocHGlobal(Marshal.SizeOf(desc));
			try
			{
				Marshal.StructureToPtr(desc, files, false);
				MapiMessage message = new MapiMessage { Subject = name, FileCount = 1, Files = files };
				return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0) == 0;
			}
			catch (Exception)
			{
				// No Simple MAPI on this system.
				return false;
			}
			finally
			{
				Marshal.DestroyStructure(files, typeof(MapiFileDesc));
				Marshal.FreeHGlobal(files);
			}
		}
	}
}
