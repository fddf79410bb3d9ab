/*
 * Captures a snapshot of a standard edit control from its window handle: its client rectangle in
 * screen coordinates, its text read through a remote-window helper, and the font handle returned
 * by WM_GETFONT. Callers test the window class name with Matches and then call TryLoad, which
 * turns any exception during capture into a null result.
 */
using System;
using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicRecorderKit
{
    internal class EditControl
    {
        private readonly Rectangle mClientRectangle;
        private readonly string mText;
        private readonly IntPtr mFont;

        internal static bool Matches(string className)
        {
            return className == "Edit";
        }
        internal static EditControl TryLoad(IntPtr handle)
        {
            try
            {
                return Load(handle);
            }
            catch
            {
                return null;
            }
        }
        private static EditControl Load(IntPtr handle)
        {
            Rectangle clientRectangle = Win32Wrapper.GetWindowClientScreenRectangle(handle);
            string text = Win32Wrapper.GetRemoteWindowText(handle);
            // WM_GETFONT returns the control's font handle, or zero when the control draws with
            // the system font.
            IntPtr font = Win32.SendMessage(handle, Win32.WM_GETFONT, IntPtr.Zero, IntPtr.Zero);
            return new EditControl(clientRectangle, text, font);
        }

        internal Rectangle ClientRectangle
        {
            get { return mClientRectangle; }
        }
        internal string Text
        {
            get { return mText; }
        }
        internal IntPtr Font
        {
            get { return mFont; }
        }
        private EditControl(Rectangle clientRectangle, string text, IntPtr font)
        {
            mClientRectangle = clientRectangle;
            mText = text;
            mFont = font;
        }
    }
}
