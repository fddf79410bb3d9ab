/*
 * Captures a window's client rectangle in screen coordinates and its text as an immutable
 * snapshot. Matches accepts any class name that contains "BUTTON", in any case.
 */
using System;
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicRecorderKit
{
	class ButtonControl
	{
		internal Rectangle ClientRectangle => mClientRectangle;
		private readonly Rectangle mClientRectangle;
		internal string Text => mText;
		private readonly string mText;

		private ButtonControl(Rectangle clientRectangle, string text)
		{
			mClientRectangle = clientRectangle;
			mText = text;
		}

		internal static bool Matches(string className)
		{
			return className.ToUpperInvariant().Contains("BUTTON");
		}

		/// <summary>
		/// Any exception thrown while reading the window is swallowed and reported as null, so
		/// callers must check the result.
		/// </summary>
		internal static ButtonControl TryLoad(IntPtr handle)
		{
			try
			{
				return Load(handle);
			}
			catch { }
			return null;
		}
		private static ButtonControl Load(IntPtr handle)
		{
			return new ButtonControl(Win32Wrapper.GetWindowClientScreenRectangle(handle), Win32Wrapper.GetWindowText(handle));
		}
	}
}
