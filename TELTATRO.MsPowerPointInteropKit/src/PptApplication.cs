// Stand-in for PowerPoint, the host program that this kit drives in the original and that can't be
// had here. It reads .pptx files (Open XML, as PowerPoint writes them from version 12 on) with the
// served package DocumentFormat.OpenXml: slides, shapes, their text, lines and fills, pictures,
// notes, masters, transitions and entrance animations, so that an import runs on a real .pptx.
// Exporting a slide or its background as a picture is rendering, which only PowerPoint does: the
// stand-in writes a blank (white) picture of the asked size. Binary .ppt files are refused.
using System;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using TELTATRO.CoreKit;

namespace TELTATRO.MsPowerPointInteropKit
{
	public enum PptFileType
	{
		ppSaveAsOpenXMLPresentation
	}

	public enum PptShapeType
	{
		Other,
		AutoShape,
		Callout,
		Group,
		Line,
		Picture
	}

	public enum PptAutoShapeType
	{
		Other,
		Oval
	}

	public enum PptAdvanceMode
	{
		OnClick,
		OnTime
	}

	/// <summary>Entrance effects of shapes and slide transitions (None when there is none or it has no match here).</summary>
	public enum PptEffect
	{
		None,
		BlindsVertical,
		BoxIn,
		BoxOut,
		CheckerboardAcross,
		CheckerboardDown,
		Circle,
		Diamond,
		Dissolve,
		DropDown,
		Expand,
		Fade,
		FlyLeft,
		FlyUp,
		PeekIn,
		RandomBars,
		RandomDots,
		Sqaures,
		Unravel,
		Zoom
	}

	public class PptApplication
	{
		/// <summary>The stand-in reads the Open XML format, which PowerPoint reads from version 12 on.</summary>
		public int MajorVersion
		{
			get { return 12; }
		}

		/// <summary>The stand-in is part of this program, so it is always there.</summary>
		public static bool IsPowerPointInstalled()
		{
			return true;
		}

		/// <summary>The compatibility pack adds Open XML to older versions; the stand-in reads it itself.</summary>
		public static bool IsCompatibilityPackInstalled()
		{
			return true;
		}

		/// <summary>
		/// Opens a .pptx file. The file is read into memory, so it stays free for copying; the
		/// stand-in never writes to it, so readOnly changes nothing.
		/// </summary>
		public PptPresentation OpenPresentation(IUrl source, bool readOnly)
		{
			string path = source.ToFileSystemPath();
			if (!path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
			{
				throw new NotSupportedException("Only PowerPoint's Open XML files (.pptx) can be read without PowerPoint: " + path);
			}
			MemoryStream stream = new MemoryStream(File.ReadAllBytes(path));
			return new PptPresentation(path, PresentationDocument.Open(stream, false));
		}
	}
}
