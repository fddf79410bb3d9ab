/*
 * Exposes, through a static read-only property, the semicolon-separated image extensions accepted
 * for frame backgrounds.
 */
using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;


namespace TELTATRO.MimicProjectKit {
	public class MimicSupportedFileExtensions {

		static string smFrameBackgroundImage = "png;bmp;jpg;jpeg;tif;tiff;gif";

		public static String FrameBackgroundImage { get { return smFrameBackgroundImage; } }

		public MimicSupportedFileExtensions() {
		}
	}
}
