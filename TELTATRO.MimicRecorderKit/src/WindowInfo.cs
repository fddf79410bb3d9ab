using System;
using System.Windows.Interop;
using System.Windows;

using TELTATRO.CoreKit;
using SDP = System.Drawing.Point;
using SDS = System.Drawing.Size;
using SDR = System.Drawing.Rectangle;

namespace TELTATRO.MimicRecorderKit
{
    /// <summary>
    /// Information about a window that is scanned while pointing at it.
    /// </summary>
    /// <remarks>
    /// Uniquely identifies a recording position in an app e.g. typings on specific item in a tree view.
    /// The hash consists of the following:
    ///  - Window class name, e.g. "Edit"
    ///  - Font name, size and color
    ///  - Value text, e.g. "This is a text-box"
    ///  - Active rectangle, e.g. Rect(0, 0, 10, 10)
    /// </remarks>
    struct WindowInfo {

        /// <summary>
        /// All fields null or empty; IsDefault compares against this.
        /// </summary>
        public static readonly WindowInfo Default = new WindowInfo();

        /// <summary>Window's class name e.g. "Edit" or "Win32ListView"</summary>
        public readonly string ClassName;

        /// <summary>Window's font</summary>
        public readonly FontInfo Font;

        /// <summary>Window's value text</summary>
        public readonly string Text;

        /// <summary>Window client rectangle</summary>
        public readonly SDR ClientRectangle;

        /// <summary>Text at point where the window was scanned</summary>
        public readonly string HotItemText;

        /// <summary>Bounds of item where window was scanned</summary>
        public readonly SDR HotItemRectangle;

        /// <summary>Empty and default window info</summary>
        public bool IsDefault { get { return Equals(Default); } }

        public WindowInfo(string className, IntPtr font, string text, SDR clientRectangle, string hotItemText, SDR hotItemRectangle) {
            this.ClassName = className;
            // A zero font handle maps to the default font instead of reading a font.
            this.Font = font == IntPtr.Zero ? FontInfo.Default : new FontInfo(font);
            this.Text = text;
            this.ClientRectangle = clientRectangle;
            this.HotItemText = hotItemText;
            this.HotItemRectangle = hotItemRectangle;
        }

        public override bool Equals(object obj) {
            if (!(obj is WindowInfo)) {
                return false;
            }
            var other = (WindowInfo)obj;

            // Two infos are equal only when every field matches, so any change of text or
            // rectangle marks a different recording position.
            return
                ClassName == other.ClassName &&
                Font.Equals(other.Font) &&
                Text == other.Text &&
                ClientRectangle == other.ClientRectangle &&
                HotItemText == other.HotItemText &&
                HotItemRectangle == other.HotItemRectangle;
        }

        /// <summary>
        /// Sums the field hashes; a null class name, text or hot item text, which the
        /// default instance has, counts as zero.
        /// </summary>
        public override int GetHashCode() {
            return
                (ClassName == null ? 0 : ClassName.GetHashCode()) +
                Font.GetHashCode() +
                (Text == null ? 0 : Text.GetHashCode()) +
                ClientRectangle.GetHashCode() +
                (HotItemText == null ? 0 : HotItemText.GetHashCode()) +
                HotItemRectangle.GetHashCode();
        }
    }
}
