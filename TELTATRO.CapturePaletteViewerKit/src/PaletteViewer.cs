/*
 * Hosts a palette view inside the editor framework and sets up the palette files it shows. Init
 * creates the view, writes a default user palette and three factory palette files whenever they
 * are missing, chooses a startup palette, and loads the factory and user palette lists. Opening a
 * url runs through Open1, which loads a PaletteFile and passes it to Open(PaletteFile); that
 * method records the url in the recent files and in mOpenedPalettes and hands the file to the
 * view. The open, new and delete commands are routed through OnCommand. During its update phase,
 * the open command builds its drop-down list from CollectPalettes, which reads mOpenedPalettes and
 * mFactoryPalettes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;

using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorApi.Ids;
using TELTATRO.CaptureEditorApi.Html;

namespace TELTATRO.CapturePaletteViewerKit
{
	/// <summary>
	///   PaletteViewer is a <see cref="Pane"/>-based editor that
	///   is built on top of the <see cref="AppKit"/> application
	///   building framework. Its main responsibility is to provide
	///   functionality and user interface support for viewing 
	///   palettes.
	/// </summary>
	public class PaletteViewer : Editor
{

// Url Classification

	/// <summary>
	///   Initializes the given <see cref="OpenFileDialog"/> to
	///   only show Capture Palette files.
	/// </summary>
	///
	protected override void InitOpenFileDialog(OpenFileDialog dlg)
	{
		// The filter is a run of description|pattern pairs joined by "|". It starts from an empty
		// string so the appends build it from scratch. FilterIndex is 1-based, so the .capal
		// pattern is selected first.
		dlg.Filter  = "";
		dlg.Filter += "Capture Palette files (*.capal)|*.capal";
		dlg.Filter += "|All files (*.*)|*.*";
		dlg.FilterIndex      = 1;
		dlg.RestoreDirectory = true;
	}

	/// <summary>
	///   Thin-wrapper to open the palette at the given
	///   <see cref="IUrl"/>. 
	///   
	/// <para>
	///   The method takes care of setting the read-only state
	///   of this <see cref="PaletteViewer"/>, creating a 
	///   <see cref="PaletteFile"/> and calling <see cref="Open(PaletteFile)"/>.
	/// </para>
	/// </summary>
	///
	protected override void Open1(IUrl url)
	{
		// A url that lies under the application's startup path opens read-only. ReadOnly is set
		// before the file is loaded, so it has already changed even if Load throws.
		ReadOnly = Url.StartupPath.IsPrefixOf(url);

		// The loaded file is passed on to Open and is not disposed here.
		PaletteFile file = new PaletteFile();
		file.Load(url);
		Open(file);
	}

	protected void Open(PaletteFile file)
	{
		// Every palette opened goes in the recent files, so the last one opens again.
		AddRecentFile(file.SourceUrl);

		// AddUnique keeps one entry per url, so reopening a palette does not duplicate it in the
		// list that CollectPalettes reads; ToUrl converts the IUrl to the Url type the list holds.
		mOpenedPalettes.AddUnique(file.SourceUrl.ToUrl());

		// The view receives the file only after both lists have been updated.
		mPaletteView.Open(file);
	}

	public void TryInstallUserPalette()
	{
		// The user palette's location comes from CapturePaletteInterchange, the same source
		// GetUserPalette uses everywhere else in this class.
		IUrl url = GetUserPalette();

		// An existing user palette is never overwritten; the default content is written only when
		// no file is present.
		if (url.DoesFileExist())
			return;

		// The file is declared outside the try so that the finally block can dispose it whether
		// saving succeeds or fails.
		PaletteFile file = null;
		try {
			file = new PaletteFile();
			file.SourceUrl = url;		// so that url is grounded in root file

			XmlNode shapeNode = null;

			// bubble
			shapeNode = XmlNodeWrapper.AddChild(file.Shapes,"Shape");
			// Every attribute value is written as a string. This one bubble carries the same
			// attributes and line color (#4169e1) as the fourth shape in BubblesInnerXml.
			XmlNodeWrapper.SetAttribute(shapeNode,"Type",             "Bubble");
			XmlNodeWrapper.SetAttribute(shapeNode,"Width",                 "100");
			XmlNodeWrapper.SetAttribute(shapeNode,"Height",                 "30");
			XmlNodeWrapper.SetAttribute(shapeNode,"TipX",                   "20");
			XmlNodeWrapper.SetAttribute(shapeNode,"TipY",                   "40");

			XmlNodeWrapper.SetAttribute(shapeNode,"LineWidth",               "2");
			XmlNodeWrapper.SetAttribute(shapeNode,"LineColor",        "#4169e1");

			XmlNodeWrapper.SetAttribute(shapeNode,"BackgroundType",   "GradientNS");
			XmlNodeWrapper.SetAttribute(shapeNode,"BackgroundColor",  "#ffffff");
			XmlNodeWrapper.SetAttribute(shapeNode,"BackgroundColorAlt","#eeeeee");

			XmlNodeWrapper.SetAttribute(shapeNode,"EnableShadow",       "True");
			XmlNodeWrapper.SetAttribute(shapeNode,"ShadowDX",                "4");
			XmlNodeWrapper.SetAttribute(shapeNode,"ShadowDY",                "4");
			XmlNodeWrapper.SetAttribute(shapeNode,"ShadowColor",      "#696969");
			XmlNodeWrapper.SetAttribute(shapeNode,"ShadowTransparency",    "0.7");

			// The bubble's text content becomes "My Bubble", stored as the element's inner text
			// rather than as an attribute.
			shapeNode.InnerText = "My Bubble";

			// Save takes no url, so it relies on the SourceUrl set above. Any exception here is
			// swallowed by the empty catch. If nothing was written, the existence check lets a
			// later call try again.
			file.Save();
		} catch {
		} finally {
			// Disposal happens on both the success path and the failure path.
			if (file != null)
				file.Dispose();
		}
	}

	/// <summary>
	/// Holds eighteen Polyline arrow shapes: six line colors repeated in three groups. The first
	/// group has width 3 and one head. The second adds ArrowHeads="ends". The third has width 10
	/// with 24-unit heads. It is a fragment of sibling elements with no root, assigned as the
	/// InnerXml of the Shapes node. The \r\n breaks only lay out the saved text.
	/// </summary>
	private const string ArrowsInnerXml =
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#c00000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#333333\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#333333\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#000080\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#000080\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#ff9900\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#ff9900\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#008000\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#008000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#9966cc\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#9966cc\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#c00000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#333333\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#333333\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#000080\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#000080\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#ff9900\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#ff9900\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#008000\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#008000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"3,14,54,14\"\r\n" +
		"  LineWidth=\"3\"\r\n" +
		"  LineColor=\"#9966cc\"\r\n" +
		"  ArrowHeads=\"ends\"\r\n" +
		"  ArrowHeadCenterLength=\"12\"\r\n" +
		"  ArrowHeadLength=\"12\"\r\n" +
		"  ArrowHeadColor=\"#9966cc\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#c00000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#333333\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#333333\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#000080\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#000080\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#ff9900\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#ff9900\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#008000\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#008000\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Polyline\"\r\n" +
		"  Coordinates=\"6,23,60,23\"\r\n" +
		"  LineWidth=\"10\"\r\n" +
		"  LineColor=\"#9966cc\"\r\n" +
		"  ArrowHeadCenterLength=\"24\"\r\n" +
		"  ArrowHeadLength=\"24\"\r\n" +
		"  ArrowHeadWidth=\"24\"\r\n" +
		"  ArrowHeadColor=\"#9966cc\" />";

	/// <summary>
	/// Holds eight Bubble shapes using four line colors. The first four have a drop shadow; the
	/// last four repeat the same colors without any shadow attributes.
	/// </summary>
	private const string BubblesInnerXml =
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#31859b\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#3f6c19\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#4169e1\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#31859b\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#3f6c19\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Bubble\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  TipX=\"20\"\r\n" +
		"  TipY=\"40\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#4169e1\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\" />";

	/// <summary>
	/// Holds thirteen Rectangle shapes. The first five are borderless fills (LineWidth 0) with
	/// shadows. The next four are outlined gradient boxes with shadows. The last four are outlined
	/// boxes with a CornerRadius of 10 and a transparent background.
	/// </summary>
	private const string RectanglesInnerXml =
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"0\"\r\n" +
		"  BackgroundColor=\"#e5f5d7\"\r\n" +
		"  EnableShadow=\"true\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"0\"\r\n" +
		"  BackgroundColor=\"#c6d9f0\"\r\n" +
		"  EnableShadow=\"true\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"0\"\r\n" +
		"  BackgroundColor=\"#f8d1d3\"\r\n" +
		"  EnableShadow=\"true\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"0\"\r\n" +
		"  BackgroundColor=\"#ffff80\"\r\n" +
		"  EnableShadow=\"true\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"0\"\r\n" +
		"  BackgroundColor=\"#e4e4ef\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#31859b\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#3f6c19\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#4169e1\"\r\n" +
		"  BackgroundType=\"GradientNS\"\r\n" +
		"  BackgroundColor=\"#ffffff\"\r\n" +
		"  BackgroundColorAlt=\"#eeeeee\"\r\n" +
		"  EnableShadow=\"True\"\r\n" +
		"  ShadowDX=\"4\"\r\n" +
		"  ShadowDY=\"4\"\r\n" +
		"  ShadowColor=\"#696969\"\r\n" +
		"  ShadowTransparency=\"0.7\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  CornerRadius=\"10\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#c00000\"\r\n" +
		"  BackgroundColor=\"transparent\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  CornerRadius=\"10\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#31859b\"\r\n" +
		"  BackgroundColor=\"transparent\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  CornerRadius=\"10\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#3f6c19\"\r\n" +
		"  BackgroundColor=\"transparent\" />\r\n" +
		"<Shape\r\n" +
		"  Type=\"Rectangle\"\r\n" +
		"  Width=\"100\"\r\n" +
		"  Height=\"30\"\r\n" +
		"  CornerRadius=\"10\"\r\n" +
		"  LineWidth=\"2\"\r\n" +
		"  LineColor=\"#4169e1\"\r\n" +
		"  BackgroundColor=\"transparent\" />";

	/// <summary>
	/// Writes three named palette files into the palettes folder, and each one only if it does not
	/// already exist, so files a user has changed are left alone.
	/// </summary>
	private void TryInstallFactoryPalettes()
	{
		PaletteFile file = null;
		IUrl url = null;
		IUrl folderUrl = CapturePaletteInterchange.GetPalettesFolder();

		try {
			// AddFile builds the url of the named file inside the palettes folder; the existence
			// check then decides whether to write it.
			url = folderUrl.AddFile("MyArrows.capal");
			if (!url.DoesFileExist())
			{
				file = new PaletteFile();
				file.SourceUrl = url;		// so that url is grounded in root file
				// Assigning InnerXml replaces whatever the Shapes node held with the whole
				// fragment in one step.
				file.Shapes.InnerXml = ArrowsInnerXml;
				file.Save();
				// Disposing the file and setting it to null after each save means the finally
				// block only disposes a file that was still open when an exception hit. It also
				// lets the next block reuse the variable.
				file.Dispose();
				file = null;
			}
		
			url = folderUrl.AddFile("MyBubbles.capal");
			if (!url.DoesFileExist())
			{
				file = new PaletteFile();
				file.SourceUrl = url;		// so that url is grounded in root file
				file.Shapes.InnerXml = BubblesInnerXml;
				file.Save();
				file.Dispose();
				file = null;
			}
		
			url = folderUrl.AddFile("MyRectangles.capal");
			if (!url.DoesFileExist())
			{
				file = new PaletteFile();
				file.SourceUrl = url;		// so that url is grounded in root file
				file.Shapes.InnerXml = RectanglesInnerXml;
				file.Save();
				file.Dispose();
				file = null;
			}

		} catch {
		} finally {
			// If an exception stops the sequence, files written earlier remain and the later ones
			// are skipped until the next call.
			if (file != null)
				file.Dispose();
		}
	}

	/// <summary>
	/// Both lists start empty and are replaced in Init by the lists read from
	/// CapturePaletteInterchange; mOpenedPalettes also grows as palettes are opened.
	/// </summary>
	private UrlList mFactoryPalettes = new UrlList();
	private UrlList mOpenedPalettes  = new UrlList();

	protected UrlList CollectPalettes()
	{
		// The user palette is added without an existence check, unlike the opened and factory
		// palettes below.
		IUrl user = GetUserPalette();

		UrlList palettes = new UrlList();
		palettes.AddUnique(user.ToUrl());

		// Only opened palettes whose files still exist are offered. A deleted file is skipped here
		// but stays in mOpenedPalettes.
		foreach (Url url in mOpenedPalettes)
			if (url.DoesFileExist())
				palettes.AddUnique(url);

		// A factory palette that is also in the opened list appears once, because AddUnique
		// rejects the second entry.
		foreach (Url url in mFactoryPalettes)
			if (url.DoesFileExist())
				palettes.AddUnique(url);

		// Sorting fixes the order shown to the user, so the user palette does not keep the first
		// position it was added in.
		palettes.Sort();
		return palettes;
	}


	protected IUrl GetUserPalette()
	{
		return CapturePaletteInterchange.GetUserPalette();
	}

// Construction/Destruction

	/// <summary>
	///   Initializes a new instance of the <see cref="PaletteViewer"/>
	///   class.
	/// </summary>
	///
	public PaletteViewer() : base()
	{
		// Sets the context help identifier this editor passes to the help system.
		HelpSystemCSHID    = "Palettes_Window";
	}

	/// <summary>
	///   Cleans up any resources being used.
	/// </summary>
	///
	protected override void Dispose(bool disposing)
	{
		// No resources beyond the base editor's are released here.
		base.Dispose(disposing);
	}

	public override void Init()
	{
		// The order matters. The view must exist before anything touches mPaletteView. The
		// installers run before the palette lists are read, so newly written files exist on disk
		// by the time the lists are fetched.
		base.Init();

		InitPaletteView();

		TryInstallUserPalette();
		TryInstallFactoryPalettes();

		// A startup url supplied from outside takes priority; the last palette used is only a
		// fallback.
		if (StartUpUrl == null)
			StartUpUrl = CapturePaletteInterchange.GetLastPalette(this);

		// These assignments replace the field lists outright, so whatever they held before Init is
		// dropped.
		mFactoryPalettes = CapturePaletteInterchange.GetFactoryPalettes();
		mOpenedPalettes  = CapturePaletteInterchange.GetUserPalettes();

		// Without panes, the view goes straight into EditorBody. Child index 0 puts it at the
		// front of the z-order, so as a Fill-docked control it takes the space left by the other
		// docked controls. With panes, NewPaneView supplies the view instead.
		if (!CanUsePanes) {
			EditorBody.Controls.Add(mPaletteView);
			EditorBody.Controls.SetChildIndex(mPaletteView,0);
		}
	}

	/// <summary>
	///   Hook for initializing child capabilities.
	/// </summary>
	protected override void InitEmbeddedCapabilities()
	{
		// No capabilities are added beyond the base editor's.
		base.InitEmbeddedCapabilities();
	}

	/// <summary>
	///   Creates the <see cref="PaletteView"/> that is
	///   embedded in this editor instance.
	/// </summary>
	///
	public virtual void InitPaletteView()
	{
		// InitPaletteView is virtual, so an override must still assign mPaletteView. Init,
		// NewPaneView and SelectPrimary all use this field without a null check.
		mPaletteView = new PaletteView();
		mPaletteView.Dock        = DockStyle.Fill;
		mPaletteView.BackColor   = System.Drawing.Color.White;
		mPaletteView.AllowDrop   = true;
	}

// Editor Capability Overrides

 	/// <summary>
	///   Assigns the primary keyboard focus within
	///   this editor.
    /// </summary>
	public override void SelectPrimary()
	{
		// Keyboard focus goes directly to the embedded palette view.
		mPaletteView.Focus();
	}

// Toolbar Items

	/// <summary>
	///   Hooks standard palette commands into the given 
	///   <see cref="ToolStrip"/>.
	/// </summary>
	///
	protected override void BuildStandardToolStripItems(ToolStrip strip)
	{
		// A separator goes before the three palette commands, and the order of the AddTo calls
		// sets their order on the toolbar.
		Command.AddSeparatorTo(strip);

		(new FileOpenPaletteCommand()).AddTo(this,strip);
		(new FileNewPaletteCommand()).AddTo(this,strip);
		(new FileDeletePaletteCommand()).AddTo(this,strip);
	}

// Menu Items

	protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
	{
		// A separator follows the base debug items.
		base.BuildDebugMenuItems(menu);
		Command.AddSeparatorTo(menu);
	}

	protected override void BuildViewMenuItems(ToolStripMenuItem menu)
	{
		// A separator follows the base view menu items.
		base.BuildViewMenuItems(menu);
		Command.AddSeparatorTo(menu);
	}

// Pane Support

	protected override IPaneView NewPaneView(Pane pod)
	{
		// Only the pane named "_MainView" receives the palette view, titled "Palette"; each such
		// request returns the same instance. Other panes fall back to the base editor.
		if (pod.Name == "_MainView") {
			pod.Title = "Palette";
			return mPaletteView;
		} else {
			return base.NewPaneView(pod);
		}
	}

	/// <summary>
	///   Initializes the given <see cref="SaveFileDialog"/> to
	///   only show Palette files.
	/// </summary>
	///
	protected override void InitSaveFileDialog(SaveFileDialog dlg)
	{
		// This matches the open dialog's filter but with the label "Palette files"; it uses the
		// same pair format and the same 1-based index.
		dlg.Filter  = "";
		dlg.Filter += "Palette files (*.capal)|*.capal";
		dlg.Filter += "|All files (*.*)|*.*";
		dlg.FilterIndex      = 1;
		dlg.RestoreDirectory = true;
	}

// Saving

	/// <summary>
	///   Overridden to serialize the <see cref="PaletteFile"/>
	///   content into a <see cref="MemoryStream"/>.
	/// </summary>
	///
	public override MemoryStream SaveToMemory(IUrl url)
	{
		// The content of the existing PaletteView
		// is saved, but is written to the given url.
		return mPaletteView.PaletteFile.SaveToMemory(url);
	}

// Commands =||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||=||

	/// <summary>
	///   Dispatches the palette file commands to their handlers.
	/// </summary>
	///
	public override bool OnCommand(CommandContext cc)
	{
		// Checks run in order and the first matching command type handles the context; any other
		// command goes to the base editor.
		if (cc.Command is FileOpenPaletteCommand)
			return OnFileOpenPaletteCommand(cc);

		if (cc.Command is FileNewPaletteCommand)
			return OnFileNewPaletteCommand(cc);

		if (cc.Command is FileDeletePaletteCommand)
			return OnFileDeletePaletteCommand(cc);

		return base.OnCommand(cc);
	}

	/// <summary>
	///   Handles <see cref="FileOpenPaletteCommand"/>.
	/// </summary>
	///
	protected bool OnFileOpenPaletteCommand(CommandContext cc)
	{
		// The cast throws if the argument is anything other than an IUrl or null. A null argument
		// is allowed and only skips the open at the end.
		IUrl url = (IUrl) cc.Argument;

		// The update phase only sets state for the user interface: the enabled flag, the label and
		// the list of items. It returns before any prompt or open happens.
		if (cc.InUpdate) {
			cc.Enabled = true;

			string readOnly = "Read-only";
			if (CurrentUrl != null) {
				string name = CurrentUrl.GetFileName();
				if (ReadOnly)
					name += " ("+readOnly+")";

				// The label is the current file's name, with " (Read-only)" appended when the
				// editor is read-only. With nothing open, Value is left unchanged.
				cc.Value = name;
			}

			// The item list is rebuilt only on request. The current url is added so that a palette
			// outside the collected set, for example one opened from elsewhere, still appears in
			// the list once.
			if (cc.LoadNewItems) {
				UrlList urls = CollectPalettes();
				if (CurrentUrl != null)
					urls.AddUnique(CurrentUrl.ToUrl());

				DialogItemList items = new DialogItemList();
				foreach (IUrl u in urls) {
					string n = u.GetFileName();
					// Each item uses the same startup-path rule as Open1, so a shipped palette is
					// labelled read-only before it is opened.
					if (Url.StartupPath.IsPrefixOf(u))
						n += " ("+readOnly+")";

					items.Add(new DialogItem(u,n));
				}
				cc.Items = items;
			}

			return true;
		}

		// Cancel aborts the command. Yes saves first and aborts if saving fails. No goes ahead and
		// discards unsaved changes.
		DialogResult dr = SaveBeforeOpen();
		if (dr == DialogResult.Cancel) {
			cc.Aborted = true;
			return true;
		}
	  
		if (dr == DialogResult.Yes && !Save()) {
			cc.Aborted = true;
			return true;
		}

		// A null argument opens nothing, but the command still reports that it was handled.
		if (url != null)
			Open(url);

		return true;
	}

	/// <summary>
	///   Handles <see cref="FileNewPaletteCommand"/>.
	/// </summary>
	///
	protected bool OnFileNewPaletteCommand(CommandContext cc)
	{
		IUrl o = (IUrl) cc.Argument;

		if (cc.InUpdate) {
			cc.Enabled = true;
			return true;
		}

		DialogResult dr = SaveBeforeOpen();
		if (dr == DialogResult.Cancel) {
			cc.Aborted = true;
			return true;
		}
	  
		if (dr == DialogResult.Yes && !Save()) {
			cc.Aborted = true;
			return true;
		}

		// The using block disposes the dialog once the new palette has been created or the dialog
		// has been cancelled.
		using (NewPaletteDialog dlg = new NewPaletteDialog()) {
			dr = dlg.Run(this);
			if (dr == DialogResult.Cancel) {
				cc.Aborted = true;
				return true;
			} else {
				IUrl url = dlg.EnteredUrl;

				// An empty palette is written to the entered url before opening, so the open loads
				// an existing file rather than a missing one.
				PaletteFile file = new PaletteFile();
				file.SourceUrl = url;
				file.Save();

				Open(url);
			}
		}

		return true;
	}

	/// <summary>
	///   Handles <see cref="FileDeletePaletteCommand"/>.
	/// </summary>
	///
	protected bool OnFileDeletePaletteCommand(CommandContext cc)
	{
		IUrl o = (IUrl) cc.Argument;

		if (cc.InUpdate) {
			// Delete is enabled only for a writable palette that is open and is not the user
			// palette, so the user palette cannot be removed this way.
			cc.Enabled = !ReadOnly && CurrentUrl != null && !CurrentUrl.Equals(GetUserPalette());
			return true;
		}

		// The execute path checks ReadOnly again and marks the command Failed rather than Aborted.
		if (ReadOnly) {
			cc.Failed = true;
			return true;
		}

		// The prompt shows the file system path of the current palette; declining it aborts the
		// command.
		UA.Format("Are you sure you want to send {0} to the Recycle Bin?",CurrentUrl.ToFileSystemPath());
		bool ok = UA.ConfirmYesNo();
		if (!ok) {
			cc.Aborted = true;
			return true;
		}

		// After a successful recycle, the editor opens the user palette. If the recycle fails,
		// nothing changes and the command returns true without being marked Failed.
		ok = UA.TryRecycleFile(CurrentUrl);
		if (ok)
			Open(GetUserPalette());	// go back home
			
		return true;
	}

// Saving

	public override string RegistryRoot
	{
		// A fixed name used as this editor's registry root key.
		get { return "PaletteViewer"; }
	}

	/// <summary>
	///   Gets the name to use to identify the kind of file
	///   which this <see cref="Editor"/> edits when it appears
	///   as a label or name to the user.
	/// </summary>
	/// 
	public override string TypeLabel
	{
		get { return "Palette"; }
	}

// Embedded Components

	private PaletteView mPaletteView;

	///	<summary>
	///		The instance of the <see cref="PaletteView"/>
	///		hosted inside the <see cref="PaletteViewer"/>.
	///	</summary>
	///	
	public PaletteView PaletteView
	{
		get { return mPaletteView; }
	}
}
}
