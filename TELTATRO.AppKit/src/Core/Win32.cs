// Stand-in: on Windows, Win32 holds the user32, kernel32 and oleacc functions through which the
// recorder (027) reads other programs' windows: their fonts, list items and browser pages, by
// messages and by copying memory in and out of their processes. That is a service of the Windows
// host: here each of those functions fails (NotSupportedException), as a call into a missing
// system library does, and the callers' own error paths take over. Win32Wrapper, as WindowProxy in
// CaptureControllerKit, reaches this program's own windows only.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	public static class Win32
	{
		public const uint WM_GETFONT = 0x0031;
		public const uint LVM_GETITEMRECT = 0x100E;
		public const uint LVM_GETHOTITEM = 0x103D;

		[Flags]
		public enum ProcessAccessFlags : uint
		{
			VM_OPERATION = 0x0008,
			VM_READ = 0x0010,
			VM_WRITE = 0x0020,
			QUERY_INFORMATION = 0x0400
		}

		[Flags]
		public enum AllocationType : uint
		{
			Commit = 0x1000,
			Release = 0x8000
		}

		[Flags]
		public enum MemoryProtection : uint
		{
			ReadWrite = 0x04
		}

		[Flags]
		public enum SendMessageTimeoutFlags : uint
		{
			SMTO_ABORTIFHUNG = 0x0002
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		static Exception NoHost(string function)
		{
			return new NotSupportedException(function + ": other programs' windows and memory are reached through the Windows host, which is not here.");
		}

		public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam) { throw NoHost("SendMessage"); }
		public static IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags flags, uint timeout, out UIntPtr result) { throw NoHost("SendMessageTimeout"); }
		public static uint RegisterWindowMessage(string name) { throw NoHost("RegisterWindowMessage"); }
		public static object ObjectFromLresult(UIntPtr lResult, Guid iid, IntPtr wParam) { throw NoHost("ObjectFromLresult"); }
		public static uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId) { throw NoHost("GetWindowThreadProcessId"); }
		public static IntPtr OpenProcess(ProcessAccessFlags access, bool inheritHandle, int processId) { throw NoHost("OpenProcess"); }
		public static bool CloseHandle(IntPtr handle) { throw NoHost("CloseHandle"); }
		public static IntPtr VirtualAllocEx(IntPtr process, IntPtr address, uint size, AllocationType type, MemoryProtection protect) { throw NoHost("VirtualAllocEx"); }
		public static bool VirtualFreeEx(IntPtr process, IntPtr address, uint size, AllocationType type) { throw NoHost("VirtualFreeEx"); }
		public static bool WriteProcessMemory(IntPtr process, IntPtr address, IntPtr buffer, uint size, out int written) { throw NoHost("WriteProcessMemory"); }
		public static bool ReadProcessMemory(IntPtr process, IntPtr address, IntPtr buffer, int size, out int read) { throw NoHost("ReadProcessMemory"); }
	}

	/// <summary>Window helpers over Win32; a handle that is none of this program's windows gives an empty answer.</summary>
	public static class Win32Wrapper
	{
		public static Rectangle RECT2Rectangle(Win32.RECT r)
		{
			return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
		}

		public static Rectangle GetWindowClientScreenRectangle(IntPtr hWnd)
		{
			Control c = Control.FromHandle(hWnd);
			return c == null ? Rectangle.Empty : c.RectangleToScreen(c.ClientRectangle);
		}

		public static string GetWindowText(IntPtr hWnd)
		{
			Control c = Control.FromHandle(hWnd);
			return c == null ? "" : c.Text;
		}

		/// <summary>The text of a control in any process (WM_GETTEXT), where GetWindowText reads only this program's.</summary>
		public static string GetRemoteWindowText(IntPtr hWnd)
		{
			return GetWindowText(hWnd);
		}

		public static int SendMessageInt(IntPtr hWnd, uint msg, int wParam, int lParam)
		{
			return (int)Win32.SendMessage(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
		}

		public static Rectangle GetForegroundWindowRectangle()
		{
			Form f = Form.ActiveForm;
			return f == null ? Rectangle.Empty : f.Bounds;
		}

		/// <summary>Brings the window to the front even when another program has the focus.</summary>
		public static void ForceSetForegroundWindow(IntPtr hWnd)
		{
			Form f = Control.FromHandle(hWnd) as Form;
			if (f != null)
				f.Activate();
		}
	}
}
