/*
 * Compiles one movie into an HTML5 package: a page, a CSS file, a script describing every frame
 * and shape for a Kinetic canvas stage, PNG images, and mp4 or webm video carrying a mixed
 * soundtrack. Generate creates the folders, then runs GenerateHtml5MovieWrapper,
 * GenerateCanvasStylesheet, GenerateMovieJS and GenerateMoviePage in that order, because later
 * steps read timing arrays, files and frame properties left by earlier ones. Sounds are converted
 * with FFmpeg, then placed and mixed with SoX, while video clips are cut and joined with FFmpeg.
 * Single-file output loads the finished page in a hidden WebBrowser and encodes canvas captures
 * into one video.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SoundKit;
using TELTATRO.XmlKit;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Threading;

namespace TELTATRO.MimicCompilerKit
{
	/// <summary>
	/// Holds per-run state in its fields, so an instance works on one movie at a time: the folder
	/// fields and mCurrentMovie are set at the start of Generate, and the lists and timing arrays
	/// are filled during that same run and read by later steps.
	/// </summary>
	public class Html5Compiler : WebBasedCompiler
	{
		/// <summary>
		/// Shown in the page's incompatibility overlay by VerifyBrowserCompatibility when only
		/// H.264 output exists and the browser is neither IE nor WebKit. The HTML tags are kept
		/// because the text is inserted with jQuery's html().
		/// </summary>
		private static readonly string H264msg = "This browser does not support the H.264 output format. Please try the latest version of one of the following browsers:<br/><br/>Google Chrome<br/>Microsoft Internet Explorer<br/>Apple Safari (requires Quicktime on Windows)";
		/// <summary>
		/// Shown when only WebM output exists and the browser is not Firefox, Opera or Chrome by
		/// the jQuery browser flags.
		/// </summary>
		private static readonly string WebMmsg = "This browser does not support the WebM output format. Please try the latest version of one of the following browsers:<br/><br/>Google Chrome<br/>Mozilla Firefox<br/>Opera";
		/// <summary>
		/// Shown to Internet Explorer when Modernizr reports no canvas or no video support, before
		/// any format check.
		/// </summary>
		private static readonly string IEmsg = "This version of Microsoft Internet Explorer does not support the Html5 standards required to play this movie. Please try with <strong>Internet Explorer 9 or later.</strong>";
		/// <summary>
		/// Selects the FFmpeg encoder arguments, the output extension (mp4 or webm) and the MIME
		/// type written on the video source element.
		/// </summary>
		protected enum Html5VideoType { H264, WebM }

		/// <summary>
		/// One JavaScript property entry per frame, appended in frame order by GenerateMovieJS.
		/// GenerateShape reads it by the same index when building frame hashes, so it must be
		/// filled before GenerateShape runs.
		/// </summary>
		private StringList mMovieProps = new StringList();
		/// <summary>
		/// One hash string per frame, appended by GenerateShape. RenderCanvas compares entry N with
		/// the hash file saved beside the rendered frame N+1 mpg to decide whether to render again,
		/// so its order must match mMovie.NormalFrames.
		/// </summary>
		private StringList mFrameHashCodes = new StringList();
		/// <summary>
		/// The movie being compiled, set in Generate before any generation step; shape, script and
		/// video code read its frames and inner size from here.
		/// </summary>
		private Movie mCurrentMovie;
		/// <summary>
		/// Folder of the generated page; image, sound, video and script paths written into the page
		/// are made relative to it.
		/// </summary>
		private IUrl mCurrentMovieFolder;
		/// <summary>
		/// css folder under the page folder; GenerateCanvasStylesheet writes one stylesheet per
		/// movie into it.
		/// </summary>
		private IUrl mStylesheetFolder;
		/// <summary>
		/// images/&lt;movie name with dashes&gt;; receives frame composites, RTF text images, shape
		/// bitmaps and cursor images, and its Name appears in the "images/{0}/{1}" paths written
		/// into the script.
		/// </summary>
		private IUrl mImageFolder;
		/// <summary>
		/// scripts folder under the page folder, holding the script written by GenerateMovieJS.
		/// </summary>
		private IUrl mJsFolder;
		/// <summary>
		/// sound/&lt;movie name with dashes&gt;; holds converted wavs, the intermediate folder of
		/// placed sounds and the master wav. CleanTemporaryFiles deletes the whole sound folder at
		/// the end of Generate.
		/// </summary>
		private IUrl mSoundFolder;
		/// <summary>
		/// videos/&lt;movie name with dashes&gt;; holds the intermediate clips, the interactive
		/// folder with the overlaid movies, and the single-file outputs.
		/// </summary>
		private IUrl mVideoFolder;
		/// <summary>
		/// Indexed by frame position; true where that frame stops earlier sounds. Filled together
		/// with the two arrays below by ProcessFrameSoundsAndDuration.
		/// </summary>
		private bool[] mStopPreviousSoundArray;
		/// <summary>
		/// Start of each frame in seconds, e.g. frames of 2000 and 1500 ms start at 0 and 2.
		/// </summary>
		private decimal[] mFrameStartTimeArray;
		/// <summary>
		/// Length of each frame in seconds; summed from a looping sound's frame onwards to find how
		/// many repeats it needs.
		/// </summary>
		private decimal[] mFrameTimeLengthArray;
		/// <summary>
		/// Sum of all frame lengths in seconds; sizes movie-wide loops and is the length the draft
		/// master audio is padded or trimmed to.
		/// </summary>
		private decimal mTotalDuration;
		/// <summary>
		/// Hidden browser for the single-file render; created on the render thread, then disposed
		/// and set to null once its document has completed.
		/// </summary>
		private WebBrowser mBrowserHost;
		/// <summary>
		/// Signalled by the page script's Initialized event and waited on in
		/// BrowserHost_DocumentCompleted; it starts unsignalled and, being auto-reset, releases one
		/// wait per signal.
		/// </summary>
		private AutoResetEvent mScriptInitialized = new AutoResetEvent(false);


		/// <summary>
		/// Normal-state fill; the hover and pressed wrappers below differ only in which style
		/// colours ShapeFillGenerator reads.
		/// </summary>
		protected string GenerateShapeFill(Style style, RectangleF rec, string shapeCategory)
		{
			return ShapeFillGenerator(style, rec, "normal", shapeCategory);
		}

		protected string GenerateHoverShapeFill(Style style, RectangleF rec, string shapeCategory)
		{
			return ShapeFillGenerator(style, rec, "hover", shapeCategory);
		}

		protected string GeneratePressedShapeFill(Style style, RectangleF rec, string shapeCategory)
		{
			return ShapeFillGenerator(style, rec, "pressed", shapeCategory);
		}

		/// <summary>
		/// Builds a JavaScript object literal for a solid fill or a two-colour linear gradient,
		/// with start and end points in the coordinate system of the given shape category.
		/// </summary>
		private string ShapeFillGenerator(Style style, RectangleF rec, string type, string shapeCategory)
		{
			StringBuilder sb = new StringBuilder();
			BackgroundType background;
			Color color1;
			Color color2;

			// Hover and pressed use their own colour pairs as given; only the normal state gets
			// the transparent-to-white substitution for backgrounds. Any type other than "hover"
			// or "pressed" selects the normal colours.
			if(type == "hover")
			{
				background = style.HoverBackgroundType;
				color1 = style.HoverBackgroundColor;
				color2 = style.HoverBackgroundColorAlt;
			}
			else if(type == "pressed")
			{
				background = style.PressedBackgroundType;
				color1 = style.PressedBackgroundColor;
				color2 = style.PressedBackgroundColorAlt;
			}
			else
			{
				background = style.BackgroundType;
				color1 = style.BackgroundColor;
				// When the background's second colour is transparent, gradients fade to white
				// instead, since the background has nothing under it to show through.
				if(shapeCategory == "background" && ColorTranslator.ToHtml(style.BackgroundColorAlt) == "Transparent")
					color2 = Color.White;
				else
					color2 = style.BackgroundColorAlt;
			}
			
			// Gradient points depend on where the shape has its origin: rect and background run
			// from the top-left corner, ellipse from the centre (a half-width each way), and every
			// other category from the absolute path bounds.
			switch(shapeCategory)
			{
				case "rect":
				case "background":
					// Coordinates run from 0 to the floored width or height, e.g. a 120.7 px wide
					// LeftToRight fill goes from [0, 0] to [120, 0].
					switch(background)
					{
						case BackgroundType.Solid:
							sb.Append("{type: \"solid\", color1: \"" + ColorTranslator.ToHtml(color1) + "\"}");
							break;
						case BackgroundType.LeftToRight:
							sb.Append("{type: \"leftright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width) + ", " + 0 + "]}");
							break;
						case BackgroundType.RightToLeft:
							sb.Append("{type: \"rightleft\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)rec.Width) + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + 0 + "]}");
							break;
						case BackgroundType.TopToBottom:
							sb.Append("{type: \"updown\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + System.Math.Floor((double)rec.Height) + "]}");
							break;
						case BackgroundType.BottomToTop:
							sb.Append("{type: \"downup\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)rec.Height) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + 0 + "]}");
							break;
						case BackgroundType.TopLeftToBottomRight:
							sb.Append("{type: \"topleftbottomright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width) + ", " + System.Math.Floor((double)rec.Height) + "]}");
							break;
						case BackgroundType.BottomLeftToTopRight:
							sb.Append("{type: \"bottomlefttopright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)rec.Height) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width) + ", " + 0 + "]}");
							break;
					}
					break;
				case "ellipse":
					// Each axis spans minus to plus half the size, floored separately, so a width
					// of 101 gives a start of -51 and an end of 50.
					switch(background)
					{
						case BackgroundType.Solid:
							sb.Append("{type: \"solid\", color1: \"" + ColorTranslator.ToHtml(color1) + "\"}");
							break;
						case BackgroundType.LeftToRight:
							sb.Append("{type: \"leftright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)-rec.Width / 2f) + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width / 2f) + ", " + 0 + "]}");
							break;
						case BackgroundType.RightToLeft:
							sb.Append("{type: \"rightleft\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)rec.Width / 2f) + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)-rec.Width / 2f) + ", " + 0 + "]}");
							break;
						case BackgroundType.TopToBottom:
							sb.Append("{type: \"updown\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)-rec.Height / 2f) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + System.Math.Floor((double)rec.Height / 2f) + "]}");
							break;
						case BackgroundType.BottomToTop:
							sb.Append("{type: \"downup\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)rec.Height / 2f) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + System.Math.Floor((double)-rec.Height / 2f) + "]}");
							break;
						case BackgroundType.TopLeftToBottomRight:
							sb.Append("{type: \"topleftbottomright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)-rec.Width / 2f) + ", " + System.Math.Floor((double)-rec.Height / 2f) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width / 2f) + ", " + System.Math.Floor((double)rec.Height / 2f) + "]}");
							break;
						case BackgroundType.BottomLeftToTopRight:
							sb.Append("{type: \"bottomlefttopright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)-rec.Width / 2f) + ", " + System.Math.Floor((double)rec.Height / 2f) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.Width / 2f) + ", " + System.Math.Floor((double)-rec.Height / 2f) + "]}");
							break;
					}
					break;
				default:
					// Path-based categories keep absolute coordinates: rec.X 30 with width 50
					// gives a LeftToRight fill from [30, 0] to [80, 0].
					switch(background)
					{
						case BackgroundType.Solid:
							sb.Append("{type: \"solid\", color1: \"" + ColorTranslator.ToHtml(color1) + "\"}");
							break;
						case BackgroundType.LeftToRight:
							sb.Append("{type: \"leftright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)rec.X) + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)(rec.X + rec.Width)) + ", " + 0 + "]}");
							break;
						case BackgroundType.RightToLeft:
							sb.Append("{type: \"rightleft\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)(rec.X + rec.Width)) + ", " + 0 + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)rec.X) + ", " + 0 + "]}");
							break;
						case BackgroundType.TopToBottom:
							sb.Append("{type: \"updown\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)rec.Y) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + System.Math.Floor((double)(rec.Y + rec.Height)) + "]}");
							break;
						case BackgroundType.BottomToTop:
							sb.Append("{type: \"downup\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + 0 + ", " + System.Math.Floor((double)(rec.Y + rec.Height)) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + 0 + ", " + System.Math.Floor((double)rec.Y) + "]}");
							break;
						case BackgroundType.TopLeftToBottomRight:
							sb.Append("{type: \"topleftbottomright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)rec.X) + ", " + System.Math.Floor((double)rec.Y) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)(rec.X + rec.Width)) + ", " + System.Math.Floor((double)(rec.Y + rec.Height)) + "]}");
							break;
						case BackgroundType.BottomLeftToTopRight:
							sb.Append("{type: \"bottomlefttopright\", color1: \"" + ColorTranslator.ToHtml(color1) + "\", start: [" + System.Math.Floor((double)rec.X) + ", " + System.Math.Floor((double)(rec.Y + rec.Height)) + "], color2: \"" + ColorTranslator.ToHtml(color2) + "\", end: [" + System.Math.Floor((double)(rec.X + rec.Width)) + ", " + System.Math.Floor((double)rec.Y) + "]}");
							break;
					}
					break;
			}
			// A background type with no case here leaves the builder empty, and "{}" is returned
			// so the surrounding shape literal still has a value for fill.
			return sb.Length == 0 ? "{}" : sb.ToString();
		}

		/// <summary>
		/// Normal-state text; the hover and pressed variants below are used for button states.
		/// </summary>
		protected string GenerateShapeText(Shape sourceShape)
		{
			return ShapeTextGenerator(sourceShape, "normal");
		}

		protected string GenerateHoverShapeText(Shape sourceShape)
		{
			return ShapeTextGenerator(sourceShape, "hover");
		}

		protected string GeneratePressedShapeText(Shape sourceShape)
		{
			return ShapeTextGenerator(sourceShape, "pressed");
		}

		/// <summary>
		/// Returns a JavaScript object literal for a shape's text: empty braces when there is no
		/// text and the shape is not a typing or input box, box geometry only for RTF shapes, and
		/// for plain text the string, box, alignment, font and colour. The type argument picks
		/// normal, hover or pressed font values as ShapeFillGenerator does for colours.
		/// </summary>
		protected string ShapeTextGenerator(Shape sourceShape, string type)
		{
			decimal fontSize;
			string align, verticalAlign;
			string fontSizeString, fontStyle, fontWeight;
			Color textFill;

			StringBuilder sb = new StringBuilder();
			sb.Append("{");

			// StringAlignment Near maps to left or top, Center to center or middle, and Far to
			// right or bottom.
			align = sourceShape.Style.TextAlign == StringAlignment.Center ? "center" : sourceShape.Style.TextAlign == StringAlignment.Near ? "left" : "right";
			verticalAlign = sourceShape.Style.VerticalAlign == StringAlignment.Center ? "middle" : sourceShape.Style.VerticalAlign == StringAlignment.Near ? "top" : "bottom";

			// For RTF text, only the text box geometry is written; the text itself comes from a
			// rendered image.
			if(!sourceShape.HasRtf)
			{
				// Typing and input boxes always get a full text entry, so their object carries
				// font and box data even when their Text is empty.
				if(!string.IsNullOrEmpty(sourceShape.Text) || sourceShape is TypingBoxShape || sourceShape is InputBoxShape)
				{
					if(type == "pressed")
					{
						fontSizeString = sourceShape.Style.PressedFontSize.Clone() as string;
						fontStyle = sourceShape.Style.PressedFontStyle;
						fontWeight = sourceShape.Style.PressedFontWeight;
						textFill = sourceShape.Style.PressedColor;
					}
					else if(type == "hover")
					{
						fontSizeString = sourceShape.Style.HoverFontSize.Clone() as string;
						fontStyle = sourceShape.Style.HoverFontStyle;
						fontWeight = sourceShape.Style.HoverFontWeight;
						textFill = sourceShape.Style.HoverColor;
					}
					else
					{
						fontSizeString = sourceShape.Style.FontSize.Clone() as string;
						fontStyle = sourceShape.Style.FontStyle;
						fontWeight = sourceShape.Style.FontWeight;
						textFill = sourceShape.Style.Color;
					}
					// A trailing "pt" is removed before parsing; on a parse failure TryParse
					// leaves 0, which gives font size 0.
					if(fontSizeString.EndsWith("pt"))
						fontSizeString = fontSizeString.Remove(fontSizeString.Length - 2);

					// The screen Graphics is used only to read the display DPI for the
					// point-to-pixel conversion.
					using(Graphics g = Graphics.FromHwnd(IntPtr.Zero))
					{
						float fontSizeFloat;
						float.TryParse(fontSizeString, out fontSizeFloat);
						// Points become pixels at the screen DPI: 12pt at 96 DPI gives 16 px.
						fontSize = Convert.ToDecimal((fontSizeFloat * g.DpiX) / 72); //converting pt to px
					}

					int paddingLeft = sourceShape.Style.PaddingLeft;
					int paddingRight = sourceShape.Style.PaddingRight;
					int paddingTop = sourceShape.Style.PaddingTop;
					int paddingBottom = sourceShape.Style.PaddingBottom;

					// The text is escaped for a double-quoted JavaScript literal; the position and
					// size come straight from TextBounds.
					sb.Append("text: \"" + StringHelpers.EscapeToJavascriptString(sourceShape.Text)
					+ "\", x: " + sourceShape.TextBounds.X
					+ ", y: " + sourceShape.TextBounds.Y
					+ ", width: " + sourceShape.TextBounds.Width
					+ ", height: " + sourceShape.TextBounds.Height
					+ ", align: \"" + align
					+ "\", fontSize: " + fontSize
					+ ", fontFamily: \"" + sourceShape.Style.FontFamily
					+ "\", fontStyle: \"" + fontStyle.ToLower()
					+ "\", fontWeight: \"" + fontWeight.ToLower()
					+ "\", textFill: \"" + ColorTranslator.ToHtml(textFill)
					+ "\", verticalAlign: \"" + verticalAlign
					+ "\""
					);
				}
			}
			else //shape has rtf
			{
				sb.Append("x: " + sourceShape.TextBounds.X
					+ ", y: " + sourceShape.TextBounds.Y
					+ ", width: " + sourceShape.TextBounds.Width
					+ ", height: " + sourceShape.TextBounds.Height
					+ ", verticalAlign: \"" + verticalAlign
					+ "\""
					);
			}
			sb.Append("}");
			return sb.ToString();
		}

		/// <summary>
		/// Returns an imageSource key ending in a comma for shapes with locally formatted RTF,
		/// otherwise null, which adds nothing when concatenated into the shape templates. rtfUrl is
		/// expected to be the result of RtfTextImageGenerator for the same shape, since its file
		/// name goes into the path.
		/// </summary>
		protected string SetRtfImage(IUrl rtfUrl, Shape rectShape)
		{
			if(rectShape.HasRtf && rectShape.RtfHasLocalFormatting)
			{
				string source = string.Format("images/{0}/{1}", mImageFolder.Name, rtfUrl.Name);
				return "imageSource: \"" + source + "\",";
			}
			return null;
		}

		/// <summary>
		/// Renders a shape's locally formatted RTF text to a PNG in the image folder and returns
		/// its URL, with the bitmap size in the out parameters. Returns null, leaving both sizes at
		/// 0, when the text is empty or the shape has no locally formatted RTF.
		/// </summary>
		protected IUrl RtfTextImageGenerator(Shape sourceShape, RectangleF textBounds, out int imageWidth, out int imageHeight)
		{
			Bitmap image = null;
			// width and height are not used; the bitmap's own size becomes the reported image
			// size.
			float width = textBounds.X;
			float height = textBounds.Y;
			Color backgroundColor = sourceShape.Style.BackgroundColor;
			IUrl imageUrl = null;
			imageWidth = 0;
			imageHeight = 0;

			if(string.IsNullOrEmpty(sourceShape.Text))
				return null;

			try
			{
				if(sourceShape.HasRtf && sourceShape.RtfHasLocalFormatting)
				{
					// The key colour must be opaque because MakeTransparent clears only pixels of
					// exactly that colour from the finished bitmap.
					if(backgroundColor.A == 0)
						backgroundColor = Color.FromArgb(128, 128, 127); //a transparent text bitmap screws things up in the process

					Size sizeOfText = new Size((int)Math.Round(textBounds.Width), (int) Math.Round(textBounds.Height));

					// Single-bit grid-fit rendering draws no anti-aliased edges, so every pixel is
					// either text or exactly the key colour, and MakeTransparent can clear the
					// whole background.
					image = sourceShape.CreateTextBitmap(backgroundColor, CellState.Normal, false, System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit);
					image.MakeTransparent(backgroundColor);

					imageWidth = image.Width;
					imageHeight = image.Height;

					// Naming the file by image hash removes duplicates: identical text bitmaps
					// share one PNG, and an existing file is not written again.
					imageUrl = mImageFolder.AddFile("text" + GetHash(image) + ".png");

					if(!imageUrl.DoesFileExist())
						image.Save(imageUrl.ToFileSystemPath(), ImageFormat.Png);
				}
			}
			finally
			{
				// The bitmap is disposed on every path, including when the save throws.
				if(image != null)
					image.Dispose();
			}
			return imageUrl;
		}

		/// <summary>
		/// Converts a GDI+ path into a JavaScript array of segment objects: start and line entries
		/// carry one point each, and bezier entries carry the three points of one cubic segment as
		/// six numbers. Every entry ends with a comma, the last one included.
		/// </summary>
		protected string GeneratePathPoints(GraphicsPath gp)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[");
			// Each PathTypes byte combines a point type with flag bits such as the close-subpath
			// marker; masking keeps only the type for the line and bezier tests.
			byte mask = (byte)PathPointType.PathTypeMask;
			byte start = (byte)PathPointType.Start;
			byte linesegment = (byte)PathPointType.Line;
			byte beziercurve = (byte)PathPointType.Bezier;
			PointF previousPoint = new PointF(0, 0);
			int bezierCount = 0;

			for(int i = 0; i < gp.PathPoints.Length; i++)
			{
				PointF point = new PointF(gp.PathPoints[i].X, gp.PathPoints[i].Y);
				if(gp.PathTypes[i] == start)
					sb.AppendLine("\t\t\t{type: \"start\", data: [" + gp.PathPoints[i].X + ", " + gp.PathPoints[i].Y + "]},");
				else if((gp.PathTypes[i] & mask) == linesegment)
					sb.AppendLine("\t\t\t{type: \"line\", data: [" + gp.PathPoints[i].X + ", " + gp.PathPoints[i].Y + "]},");
				else if((gp.PathTypes[i] & mask) == beziercurve)
				{
					// GDI+ stores each bezier segment as three points after its start point, so
					// three consecutive points are grouped into one "bezier" entry.
					if(bezierCount == 0)
					{
						sb.Append("\t\t\t{type: \"bezier\", data: [" + gp.PathPoints[i].X + ", " + gp.PathPoints[i].Y);
						bezierCount++;
					}
					else if(bezierCount == 1)
					{
						sb.Append(", " + gp.PathPoints[i].X + ", " + gp.PathPoints[i].Y);
						bezierCount++;
					}
					else if(bezierCount == 2)
					{
						sb.AppendLine(", " + gp.PathPoints[i].X + ", " + gp.PathPoints[i].Y + "]},");
						bezierCount = 0;
					}
				}
			}
			sb.Append("\t\t  ]");
			return sb.ToString();
		}

		/// <summary>
		/// Overload without an offset, so the points keep the path's own coordinates.
		/// </summary>
		protected string GeneratePolygonPoints(GraphicsPath gp)
		{
			return GeneratePolygonPoints(gp, new PointF(0, 0));
		}

		/// <summary>
		/// Flattens the path points into a JavaScript array x1, y1, x2, y2, ..., each shifted by
		/// offset; e.g. point (3, 4) with offset (100, 50) gives 103, 54. Every pair is followed by
		/// ", ", including the last one before the bracket.
		/// </summary>
		protected string GeneratePolygonPoints(GraphicsPath gp, PointF offset)
		{
			StringBuilder sb = new StringBuilder("[");

			foreach(PointF point in gp.PathPoints)
				sb.Append(point.X + offset.X + ", " + (point.Y + offset.Y) + ", ");

			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Returns the data keys of the frame border object: flat x, y polylines around the inner
		/// movie area, inset by fractions of BorderWidth. Border names not listed here, such as
		/// "none", give an empty string; GenerateFrameShapes writes no border for "none".
		/// </summary>
		protected string GenerateBorderPoints(Style style)
		{
			StringBuilder sb = new StringBuilder();

			switch(style.Border)
			{
				case "solid":
				case "dashed":
				case "dotted":
					// The border stroke is inset by half its width so it stays inside the canvas;
					// integer division applies, e.g. width 5 gives an inset of 2.
					sb.Append("data: [" + 0 + ", " + (style.BorderWidth / 2) + ", " + (Movie.InnerWidth - (style.BorderWidth / 2)) + ", " + (style.BorderWidth / 2) + ", " + (Movie.InnerWidth - (style.BorderWidth / 2)) + ", " + (Movie.InnerHeight - (style.BorderWidth / 2)) + ", " + (style.BorderWidth / 2) + ", " + (Movie.InnerHeight - (style.BorderWidth / 2)) + ", " + (style.BorderWidth / 2) + ", " + 0 + "]");
					break;
				case "double":
					// Two outlines: the outer one inset by BorderWidth/6 and the inner one by 5/6,
					// e.g. width 12 gives insets 2 and 10, with the inner line starting at 2/3 of
					// the width (8).
					sb.AppendLine("data1: [" + 0 + ", " + (style.BorderWidth / 6) + ", " + (Movie.InnerWidth - (style.BorderWidth / 6)) + ", " + (style.BorderWidth / 6) + ", " + (Movie.InnerWidth - (style.BorderWidth / 6)) + ", " + (Movie.InnerHeight - (style.BorderWidth / 6)) + ", " + (style.BorderWidth / 6) + ", " + (Movie.InnerHeight - (style.BorderWidth / 6)) + ", " + (style.BorderWidth / 6) + ", " + 0 + "],");
					sb.Append("\t\t\t\t\tdata2: [" + (style.BorderWidth * 2 / 3) + ", " + (style.BorderWidth * 5 / 6) + ", " + (Movie.InnerWidth - (style.BorderWidth * 5 / 6)) + ", " + (style.BorderWidth * 5 / 6) + ", " + (Movie.InnerWidth - (style.BorderWidth * 5 / 6)) + ", " + (Movie.InnerHeight - (style.BorderWidth * 5 / 6)) + ", " + (style.BorderWidth * 5 / 6) + ", " + (Movie.InnerHeight - (style.BorderWidth * 5 / 6)) + ", " + (style.BorderWidth * 5 / 6) + ", " + (style.BorderWidth * 2 / 3) + "]");
					break;
				case "groove":
				case "ridge":
					// data1 traces the left and top at a quarter of the width, data2 the right and
					// bottom at a quarter, and data3 an inner left-top line at three quarters;
					// e.g. width 8 gives insets 2 and 6.
					sb.AppendLine("data1: [" + 0 + ", " + (style.BorderWidth / 4) + ", " + (Movie.InnerWidth - (style.BorderWidth * 3 / 4)) + ", " + (style.BorderWidth / 4) + ", " + (Movie.InnerWidth - (style.BorderWidth * 3 / 4)) + ", " + (Movie.InnerHeight - (style.BorderWidth * 3 / 4)) + ", " + (style.BorderWidth / 4) + ", " + (Movie.InnerHeight - (style.BorderWidth * 3 / 4)) + ", " + (style.BorderWidth / 4) + ", " + 0 + "],");
					sb.AppendLine("\t\t\t\t\tdata2: [" + (Movie.InnerWidth - (style.BorderWidth / 4)) + ", " + 0 + ", " + (Movie.InnerWidth - (style.BorderWidth / 4)) + ", " + (Movie.InnerHeight - (style.BorderWidth / 4)) + ", " + 0 + ", " + (Movie.InnerHeight - (style.BorderWidth / 4)) + "],");
					sb.Append("\t\t\t\t\tdata3: [" + (style.BorderWidth * 3 / 4) + ", " + (Movie.InnerHeight - style.BorderWidth) + ", " + (style.BorderWidth * 3 / 4) + ", " + (style.BorderWidth * 3 / 4) + ", " + (Movie.InnerWidth - style.BorderWidth) + ", " + (style.BorderWidth * 3 / 4) + "]");
					break;
				case "inset":
				case "outset":
					// Four open lines: outer left-top (data1), inner left-top (data2), outer
					// right-bottom (data3) and inner right-bottom (data4), each inset by a quarter
					// or three quarters of the width.
					sb.AppendLine("data1: [" + (style.BorderWidth / 4) + ", " + (Movie.InnerHeight - (style.BorderWidth / 4)) + ", " + (style.BorderWidth / 4) + ", " + (style.BorderWidth / 4) + ", " + (Movie.InnerWidth - (style.BorderWidth / 4)) + ", " + (style.BorderWidth / 4) + "],");
					sb.AppendLine("\t\t\t\t\tdata2: [" + (style.BorderWidth * 3 / 4) + ", " + (Movie.InnerHeight - (style.BorderWidth)) + ", " + (style.BorderWidth * 3 / 4) + ", " + (style.BorderWidth * 3 / 4) + ", " + (Movie.InnerWidth - style.BorderWidth) + ", " + (style.BorderWidth * 3 / 4) + "],");
					sb.AppendLine("\tdata3: [" + (Movie.InnerWidth - (style.BorderWidth / 4)) + ", " + 0 + ", " + (Movie.InnerWidth - (style.BorderWidth / 4)) + ", " + (Movie.InnerHeight - (style.BorderWidth / 4)) + ", " + 0 + ", " + (Movie.InnerHeight - (style.BorderWidth / 4)) + "],");
					sb.AppendLine("\tdata4: [" + (Movie.InnerWidth - (style.BorderWidth * 3 / 4)) + ", " + (style.BorderWidth / 2) + ", " + (Movie.InnerWidth - (style.BorderWidth * 3 / 4)) + ", " + (Movie.InnerHeight - (style.BorderWidth * 3 / 4)) + ", " + (style.BorderWidth / 2) + ", " + (Movie.InnerHeight - (style.BorderWidth * 3 / 4)) + "]");
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds a JavaScript array with one object per arrow head or tail: the polygon moved to
		/// its line end, the centre of its bounds as x, y and offset, and the rounded angle from
		/// LineSlope. An empty collection gives "[]".
		/// </summary>
		protected string GenerateLineCap(ArrowHeadCollection headCollection)
		{
			StringBuilder sb = new StringBuilder();
			double angle = 0;
			string data = string.Empty;

			if(headCollection.Count > 0)
			{
				sb.AppendLine("[");
				foreach(ArrowHead arrowHead in headCollection)
				{
					RectangleF ahBounds = arrowHead.GetBounds();

					sb.AppendLine("\t\t\t{");

					if(arrowHead.IsHead)
					{
						// A head at End takes the slope from Start to End and a head at Start the
						// reverse; tails below use the opposite direction for each position.
						if(arrowHead.Position == ArrowPosition.End)
						{
							angle = arrowHead.LineSlope(arrowHead.Start, arrowHead.End);
							data = GeneratePolygonPoints(arrowHead.GraphicsPath, arrowHead.End);
						}
						else if(arrowHead.Position == ArrowPosition.Start)
						{
							angle = arrowHead.LineSlope(arrowHead.End, arrowHead.Start);
							data = GeneratePolygonPoints(arrowHead.GraphicsPath, arrowHead.Start);
						}

						sb.AppendLine("\t\t\t  data: " + data + ",");
						sb.AppendLine("\t\t\t  x: " + Math.Round(ahBounds.X + (ahBounds.Width / 2)) + ",");
						sb.AppendLine("\t\t\t  y: " + Math.Round(ahBounds.Y + (ahBounds.Height / 2)) + ",");
						sb.AppendLine("\t\t\t  angle: " + Math.Round(angle) + ",");
						sb.AppendLine("\t\t\t  offset: [" + Math.Round(ahBounds.X + ahBounds.Width / 2) + ", " + Math.Round(ahBounds.Y + ahBounds.Height / 2) + "]"); //it's not offset just where the head goes
					}
					else
					{
						if(arrowHead.Position == ArrowPosition.End)
						{
							angle = arrowHead.LineSlope(arrowHead.End, arrowHead.Start);
							data = GeneratePolygonPoints(arrowHead.GraphicsPath, arrowHead.End);
						}
						else if(arrowHead.Position == ArrowPosition.Start)
						{
							angle = arrowHead.LineSlope(arrowHead.Start, arrowHead.End);
							data = GeneratePolygonPoints(arrowHead.GraphicsPath, arrowHead.Start);
						}

						sb.AppendLine("\t\t\t  data: " + data + ",");
						sb.AppendLine("\t\t\t  x: " + Math.Round(ahBounds.X + (ahBounds.Width / 2)) + ",");
						sb.AppendLine("\t\t\t  y: " + Math.Round(ahBounds.Y + (ahBounds.Height / 2)) + ",");
						sb.AppendLine("\t\t\t  angle: " + Math.Round(angle) + ",");
						sb.AppendLine("\t\t\t  offset: [" + Math.Round(ahBounds.X + ahBounds.Width / 2) + ", " + Math.Round(ahBounds.Y + ahBounds.Height / 2) + "]"); //it's not offset just where the head goes
					}
					sb.AppendLine("\t\t\t},");
				}
				sb.Append("\t\t]");
			}
			else
				sb.Append("[]");

			return sb.ToString();			
		}
		
		/// <summary>
		/// Writes the PNG for a cursor oval's pointer, named after its lower-cased Cursor attribute
		/// (default "arrow"), e.g. arrow-cursor.png, and returns its URL.
		/// </summary>
		protected IUrl CreateCursorImage(CursorOvalShape sourceShape)
		{
			string cursor = sourceShape.GetSourceAttributeString("Cursor", "arrow");
			cursor = cursor.ToLowerInvariant();

			IUrl imageUrl = mImageFolder.AddFile(cursor + "-cursor.png");

			if(!imageUrl.DoesFileExist())
			{
				// An opaque near-white key colour is drawn behind the cursor and then made
				// transparent; the file is named by cursor type, so each type is written once.
				Color transparent = Color.FromArgb(255, 255, 254);
				using(var bitmap = sourceShape.CreateCursorBitmap(transparent))
				{
					bitmap.MakeTransparent(transparent);

					bitmap.Save(imageUrl.ToFileSystemPath(), ImageFormat.Png);
				}
			}
			
			if(sourceShape.SupportsRotation)
			{
				int rotation = sourceShape.Rotation;
			}

			return imageUrl;
		}

		/// <summary>
		/// Splits an action string into a function name and argument, then rewrites frame and
		/// section jumps into forms the page script understands. GotoFrame gets a one-based frame
		/// number, and every section jump becomes Open with a relative path to the target section's
		/// output. Unresolvable jumps and "Invalid Action" return null with a null argument; any
		/// other function passes through unchanged apart from escaping.
		/// </summary>
		protected string ExtractFunction(string str, out string arg)
		{
			string aFunction = StringHelpers.ExtractFunction(str, out arg);

			switch(aFunction)
			{
				case "GotoFrame":
					if(!string.IsNullOrEmpty(arg))
					{
						// Frame names become one-based indexes, e.g. frame index 0 is written as
						// "1".
						MovieFrame frame = mCurrentMovie.ResolveFrameLink(arg);
						if(frame != null)
						{
							aFunction = "GotoFrame";
							int argIndex = GetOneBasedArrayIndex(frame.FrameIndex);
							arg = argIndex.ToString();
						}
						else
						{
							LogWarning("GotoFrame action specified an invalid frame name.");
							aFunction = null;
							arg = null;
						}
					}
					else
					{
						LogWarning("GotoFrame action specified an invalid frame name.");
						aFunction = null;
						arg = null;
					}
					break;

				case "GotoFirstSection":
					if(mOutputMovies != null && mOutputMovies.Count > 0)
					{
						// All section jumps become "Open" with a path relative to the current
						// section's folder.
						int index = mOutputMovies.IndexOf(mCurrentOutputMovie);
						arg = mOutputMovies[0].ToRelative(mOutputMovies[index].ToFolder()).ToString();
						aFunction = "Open";
					}
					else
					{
						aFunction = null;
						arg = null;
					}
					break;

				case "GotoNextSection":
					if(mOutputMovies != null)
					{
						int index = mOutputMovies.IndexOf(mCurrentOutputMovie);
						// From the last section there is no next one, so the action is dropped.
						if(index < mOutputMovies.Count - 1)
						{
							arg = mOutputMovies[index + 1].ToRelative(mOutputMovies[index].ToFolder()).ToString();
							aFunction = "Open";
						}
						else
						{
							aFunction = null;
							arg = null;
						}
					}
					else
					{
						aFunction = null;
						arg = null;
					}
					break;

				case "GotoPreviousSection":
					if(mOutputMovies != null)
					{
						int index = mOutputMovies.IndexOf(mCurrentOutputMovie);
						// From the first section there is no previous one, so the action is
						// dropped.
						if(index > 0)
						{
							arg = mOutputMovies[index - 1].ToRelative(mOutputMovies[index].ToFolder()).ToString();
							aFunction = "Open";
						}
						else
						{
							aFunction = null;
							arg = null;
						}
					}
					else
					{
						aFunction = null;
						arg = null;
					}
					break;

				case "GotoLastSection":
					if(mOutputMovies != null && mOutputMovies.Count > 0)
					{
						int index = mOutputMovies.IndexOf(mCurrentOutputMovie);
						arg = mOutputMovies[mOutputMovies.Count - 1].ToRelative(mOutputMovies[index].ToFolder()).ToString();
						aFunction = "Open";
					}
					else
					{
						aFunction = null;
						arg = null;
					}
					break;

				// arg is the section name looked up in the project; without a project or a
				// matching section the action is dropped.
				case "GotoSection":
					if(mProject != null)
					{
						XmlNode section = mProject.FindSection(arg);
						if(section != null)
						{
							var index = section.GetChildIndex();
							// The section's position in the project is used as an index into the
							// output movie list, so the two must stay in the same order.
							if(mOutputMovies != null && mOutputMovies.Count > 0 && index < mOutputMovies.Count)
							{
								int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
								arg = mOutputMovies[index].ToRelative(mOutputMovies[currentIndex].ToFolder()).ToString();
								aFunction = "Open";
							}
							else
							{
								aFunction = null;
								arg = null;
							}
						}
						else
						{
							aFunction = null;
							arg = null;
						}
					}
					else
					{
						aFunction = null;
						arg = null;
					}
					break;

				case "Invalid Action":
					aFunction = null;
					arg = null;
					break;
			}
			// Both the name and the argument are escaped here, so callers can place them directly
			// inside quoted JavaScript strings.
			if(aFunction != null)
				aFunction = StringHelpers.EscapeToJavascriptString(aFunction);
			if(arg != null)
				arg = StringHelpers.EscapeToJavascriptString(arg);
			return aFunction;
		}


		/// <summary>
		/// The page names frames from 1 (frame1, frame2, ...), so zero-based indexes are shifted by
		/// one.
		/// </summary>
		protected static int GetOneBasedArrayIndex(int zeroBasedArrayIndex)
		{
			return zeroBasedArrayIndex + 1;
		}

		/// <summary>
		/// Content hash used to name generated PNGs, so identical bitmaps map to one file name and
		/// are saved once.
		/// </summary>
		protected static string GetHash(System.Drawing.Image image)
		{
			return HashAlgorithmWrapper.ComputeHash(image);
		}

		/// <summary>
		/// Converts absolute text bounds into coordinates inside a shape whose top-left is offsetX,
		/// offsetY and whose border is borderWidth wide: e.g. (110, 60, 80, 30) with offset (100,
		/// 50) and border 2 gives (12, 12, 76, 26).
		/// </summary>
		public static RectangleF GetRelativeTextBounds(RectangleF absoluteTextBounds, double offsetX, double offsetY, float borderWidth)
		{
			RectangleF ret = absoluteTextBounds;

			// adjust coordinates to be relative to rect
			ret.X -= (float)(offsetX - borderWidth);
			ret.Y -= (float)(offsetY - borderWidth);

			// adjust width/height to account for border-width
			ret.Width -= borderWidth * 2;
			ret.Height -= borderWidth * 2;

			return ret;
		}


		/// <summary>
		/// For each frame, writes the background PNG, then either cuts the frame's own video clip
		/// or adds the frame's length to the time waiting before the next clip. Images use the
		/// zero-based index (frame0.png), video clips the one-based number, and
		/// GenerateBackgroundShape looks the PNG up by the same zero-based name.
		/// </summary>
		protected void GenerateFrameBackgroundImagesAndVideo(MovieFrame frame, ref Image previousBitmapImage, ref decimal videoDuration)
		{
			// The cast assumes every normal frame is a MimicFrameFile; any other type throws
			// InvalidCastException.
			MimicFrameFile fileFrame = mMovie.NormalFrames[frame.FrameIndex];
            
			// write out the composite image
			if(frame.CompositeImage != null)
			{
				var image = frame.CompositeImage.AquireImage();
				var url = mImageFolder.AddFile("frame" + frame.FrameIndex + ".png");
				image.Save(url.ToFileSystemPath(), System.Drawing.Imaging.ImageFormat.Png);
				// The last composite image is kept so later frames flagged UsePreviousBitmap can
				// write the same picture under their own index.
				previousBitmapImage = image;
			}
			else if(frame.UsePreviousBitmap)
			{
				if(previousBitmapImage != null)
				{
					var url = mImageFolder.AddFile("frame" + frame.FrameIndex + ".png");
					previousBitmapImage.Save(url.ToFileSystemPath(), System.Drawing.Imaging.ImageFormat.Png);
				}
			}
			
			// E.g. two frames of 2000 and 1500 ms without video, followed by a video frame, hand
			// that frame a 3.5 s blank lead-in.
			if(fileFrame.HasVideo)
			{
				ExecContext.SetStatus2("Generating video for frame {0}...", frame.FrameIndex + 1);
				ExecContext.ThrowOnAborted();
				// The time collected since the last video frame is handed over as the blank
				// lead-in, then reset to 0.
				GenerateIntermediateVideo(fileFrame, videoDuration);
				videoDuration = 0;
			}
			else
				videoDuration += ((decimal)frame.TimeLength / 1000);
		}

		/// <summary>
		/// Writes up to two MPEG clips into videos/&lt;name&gt;/intermediate: a blank clip covering
		/// the time since the previous video frame, and the frame's own re-encoded wmv video.
		/// GenerateMasterVideo later finds them by these exact names, so the naming in both places
		/// must stay in step.
		/// </summary>
		private void GenerateIntermediateVideo(MimicFrameFile framefile, decimal videoSofarDuration)
		{
			string frameNumber = string.Empty;
			IUrl frameUrl = null;
			
			if(framefile != null)
			{
				frameUrl = framefile.GetVideoUrl();
				frameNumber = (framefile.FrameIndex + 1).ToString();
			}

			IUrl sofarVideoUrl = null;
			string arguments = string.Empty;
			string resolution = string.Empty; //default is to use source's
			string aspect = string.Empty;

			// The intermediate folder is shared by every frame of the run and removed by
			// CleanTemporaryFiles at the end of Generate.
			IUrl tempFolder = new Url(mVideoFolder + "intermediate");
			if(!tempFolder.DoesDirectoryExist())
				Directory.CreateDirectory(tempFolder.ToFileSystemPath());

			int innerWidth = mCurrentMovie.InnerWidth;
			int innerHeight = mCurrentMovie.InnerHeight;
			
			
			// Odd dimensions are rounded up to even, e.g. 801x601 becomes 802x602. The aspect
			// string below keeps the original 801:601, so the frame is stretched slightly rather
			// than cropped.
			if(mCurrentMovie.InnerWidth % 2 == 1)
				innerWidth = mCurrentMovie.InnerWidth + 1;

			if(mCurrentMovie.InnerHeight % 2 == 1)
				innerHeight = mCurrentMovie.InnerHeight + 1;
			
			resolution = innerWidth + "x" + innerHeight;

			// Time collected from frames without video is turned into one blank clip named after
			// the next video frame, so "frameN_silence.mpg" plays right before "frameN.mpg" when
			// they are joined.
			if(videoSofarDuration > 0)
			{
				sofarVideoUrl = tempFolder.AddFile("frame" + frameNumber + "_silence.mpg");

				aspect = mCurrentMovie.InnerWidth + ":" + mCurrentMovie.InnerHeight;
				// FFmpeg's color source gives a plain blank clip of the given length; -s and
				// -aspect give it the same frame size as the video clips so the later stream copy
				// joins clips of one size.
				arguments = "-filter_complex color -t " + videoSofarDuration + " -s " + resolution + " -aspect " + aspect + " \"" + sofarVideoUrl.ToFileSystemPath() + "\"";

				FFMPEGProcess.Run(arguments);
			}

			string all_cmd_args = string.Empty;

			// Only wmv sources become "frameN.mpg". Other frames, and the final call with a null
			// frame file, can produce at most the silence clip.
			if(frameUrl == null || !frameUrl.HasExtensionIn("wmv"))
				return;
			else
			{
				IUrl keyUrl = tempFolder.AddFile("frame" + (framefile.FrameIndex + 1) + ".mpg");
				// Each video frame is re-encoded at 25 fps and cut to the frame's own TimeLength,
				// e.g. 3500 ms gives "-t 3.5", so the clip lines up with the frame timeline.
				all_cmd_args = "-i \"" + frameUrl.ToFileSystemPath() + "\" -qscale:v 1 -r 25 -t " + (((decimal)framefile.TimeLength) / 1000) + " -s " + resolution + " \"" + keyUrl.ToFileSystemPath() + "\"";
				FFMPEGProcess.Run(all_cmd_args);
			}
		}

		/// <summary>
		/// Joins the intermediate clips into intermediate_all.mpg with FFmpeg's concat: protocol
		/// and -c copy, so nothing is re-encoded, then appends the trailing blank clip to give
		/// intermediate_all_padded.mpg, which OverlayMasterAudioAndVideo reads.
		/// </summary>
		private void GenerateMasterVideo()
		{
			string all_cmd_args = "-i concat:\"";
			IUrl tempFolder = mVideoFolder.AddFolder("intermediate");
			
			// Indexes 1..Count match the one-based names used when the intermediates were written;
			// for each index the silence part is added before the video part, matching their
			// playback order.
			for(int i = 1; i <= mCurrentMovie.Frames.Count; i++)
			{
				// Both names are tested for each frame number, and only the files that exist are
				// added to the list.
				IUrl silenceUrl = new Url(tempFolder.AddFile("frame" + i + "_silence.mpg"));
				IUrl dataUrl = new Url(tempFolder.AddFile("frame" + i + ".mpg"));
				
				if(silenceUrl.DoesFileExist())
					all_cmd_args = all_cmd_args + silenceUrl.ToFileSystemPath() + "|";
				if(dataUrl.DoesFileExist())
					all_cmd_args = all_cmd_args + dataUrl.ToFileSystemPath() + "|";
			}

			// No '|' means no intermediate file was found, so no concat is attempted and the
			// padded master is never created; the overlay step then falls back to
			// frame_silence.mpg.
			int lastIndex = all_cmd_args.LastIndexOf('|');
			if(lastIndex > -1)
			{
				// Drops the final '|', which would otherwise leave an empty name at the end of the
				// concat list.
				all_cmd_args = all_cmd_args.Remove(lastIndex, 1);
				all_cmd_args = all_cmd_args + "\" -c copy \"" + tempFolder.AddFile("intermediate_all.mpg").ToFileSystemPath() + "\"";
			}
			else
				return;

			FFMPEGProcess.Run(all_cmd_args);

			// Appends "frame_silence.mpg", the trailing blank clip made by the final
			// GenerateIntermediateVideo(null, ...) call. Its name has no frame number because a
			// null frame file leaves frameNumber empty.
			all_cmd_args = "-i concat:\"" + tempFolder.AddFile("intermediate_all.mpg").ToFileSystemPath() + "\"|\"" + tempFolder.AddFile("frame_silence.mpg").ToFileSystemPath() + "\" -c copy \"" + tempFolder.AddFile("intermediate_all_padded.mpg").ToFileSystemPath() + "\"";
			FFMPEGProcess.Run(all_cmd_args);  
		}


		/// <summary>
		/// Adds a video element with id movie_media to the movie div and one source child per
		/// requested format, H.264 first, each pointing at a movie made by
		/// OverlayMasterAudioAndVideo.
		/// </summary>
		private void GenerateFinalVideoWithMasterAudio(XmlNode parent)
		{
			bool generateH264 = GenerateH264;
			bool generateWebM = GenerateWebM;

			//master switch off, turn on webm
			if(!generateH264 && !generateWebM)
				generateWebM = true;

			var videoNode = parent.AddChild("video");

			videoNode.SetAttribute("id", "movie_media");
			videoNode.SetAttribute("preload", "auto");
			videoNode.SetAttribute("width", mCurrentMovie.InnerWidth);
			videoNode.SetAttribute("height", mCurrentMovie.InnerHeight);

			if(generateH264)
			{
				ExecContext.SetStatus2("Generating final H.264 output...");
				ExecContext.ThrowOnAborted();
				string movieUrlH264 = OverlayMasterAudioAndVideo(Html5VideoType.H264);
				SetFullMotionVideoSource(videoNode, movieUrlH264, Html5VideoType.H264);
			}

			if(generateWebM)
			{
				ExecContext.SetStatus2("Generating final WebM output...");
				ExecContext.ThrowOnAborted();
				string movieUrlWebM = OverlayMasterAudioAndVideo(Html5VideoType.WebM);
				SetFullMotionVideoSource(videoNode, movieUrlWebM, Html5VideoType.WebM);
			}
		}

		/// <summary>
		/// Combines the master wav and the padded master video into
		/// videos/&lt;name&gt;/interactive/&lt;movie name&gt;.mp4 or .webm and returns that path
		/// relative to the page folder.
		/// </summary>
		private string OverlayMasterAudioAndVideo(Html5VideoType type)
		{
			var masterAudioUrl = new Url(mSoundFolder.AddFile(mMovie.Name + ".wav"));
			var videoUrl = new Url(mVideoFolder + "intermediate/intermediate_all_padded.mpg");

			var outputFolder = mVideoFolder.AddFolder("interactive");

			if(!FileSystem.Shared.DoesDirectoryExist(outputFolder))
				FileSystem.Shared.CreateDirectory(outputFolder);

			string argsForFfmpeg = string.Empty;
			string extension = type == Html5VideoType.H264 ? "mp4" : "webm";

			// Without a master wav the output gets only the video input. With one, -itsoffset
			// delays the audio stream by 3 ms; the audio is then input 0 and the video input 1.
			if(masterAudioUrl.DoesFileExist())
				argsForFfmpeg = argsForFfmpeg + "-itsoffset 00:00:00.003 -i \"" + masterAudioUrl.ToFileSystemPath() + "\" ";

			if(!videoUrl.DoesFileExist())
				videoUrl = new Url(mVideoFolder.AddFile("intermediate/frame_silence.mpg"));

			// -t with the movie duration in seconds (e.g. 65432 ms gives 65.432) trims the padded
			// video and the audio to one common length.
			argsForFfmpeg = argsForFfmpeg + "-i \"" + videoUrl.ToFileSystemPath() + "\" " + "-t " + mMovie.Duration / (double)1000 + " ";

			var finalOutput = outputFolder.AddFile(mMovie.Name, extension);
			argsForFfmpeg = argsForFfmpeg + GetFFmpegArgs(type) + "\"" + finalOutput.ToFileSystemPath() + "\"";

			FFMPEGProcess.Run(argsForFfmpeg);

			// The returned path is built from the same folder layout set up in Generate, so it
			// resolves from the page folder.
			string movieUrl = string.Format("videos/{0}/interactive/{1}", mVideoFolder.Name, finalOutput.Name);
			return movieUrl;
		}

		/// <summary>
		/// Loads the finished page in a hidden WebBrowser on a new STA thread and blocks until
		/// BrowserHost_DocumentCompleted has rendered the frames and ended that thread's message
		/// loop.
		/// </summary>
		private void GenerateNonInteractiveVideo(IUrl url)
		{
			// The event is reset before each run so a signal left over from an earlier script
			// cannot release WaitOne too early.
			mScriptInitialized.Reset();
			WebBrowserScript script = new WebBrowserScript();
			// The handler only sets the event that BrowserHost_DocumentCompleted waits on; the
			// script object is given to the browser as ObjectForScripting below.
			script.Initialized += (c, e) =>
			{
				mScriptInitialized.Set();
			};

			// The WebBrowser control needs an STA thread with its own message loop.
			// Application.Run pumps that loop until DocumentCompleted calls ExitThread, and Join
			// blocks the compiler until then.
			Thread t = new Thread(() =>
			{
				if(mBrowserHost == null)
				{
					mBrowserHost = new WebBrowser();
					mBrowserHost.ObjectForScripting = script;
				}
				// The handler is attached on every call; its finally block disposes the browser
				// and nulls it, so the next call builds a fresh control and never stacks handlers
				// on one instance.
				mBrowserHost.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(BrowserHost_DocumentCompleted);
				mBrowserHost.Navigate(url.ToString());
				System.Windows.Forms.Application.Run();
			});
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			t.Join();
		}

		/// <summary>
		/// Runs on the render thread once the page has loaded: waits for the script, renders every
		/// frame through RenderCanvas, and logs failures rather than letting them escape, so the
		/// finally block always tears down the browser and the loop.
		/// </summary>
		private void BrowserHost_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			try
			{
				// Waits up to 10 seconds for the page script to raise Initialized through
				// ObjectForScripting; after that, rendering is skipped and only an exception is
				// logged.
				if(mScriptInitialized.WaitOne(10000))
				{
					RenderCanvas();
				}
				else
				{
					ExecContext.LogException("Non-interactive generation failed: unable to initialize script.");
				}
			}
			catch(Exception ex)
			{
				if (ex is ThreadUserAbortedException)
				{
					ExecContext.SetStatus2("Non-interactive generation stopped.");
				}
				else
				{
					ExecContext.LogException("Non-interactive generation failed: {0}", ex.Message);
				}
			}
			finally
			{
				if(mBrowserHost != null)
				{
					mBrowserHost.Dispose();
					mBrowserHost = null;
				}
				// Ends the message loop started in GenerateNonInteractiveVideo on every path,
				// success or failure, so that t.Join always returns.
				System.Windows.Forms.Application.ExitThread();
			}
		}

        /// <summary>
        /// Renders each normal frame of the loaded page into frameN.mpg under Temporary/&lt;output
        /// type&gt;/Video, skipping frames whose saved hash still matches, then joins all frame
        /// files with the master wav into &lt;name&gt;.mp4 and/or &lt;name&gt;.webm in the video
        /// folder and adds them to SingleFileOutputUrls.
        /// </summary>
        private void RenderCanvas()
        {
			// CleanTemporaryFiles does not remove this folder, so rendered frames and their hash
			// files remain for comparison on the next run.
			var tempFolder = mMovie.OutputFolder.AddFolder("Temporary").AddFolder(OutputType).AddFolder("Video");
            if(!tempFolder.DoesDirectoryExist()) 
                Directory.CreateDirectory(tempFolder.ToFileSystemPath());

            int frameIndex = 0;
            int timeOffset = 0;
            StringList concatVideoFiles = new StringList('|');

            // Progress is measured in movie milliseconds; RenderFrameCanvas advances it once per
            // capture, and the SetProgress2 call after each frame resets it to the exact running
            // total.
            ExecContext.SetProgress2(0, mMovie.Duration);

            foreach(MimicFrameFile frame in mMovie.NormalFrames)
            {
                var outputFile = tempFolder.AddFile(string.Format("frame{0}", frameIndex + 1), "mpg");
                
                var hashFile = outputFile.ToExtension("hash");

                bool render = true;
                // A frame can be skipped only when both its mpg and its hash file exist.
                if(outputFile.DoesFileExist() && hashFile.DoesFileExist())
                {
                    var content = File.ReadAllText(hashFile.ToFileSystemPath());
                    // Re-renders when the hash file is blank or differs from this run's hash; an
                    // up-to-date frame keeps its existing mpg and is only added to the concat list
                    // again.
                    render = string.IsNullOrWhiteSpace(content) || content != mFrameHashCodes[frameIndex];
                }
                
                if(render)
                {
                    ExecContext.SetStatus2(string.Format("Rendering frame {0}...", frameIndex + 1));
                    ExecContext.ThrowOnAborted();
			    
                    // The hash file is written only after a successful render and is deleted on
                    // failure, so a failed or aborted frame is always rendered again next time.
                    if(RenderFrameCanvas(outputFile, timeOffset, frame.TimeLength))
                        File.WriteAllText(hashFile.ToFileSystemPath(), mFrameHashCodes[frameIndex].ToString());
                    else if(hashFile.DoesFileExist())
                        FileSystem.Shared.DeleteFile(hashFile);
                }
                else
                {
                    ExecContext.SetStatus2(string.Format("Frame {0} is up to date", frameIndex + 1));
                    ExecContext.ThrowOnAborted();
                }

                timeOffset += frame.TimeLength;
                ExecContext.SetProgress2(timeOffset, mMovie.Duration);

                frameIndex++;
                // The file name is added for every frame, rendered or skipped, so the concat list
                // keeps frame order; the names are relative and resolve because FFmpeg runs with
                // tempFolder as its working directory.
                concatVideoFiles.Add(outputFile.Name);
		    }

            ExecContext.SetStatus2("Creating final video...");
            ExecContext.ThrowOnAborted();

            // The concat input lists the relative frame names separated by '|', the separator the
            // StringList was created with and the one FFmpeg's concat: protocol uses between
            // names.
            string finalArgs = "-i concat:" + concatVideoFiles + " ";

            var soundFile = new Url(mSoundFolder.AddFile(mMovie.Name + ".wav"));
            if(soundFile.DoesFileExist())
                finalArgs += "-i \"" + soundFile.ToFileSystemPath() + "\" ";

            bool h264 = GenerateH264;
            bool webm = GenerateWebM;

            //master switch off, turn on webm
            if(!h264 && !webm)
                webm = true;
                    
            if(h264)
            {
                ExecContext.SetStatus2("Generating final H.264 single file output...");

                // The single-file mp4 sits directly in the video folder under the movie name, the
                // same file the start-up script in GenerateMovieJS gives to iPhone and iPod
                // browsers.
                var finalOutput = mVideoFolder.AddFile(mMovie.Name + ".mp4");
                var args = finalArgs + GetFFmpegArgs(Html5VideoType.H264) + "\"" + finalOutput.ToFileSystemPath() + "\"";

                // The same concat and audio inputs are encoded once for each requested format,
                // each time from the render folder.
                FFMPEGProcess.Run(args, tempFolder.ToFileSystemPath());
                SingleFileOutputUrls.Add(finalOutput.ToUrl());
            }

            if(webm)
            {
                ExecContext.SetStatus2("Generating final WebM single file output...");

                var finalOutput = mVideoFolder.AddFile(mMovie.Name + ".webm");
                var args = finalArgs + GetFFmpegArgs(Html5VideoType.WebM) + "\"" + finalOutput.ToFileSystemPath() + "\"";

                FFMPEGProcess.Run(args, tempFolder.ToFileSystemPath());
                SingleFileOutputUrls.Add(finalOutput.ToUrl());
            }
        }

        /// <summary>
        /// Starts FFmpeg reading PNG images from stdin, asks the page for one canvas snapshot every
        /// 40 ms of the frame, pipes the decoded images in, and waits for FFmpeg to finish writing
        /// outputFile. Returns true only when the capture loop and the wait both finished without
        /// an exception.
        /// </summary>
        private bool RenderFrameCanvas(IUrl outputFile, int startTime, int length)
        {
            // 25 is also the rate at which FFmpeg reads image2pipe input by default, so each
            // snapshot becomes one video frame of 40 ms.
            var fps = 25; 
            // Integer division: 1000 / 25 gives 40 ms between captures, so a 1000 ms frame takes
            // 25 snapshots at start, start+40, and so on up to start+960.
            var captureTime = 1000 / fps;

            bool log = GlobalVariables.DebugMode;
            bool success = false;
            // The intermediate clip has the same name as the output (frameN.mpg) and exists only
            // when GenerateIntermediateVideo cut a video for this frame.
            var overlayFile = mVideoFolder.AddFile("intermediate/" + outputFile.Name);
            
            Regex regex = new Regex("data:image/(?<type>.+?),(?<data>.+)");

            var ffmpeg = new FFMPEGProcess();
            var renderArgs = "-f image2pipe -i pipe:.png ";

            // When an intermediate video exists for this frame, it becomes input 1 and the piped
            // canvas images (input 0) are overlaid on top of it.
            if(overlayFile.DoesFileExist())
                renderArgs += "-i \"" + overlayFile.ToFileSystemPath() + "\" -filter_complex \"[1:0][0:0]overlay\" ";

            renderArgs += "-b:v 4000k -y \"" + outputFile.ToFileSystemPath() + "\"";
            var process = ffmpeg.Run(renderArgs, true, false);

            try
            {
                // Disposing the writer closes FFmpeg's stdin, which ends the image2pipe input;
                // WaitForExit comes after this block, because waiting with stdin still open would
                // never return.
                using(BinaryWriter bw = new BinaryWriter(process.StandardInput.BaseStream))
                {
                    int time = startTime;
                    // Captures run from startTime up to but not including startTime + length; a
                    // frame of length 0 or less writes no images, and FFmpeg is then closed with
                    // an empty pipe.
                    while(time < startTime + length)
                    {
                        // E.g. a 2000 ms frame starting at 3000 evaluates
                        // Movie.CaptureImage(3000), (3040), ... (4960): 50 images.
                        var parameters = new object[] { "Movie.CaptureImage(" + time + ");" };
                        // Runs the page's own capture function at an absolute movie time. The
                        // result is expected to be a data URL, and only the part after the first
                        // comma is decoded as base64.
                        object o = mBrowserHost.Document.InvokeScript("eval", parameters);

                        Match match = regex.Match(o.ToString());
                        var dataValue = match.Groups["data"].Value;
                        var imageBytes = Convert.FromBase64String(dataValue);
                        bw.Write(imageBytes);
                        // Flushing after each image passes it on to FFmpeg at once instead of
                        // holding it in the writer's buffer.
                        bw.Flush();

                        ExecContext.IncProgress2(captureTime);
                        ExecContext.ThrowOnAborted();
                            
                        time += captureTime;
                    }
                }
                process.WaitForExit();
                success = true;
            }
            catch(Exception ex)
            {
                if(ex is ThreadUserAbortedException)
                {
                    ExecContext.SetStatus2("Non-interactive generation stopped.");
                }
                else
                {
                    ExecContext.LogException("Error while rendering canvas: {0}", ex.Message);
                    // Any failure other than a user abort also turns on the dump of FFmpeg's error
                    // and output logs below, even when debug mode is off.
                    log = true;
                }
            }
            finally
            {
                // Close releases the Process object's resources; it does not stop FFmpeg, which
                // the success path has already waited for.
                process.Close();
            }

            if(log)
            {
                ExecContext.LogStandard("--FFMPEG Error Log--");
                ExecContext.LogStandard(ffmpeg.ErrorLog.ToString());
                ExecContext.LogStandard("--FFMPEG Output Log--");
                ExecContext.LogStandard(ffmpeg.OutputLog.ToString());
            }

            return success;
        }

		/// <summary>
		/// Appends a source child carrying the movie path and the MIME type that matches the
		/// format.
		/// </summary>
		protected void SetFullMotionVideoSource(XmlNode videoNode, string movieUrl, Html5VideoType type)
		{
			var sourceNode = videoNode.AddChild("source");
			sourceNode.SetAttribute("src", movieUrl);

			if(type == Html5VideoType.H264)
				sourceNode.SetAttribute("type", "video/mp4");
			else if(type == Html5VideoType.WebM)
			{
				// The codec list is set as its own attribute rather than inside the type value.
				sourceNode.SetAttribute("type", "video/webm;");
				sourceNode.SetAttribute("codecs", "vorbis,vp8");
			}
		}

		/// <summary>
		/// Encoder options placed between the inputs and the output path; each string ends with -y
		/// and a space so the quoted output path can follow directly. -g 30 puts a keyframe at
		/// least every 30 frames.
		/// </summary>
		private string GetFFmpegArgs(Html5VideoType type)
		{
			//overwrite output
			if(type == Html5VideoType.H264)
				return "-b:v 2000k -vcodec libx264 -preset slow -crf 24 -g 30 -y ";
			else //WebM
				return "-b:v 4000k -vcodec libvpx -quality good -y ";
		}


		/// <summary>
		/// Writes scripts/&lt;name&gt;.js: the list of section pages with this section's index,
		/// MovieProps with one entry per frame, MovieShapes from GenerateShape, and the fixed
		/// start-up script that checks the browser, creates the Kinetic stage and starts playback.
		/// The canvas size is rounded up to even numbers, e.g. 801x601 becomes 802x602.
		/// </summary>
		private void GenerateMovieJS(Movie outmovie, IUrl outurl)
		{
			var url = mJsFolder.AddFile(mMovie.Name.Replace(" ", "-"), "js");

			// Path of the single-file mp4 relative to the page, used by the iPhone branch of the
			// start-up script.
			var mp4url = mVideoFolder.AddFile(mMovie.Name + ".mp4").ToRelativeFileNameAndExtension(mCurrentMovieFolder);
			FileStream fs = File.Create(url.ToFileSystemPath());
			fs.Close();

			int canvasWidth = outmovie.InnerWidth;
			int canvasHeight = outmovie.InnerHeight;

			//kineticJS issue? odd number width will crash image caching.
			if(canvasWidth % 2 != 0)
				canvasWidth++;

			if(canvasHeight %2 != 0)
				canvasHeight++;

			StringBuilder sb = new StringBuilder();
			int frameNumber = 1;
			int runningStartTime = 0;

			sb.AppendLine("var stage;");
			sb.AppendLine();

			//var Movies = ["movie.html", "movie2.html"];
			sb.AppendLine("var Movies = [");
			// Every output movie of the run is listed with a path relative to this page's folder;
			// MovieIndex below is this page's position in that same list.
			foreach(IUrl mov in mOutputMovies)
			{
				sb.AppendLine("\t\"" + mov.ToRelative(mCurrentMovieFolder) + "\",");
			}
			sb.AppendLine("];\n");

			//var MovieIndex = 0;
			sb.AppendLine("var MovieIndex = " + mOutputMovies.IndexOf(mCurrentOutputMovie) + ";\n");

			sb.AppendLine("var MovieProps = {");
			for(int i = 0; i < outmovie.Frames.Count; i++)
			{
				MovieFrame frame = outmovie.Frames[i];
				// Frames are named frame1, frame2, ... and start times accumulate in ms, e.g.
				// frames of 2000 and 1500 ms start at 0 and 2000.
				var frameText = GenerateFrameJS(frame, frameNumber, runningStartTime);
				// mMovieProps must be filled here before GenerateShape runs, because the frame
				// hashes combine mMovieProps[i] with that frame's shape text.
				mMovieProps.Add(frameText);

				// Every entry except the last gets a trailing comma, so the object literal has no
				// dangling comma for older IE parsers.
				if(i < outmovie.Frames.Count - 1)
					frameText += ",";
				sb.AppendLine(frameText);

				frameNumber++;
				runningStartTime += frame.TimeLength;
			}
			sb.AppendLine("};");
			sb.AppendLine();

			// MovieShapes follows MovieProps in the script, and building it also fills
			// mFrameHashCodes for the single-file render.
			sb.AppendLine(GenerateShape());
			sb.AppendLine();
			// Start-up script: iPhone and iPod browsers get the mp4 instead of the canvas; IE
			// without canvas or video support, and browsers that cannot play the only generated
			// format, see the incompatibility overlay with one of the messages above. When the
			// page's Movie object reports recording, the browser checks are skipped and the movie
			// is only initialised, and RenderFrameCanvas then calls CaptureImage for each capture
			// time. Mobile devices wait for the play overlay button, which calls StartMobile.
			sb.AppendLine(@"
var isMobile = {
    Android: function() {
        return navigator.userAgent.match(/Android/i);
    },
    BlackBerry: function() {
        return navigator.userAgent.match(/BlackBerry/i);
    },
    iOS: function() {
        return navigator.userAgent.match(/iPhone|iPad|iPod/i);
    },
    Opera: function() {
        return navigator.userAgent.match(/Opera Mini/i);
    },
    Windows: function() {
        return navigator.userAgent.match(/IEMobile/i);
    },
    any: function() {
        return (isMobile.Android() || isMobile.BlackBerry() || isMobile.iOS() || isMobile.Opera() || isMobile.Windows());
    }
};

    
var VerifyBrowserCompatibility = function(generateWebM, generateH264){
    $.browser.chrome = /chrome/.test(navigator.userAgent.toLowerCase());
    var ua = $.browser;
    var compatible;

    if (navigator.userAgent.match(/iPhone|iPod/i)){
        $(""#movie_media"").empty();
        $(""#movie_media"").attr(""src"", """ + mp4url + @""");
        return false;
    }

    if (ua.msie && (!Modernizr.canvas || !Modernizr.video)){
        $(""div.incompatibleWrapper"").css(""visibility"", ""visible"");
        $(""div.incompatibleOverlay"").html(""" + IEmsg + @""");
        return false;
    }

    if (generateWebM && generateH264){
        compatible = true;
    } else if (generateWebM) {
        compatible = (ua.mozilla || ua.opera || ua.chrome);
        if (!compatible){
            $(""div.incompatibleWrapper"").css(""visibility"", ""visible"");
            $(""div.incompatibleOverlay"").html(""" + WebMmsg + @""");
        }
        return compatible;
    } else if (generateH264){
        compatible = (ua.msie || ua.webkit);
        if (!compatible){
            $(""div.incompatibleWrapper"").css(""visibility"", ""visible"");
            $(""div.incompatibleOverlay"").html(""" + H264msg + @""");
        }
    }
    
    return compatible;
}
 
           
var LoadAndStartMovie = function(){
    Movie.DownloadMedia(function () {
        if (Movie.isRecording()) {
            Movie.Initialize();
        }
        else {
            if (isMobile.any()){
                $(""div.playOverlayWrapper"").css(""visibility"", ""visible"");
                $(""a.playButton"").removeClass(""playing"").addClass(""paused"");
                $("".volumeWrapper"").css(""display"", ""none"");
            } else {
                StartMovie();
            }
        }
    });
};


var StartMobile = function(){
    $(""div.playOverlayWrapper"").css(""visibility"", ""hidden"");
    
    StartMovie();
};


var StartMovie = function(){
    Movie.Initialize();
    if (Movie.video != null && !isMobile.any()) {
        Movie.video.addEventListener(""canplay"", OnCanPlayThrough, false);
        Movie.video.addEventListener(""load"", OnCanPlayThrough, false);
        Movie.video.addEventListener(""error"", OnError, false);
        if (Movie.video.readyState == 4){
            OnCanPlayThrough();
        }
        else {
            Movie.Play();
        }
    } else {
        Movie.Play();
    }
};

var OnCanPlayThrough = function(){
    Movie.video.removeEventListener(""canplay"", OnCanPlayThrough, false);
    Movie.video.removeEventListener(""load"", OnCanPlayThrough, false);
    Movie.Play();
}

var OnError = function(error){
    alert(error);
}


$(document).ready(function(){
    if ((typeof Movie !== 'undefined' && Movie.isRecording()) || VerifyBrowserCompatibility(" + GenerateWebM.ToString().ToLower() + ", " + GenerateH264.ToString().ToLower() + @")){
        stage = new Kinetic.Stage({
            container: ""MimicMovieHost"",
            width: " + canvasWidth + @",
            height: " + canvasHeight + @"
        });

        stage.getContent().style.position = ""absolute"";

        Movie.lastFrameIndex = " + outmovie.Frames.Count + @";
        LoadAndStartMovie();
    }
});
");
			sb.AppendLine();

			File.WriteAllText(url.ToFileSystemPath(), sb.ToString());
		}

		/// <summary>
		/// Returns one frameN entry with the pause flag, start and duration in ms written as
		/// strings, transition effect, direction and duration, and whether the frame has video.
		/// Frames without a transition get empty strings for the three transition fields.
		/// </summary>
		private string GenerateFrameJS(MovieFrame frame, int frameNumber, int runningStartTime)
		{
			StringBuilder sb = new StringBuilder();
			FrameTransition transition = frame.CreateTransition();

			// hasVideo comes from the matching normal frame file, looked up by the frame's own
			// index.
			MimicFrameFile framefile = mMovie.NormalFrames[frame.FrameIndex];

			// A frame pauses unless it is time-spanned or some shape on it ends with GotoNext,
			// which moves on by itself.
			bool autoPause = !frame.TimeSpanned;
		
			if (autoPause)
			{
				foreach (Shape shape in frame.Shapes)
				{
					var value = shape.GetSourceAttributeString("EndAction", null);
					if (value == "GotoNext")
					{
						autoPause = false;
						break;
					}
				}
			}

			if(transition != null)
			{
				var transitionDict  = ToTransitionJsDict(transition);
				sb.Append("\tframe" + frameNumber + " : { pause: " + autoPause.ToString().ToLower() + ", frameStart: \"" + runningStartTime + "\", frameDuration : \"" + frame.TimeLength + "\", transitionEffect : \"" + transitionDict["effect"] + "\", transitionDirection : \"" + transitionDict["direction"] + "\", transitionDuration : \"" + transitionDict["duration"] + "\", hasVideo : " + framefile.HasVideo.ToString().ToLower() + " }");
			}
			else
			{
				sb.Append("\tframe" + frameNumber + " : { pause: " + autoPause.ToString().ToLower() + ", frameStart: \"" + runningStartTime + "\", frameDuration : \"" + frame.TimeLength + "\", transitionEffect : \"\", transitionDirection : \"\", transitionDuration : \"\", hasVideo : " + framefile.HasVideo.ToString().ToLower() + " }");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Maps a transition to the effect, direction and duration strings used by GenerateFrameJS,
		/// e.g. a 500 ms Slide LeftToRight gives slide, right, "500".
		/// </summary>
		private Dictionary<string, string> ToTransitionJsDict(FrameTransition trans)
		{
			var effects = new Dictionary<string, string>();
			effects["direction"] = effects["duration"] = "";

			switch(trans.Name)
			{
				case "Slide":
					effects["effect"] = "slide";
					break;
				case "Fade":
					effects["effect"] = "fade";
					break;
				case "Push":
					effects["effect"] = "push";
					break;
				default:
					// Unknown transition names return "none" with an empty direction and duration,
					// which the page plays as no transition.
					effects["effect"] = "none";
					return effects;
			}

			// A direction outside these four leaves "direction" empty, which the page plays as no
			// movement.
			switch(trans.Direction)
			{
				case "LeftToRight":
					effects["direction"] = "right";
					break;
				case "RightToLeft":
					effects["direction"] = "left";
					break;
				case "TopToBottom":
					effects["direction"] = "down";
					break;
				case "BottomToTop":
					effects["direction"] = "up";
					break;
			}
			effects["duration"] = trans.DurationMS.ToString();
			return effects;
		}

		/// <summary>
		/// Places the movie-wide sound at time 0 with frame index -1, so no later frame cuts it
		/// short, and loops it over the whole movie when the root's LoopSoundEffect is set.
		/// </summary>
		private void SetMovieSound(XmlNode parent)
		{
			if(!mCurrentMovie.SoundEnabled)
				return;

			long soundDuration;
			IUrl vectorSourceUrl = AddSound(mCurrentMovie.SoundUrl, out soundDuration);

			if(vectorSourceUrl == null)
				return;

			bool loop = mCurrentMovie.Root.GetAttributeBool("LoopSoundEffect", false);
			GenerateIntermediateAudio(vectorSourceUrl, 0, -1, loop, soundDuration);
		}

		/// <summary>
		/// Fills the per-frame timing arrays and the total read by GenerateIntermediateAudio and
		/// CheckMasterAudioIntegrity; e.g. frames of 2000, 1500 and 3000 ms start at 0, 2 and 3.5 s
		/// and total 6.5 s. It must run before any sound is placed.
		/// </summary>
		private void ProcessFrameSoundsAndDuration(Movie outmovie)
		{
			mStopPreviousSoundArray = new bool[outmovie.Frames.Count];
			mFrameStartTimeArray = new decimal[outmovie.Frames.Count];
			mFrameTimeLengthArray = new decimal[outmovie.Frames.Count];
            
			int i = 0;
			decimal runningTime = 0;
			foreach(MovieFrame frame in outmovie.Frames)
			{
				mStopPreviousSoundArray[i] = frame.StopPreviousSound;
				mFrameStartTimeArray[i] = runningTime;
				mFrameTimeLengthArray[i] = (decimal)frame.TimeLength / 1000;
                
				i++;
				runningTime += ((decimal)frame.TimeLength / 1000);
			}
			mTotalDuration = runningTime;
		}

		/// <summary>
		/// Places a frame's sound effect at delay, the frame's start in seconds, cut at the next
		/// frame that stops previous sounds and looped when the frame's LoopSoundEffect is set.
		/// </summary>
		private void SetFrameSound(MovieFrame frame, decimal delay)
		{
			if(!frame.EnableSoundEffect)
				return;

			long soundDuration;
			// GetHashCode on the frame object keeps the names of two sounds on the same frame
			// index apart; the name is not stable between runs.
			string name = "frameSound" + frame.FrameIndex + "_" + frame.GetHashCode() + ".wav";
			IUrl vectorSourceUrl = AddSound(frame.SoundEffect, out soundDuration, name);

			if(vectorSourceUrl == null)
				return;

			bool loop = frame.Root.GetAttributeBool("LoopSoundEffect", false);

			ExecContext.SetStatus2("Generating audio for frame {0}...", frame.FrameIndex + 1);
			ExecContext.ThrowOnAborted();
			GenerateIntermediateAudio(vectorSourceUrl, delay, frame.FrameIndex, loop, soundDuration);
		}

		/// <summary>
		/// Places each sound object of the frame relative to the frame's start; a null or empty
		/// list places nothing.
		/// </summary>
		private void SetFrameSoundObject(MovieFrame frame, decimal frameDelay)
		{
			if(frame.Sounds != null && frame.Sounds.Count > 0)
			{
				foreach(SoundObject sound in frame.Sounds)
				{
					GenerateSoundObject(sound, frameDelay, frame.FrameIndex);
				}
			}
		}

		/// <summary>
		/// Scans every shape first, collecting cursor ovals, warning about button sounds and noting
		/// any StartCursor action, and only then places cursor sounds, because the StartCursor
		/// check covers the whole frame.
		/// </summary>
		private void SetShapeSounds(MovieFrame frame, decimal frameDelay)
		{
			List<Shape> cursorShapes = new List<Shape>();
			bool needsKeyframe = false;

			foreach(Shape shape in frame.Shapes)
			{
				if(shape is CursorOvalShape)
					cursorShapes.Add(shape);

				//Button sound effects are not played in this output. We notify, but do not prevent compiling.
				if(shape is ButtonShape)
				{
					bool hasPressSound = shape.GetStylePropertyBool("EnableSoundEffect", false);
					string effect = shape.GetStyleProperty("SoundEffect", "");
					if(hasPressSound && !effect.IsNullOrWhiteSpace())
					{
						LogWarning("Sound effects on buttons will not play in HTML5 output.");
					}
				}

				// ExtractFunction is used here only to recognise a StartCursor action.
				var action = shape.GetSourceAttributeString("Action", null);
				if(!string.IsNullOrEmpty(action))
				{
					string arg;
					var function = ExtractFunction(action, out arg);
					if(!string.IsNullOrEmpty(function) && function == "StartCursor")
					{
						needsKeyframe = true;
					}
				}
			}

			foreach(Shape shape in cursorShapes)
			{
				// When any shape in the frame starts the cursor by action, cursor sounds are not
				// mixed into the master track.
				if(!needsKeyframe)
				{
					IUrl vectorSourceUrl = null;
					bool hasPressSound = shape.GetStylePropertyBool("EnableSoundEffect", false);
					bool loop = shape.GetStylePropertyBool("LoopSoundEffect", false);
					long soundDuration;
					if(hasPressSound)
					{
						string soundurl = shape.GetStyleProperty("SoundEffect", "");
						var name = "shape-sound" + shape.GetHashCode() + ".wav";
						vectorSourceUrl = AddSound(soundurl, out soundDuration, name);
						if(vectorSourceUrl != null && vectorSourceUrl.DoesFileExist())
						{
							// Adds the cursor's FrameTimeLength in ms minus 250 to the delay, e.g.
							// 1250 ms moves the sound 1.0 s later. frameDelay keeps growing across
							// cursor shapes in the same frame.
							var soundDurationText = (decimal)Math.Round((float)shape.FrameTimeLength);
							frameDelay += (soundDurationText - 250) / 1000;
							GenerateIntermediateAudio(vectorSourceUrl, frameDelay, frame.FrameIndex, loop, soundDuration);
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts one sound object and places it at its own start time plus the frame delay,
		/// without looping; its frame index lets a later StopPreviousSound cut it.
		/// </summary>
		private void GenerateSoundObject(SoundObject sound, decimal frameDelay, int frameIndex)
		{
			long soundDuration;
			string name = "soundObject" + sound.GetHashCode()+ ".wav";
			IUrl vectorSourceUrl = AddSound(sound.ShortPath, out soundDuration, name);
			// StartTimeMS / 1000 is computed before the cast to decimal; if StartTimeMS is an
			// integer type, the value is truncated, e.g. 1500 gives 1 s.
			decimal frontPad = (sound.StartTimeMS / 1000) +  frameDelay;

			if(vectorSourceUrl == null)
				return;

			GenerateIntermediateAudio(vectorSourceUrl, frontPad, frameIndex, false, soundDuration);
		}

		/// <summary>
		/// Places one sound on the movie timeline with SoX: an optional repeat to loop it, an
		/// optional trim to stop it at a later frame's StopPreviousSound, then front padding of
		/// frontPad seconds. The result goes into sound/&lt;name&gt;/intermediate, the folder
		/// GenerateMasterAudio mixes, and its file path is returned.
		/// </summary>
		private string GenerateIntermediateAudio(IUrl source, decimal frontPad, int frameIndex, bool loop, long soundDurationMS)
		{
			decimal silenceBack = 0;

			string stopPreviousSoundCommand = string.Empty;
			string loopCommand = string.Empty;
			string optionsCommands = string.Empty;
			IUrl tempFolder = new Url(mSoundFolder + "intermediate");

			if(!tempFolder.DoesDirectoryExist())
				Directory.CreateDirectory(tempFolder.ToFileSystemPath());

			// The intermediate file is named after the converted source file, so two uses of the
			// same source file overwrite each other's placed copy.
			IUrl outputUrl = tempFolder.AddFile(source.GetFileName() + ".wav");

			// A frame index of -1 marks the movie-wide sound; it is never cut short by a later
			// frame's StopPreviousSound.
			if(frameIndex > -1)
			{
				// Only the first later frame with StopPreviousSound set is used. The sound is
				// trimmed to the time from its own frame's start to that frame's start, e.g. 12.0
				// - 4.5 gives "trim 0 7.5".
				for(int i = frameIndex + 1; i < this.mStopPreviousSoundArray.Length; i++)
				{
					if(mStopPreviousSoundArray[i])
					{
						//get the difference in time
						silenceBack = mFrameStartTimeArray[i] - mFrameStartTimeArray[frameIndex];
						//cut off the end sample and change time to the difference time
						stopPreviousSoundCommand = " trim 0 " + silenceBack;
						break;
					}
				}
			}

			//if this sound should loop, repeat it for the remaining length of the movie
			if(loop)
			{
				// SoX's repeat N plays the sound N more times after the first, so the result
				// covers at least the remaining time; anything past the movie end is trimmed off
				// the mix in CheckMasterAudioIntegrity.
				decimal repeatCount = 0;
				decimal remainingTime = 0;

				// A frame sound is sized against the time from its own frame to the end; the
				// movie-wide sound (index -1) uses the whole movie length instead.
				if(frameIndex > -1)
				{
					//start with the frame the sound is offset to
					for(int i = frameIndex; i < mFrameTimeLengthArray.Length; i++)
						remainingTime += mFrameTimeLengthArray[i];
					// Repeat count is the remaining movie time in ms divided by the sound length
					// in ms, rounded up, e.g. 20 s left with a 6000 ms sound gives
					// ceil(20000/6000) = 4.
					repeatCount = Math.Ceiling(remainingTime * 1000 / soundDurationMS);
				}
				else
					repeatCount = Math.Ceiling(mTotalDuration * 1000 / soundDurationMS);

				loopCommand = " repeat " + repeatCount; //sox just fills the rest of the audio file with copied sounds.
			}

			// SoX applies effects in the order given: repeat first, then trim, then pad. The trim
			// length is therefore measured from the start of the sound, and the front padding
			// delays the result to its place on the timeline.
			optionsCommands = "\"" + source.ToFileSystemPath() + "\" " + "\"" + outputUrl.ToFileSystemPath() + "\"" + loopCommand + stopPreviousSoundCommand + " pad " + frontPad + " 0";
			
			RunSox(optionsCommands);

			return outputUrl.ToFileSystemPath();
		}

		/// <summary>
		/// Mixes every placed sound in the intermediate folder into &lt;name&gt;_DRAFT.wav and
		/// returns its path relative to the page, or an empty string when no sound was placed and
		/// the folder does not exist.
		/// </summary>
		private string GenerateMasterAudio()
		{
			IUrl masterAudioUrl = mSoundFolder.AddFile(mMovie.Name + "_DRAFT.wav");
			IUrl tempFolder = mSoundFolder.AddFolder("intermediate");

			if (tempFolder.DoesDirectoryExist())
			{
				StringBuilder sb = new StringBuilder();

				// -m mixes all inputs into one track and --norm rescales the mix to avoid
				// clipping; SoX rejects -m with a single input, so a lone file is just copied.
				if(Directory.GetFiles(tempFolder.ToFileSystemPath()).Length > 1)
					sb.Append("--norm -m "); //mixing requires more than one input file

				foreach(string soundfile in Directory.GetFiles(tempFolder.ToFileSystemPath()))
				{
					sb.Append("\"" + soundfile + "\" ");
				}
				sb.Append("\"" + masterAudioUrl.ToFileSystemPath() + "\"");

				RunSox(sb.ToString());		    
				return masterAudioUrl.ToRelativeFileNameAndExtension(mCurrentMovieFolder);
			}

			return string.Empty;
		}

		/// <summary>
		/// Makes the final &lt;name&gt;.wav from the draft at exactly the movie length, removes the
		/// draft and returns the final path. Returns null when url is empty, which is what
		/// GenerateMasterAudio returns when there was no sound.
		/// </summary>
		private string CheckMasterAudioIntegrity(string url)
		{
			string arguments = string.Empty;

			IUrl draftMasterAudioUrl = mSoundFolder.AddFile(mMovie.Name + "_DRAFT.wav");
			IUrl masterAudioUrl = mSoundFolder.AddFile(mMovie.Name + ".wav");
			
			//no master file, so there is nothing to validate
			if(string.IsNullOrEmpty(url))
				return null;

			SoundFile assembledDraftFile = new SoundFile();
			assembledDraftFile.Load(draftMasterAudioUrl);

			// The draft master is made exactly as long as the movie: silence is padded onto the
			// end when it is short, and it is trimmed from the start when it is long, e.g. a 60 s
			// movie with a 58.2 s draft gets "pad 0 1.8".
			if(mTotalDuration > (decimal)assembledDraftFile.DurationInMS / 1000)
			{
				var remainder = mTotalDuration - (decimal)assembledDraftFile.DurationInMS / 1000;
				arguments = "\"" + draftMasterAudioUrl.ToFileSystemPath() + "\" " + "\"" + masterAudioUrl.ToFileSystemPath() + "\"" + " pad 0 " + remainder;
			}
			else if(mTotalDuration < (decimal)assembledDraftFile.DurationInMS / 1000)
				//trim from the start to the movie's total duration to cut overly long audio
				arguments = "\"" + draftMasterAudioUrl.ToFileSystemPath() + "\" " + "\"" + masterAudioUrl.ToFileSystemPath() + "\"" + " trim 0.0 " + mTotalDuration;
			else
			{
				//same duration, just rename the draft
				File.Move(draftMasterAudioUrl.ToFileSystemPath(), masterAudioUrl.ToFileSystemPath());
				return masterAudioUrl.ToRelativeFileNameAndExtension(mCurrentMovieFolder);
			}
			
			RunSox(arguments);

			File.Delete(draftMasterAudioUrl.ToFileSystemPath());
			return masterAudioUrl.ToRelativeFileNameAndExtension(mCurrentMovieFolder);
		}

		/// <summary>
		/// Resolves a sound reference, converts it with FFmpeg into a wav in the sound folder and
		/// returns that wav's URL along with its length in ms. A given name replaces the default
		/// name, and an existing wav of that name is reused without converting again. Unresolved or
		/// missing sources return null, a missing file with a logged warning.
		/// </summary>
		private IUrl AddSound(string source, out long soundDuration, string name = null)
		{
			// Int64.MinValue signals "duration unknown" when no sound is returned; otherwise it is
			// the length in ms of the converted wav, the file that gets repeated.
			soundDuration = Int64.MinValue;
			IUrl url = MoviePlayerKit.SoundPlayer.ResolveSoundUrl(source);
			
			if(url == null)
				return null;

			// Sources with the movie scheme are swapped for the sound manager's playable file URL
			// before the existence check.
			if(url.Scheme == "movie")
				url = mMovie.SoundManager.GetPlayUrl(url);

			if(!url.DoesFileExist())
			{
				LogWarning("Sound effect skipped: file not found: {0}", url.ToUIString());
				return null;
			}
			string destinationName;
			// The default name hashes the resolved file-system path, so every use of the same file
			// shares one converted wav.
			if(name == null)
				destinationName = "sound" + url.ToFileSystemPath().GetHashCode() + ".wav";
			else
				destinationName = name;
			
			IUrl destUrl = mSoundFolder.AddFile(destinationName);

			destUrl = destUrl.ToExtension("wav");
			var soundURL = string.Format("sound/{0}/{1}", mSoundFolder.Name, destinationName);

			SoundFile convertedFile = new SoundFile();
			if(destUrl.DoesFileExist())
			{
				convertedFile.Load(destUrl);
				soundDuration = convertedFile.DurationInMS;
				return destUrl;
			}

			// Every sound is converted to 44.1 kHz stereo so SoX can mix the intermediates, since
			// SoX mixing needs a matching rate and channel count.
			string arguments = "-i \"" + url.ToFileSystemPath() + "\" -ar 44100 -ac 2 -y \"" + destUrl.ToFileSystemPath() + "\"";
			FFMPEGProcess.Run(arguments);
			convertedFile.Load(destUrl);
			soundDuration = convertedFile.DurationInMS;

			return destUrl;
		}

		/// <summary>
		/// Runs SoX from the resources SkinCompiler folder in a hidden window and waits for it to
		/// exit before returning.
		/// </summary>
		private static void RunSox(string arguments)
		{
			Process process = new Process();
			ProcessStartInfo pInfo = new ProcessStartInfo();
			pInfo.WindowStyle = ProcessWindowStyle.Hidden;
			// sox.exe is named by its full path in the working directory; no output is captured,
			// and a failing SoX run is not detected here.
			pInfo.UseShellExecute = true;
			pInfo.WorkingDirectory = new Url("resources:SkinCompiler").ToFileSystemPath();
			pInfo.FileName = new Url("resources:SkinCompiler/sox.exe").ToFileSystemPath();
			pInfo.Arguments = arguments;

			try
			{
				process.StartInfo = pInfo;
				process.Start();
				process.WaitForExit();
				process.Close();
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Returns the MovieShapes object with one frameN array per frame of mCurrentMovie, and
		/// records one hash per frame in mFrameHashCodes from that frame's MovieProps entry and
		/// shape text.
		/// </summary>
		protected string GenerateShape()
		{
			StringBuilder sb = new StringBuilder();
			
			//var MovieShapes = {
			sb.AppendLine("var MovieShapes = {");

			//frame1: [
			int frameCount = 0;
			string previousFrameText = string.Empty;
			string frameText = string.Empty;
			foreach(MovieFrame frame in mCurrentMovie.Frames)
			{
				previousFrameText = frameText;
				frameText = GenerateFrameShapes(frame, frameCount + 1);
				if(frameCount < mCurrentMovie.Frames.Count - 1)
					frameText += ",";
				sb.AppendLine(frameText);
				var hashstring = mMovieProps[frameCount] + frameText;
				// Frames 0 and 1 never fold in a neighbour; from frame 2 on, a frame with a
				// transition also hashes the previous frame's props and shapes, so a change there
				// forces a re-render of this frame in single-file output.
				if(frameCount > 1 && frame.CreateTransition() != null) //Transitions relate to the previous frame, so if it's different or created we must account for that Changes
					hashstring += mMovieProps[frameCount - 1] + previousFrameText;
				
				// string.GetHashCode is stable within one .NET Framework process, but the value is
				// written to disk and compared on a later run; the runtime does not promise it
				// stays the same across versions or platforms.
				mFrameHashCodes.Add(hashstring.GetHashCode().ToString());

				frameCount++;
			}

			sb.AppendLine("};");
			return sb.ToString();
		}

		/// <summary>
		/// Returns one frame's shape array. Each shape writer leaves its object literal open after
		/// duration, so AddAssociatedCallouts and GenerateShapeAnimations can append more keys
		/// before this method writes the closing brace.
		/// </summary>
		private string GenerateFrameShapes(MovieFrame frame, int index)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("\tframe" + index + ": [ ");

			// Frames carrying their own video get no background or border entry, so the video
			// element behind them stays visible.
			if(string.IsNullOrEmpty(frame.Video))
			{
				sb.AppendLine(GenerateBackgroundShape(frame));
				sb.AppendLine("\t   },");

				if(frame.BackgroundShape.Style.Border != "none")
				{
					sb.AppendLine(GenerateBackgroundBorder(frame));
					sb.AppendLine("\t   },");
				}
			}

			int count = 0;
			foreach(Shape shape in frame.Shapes)
			{
				if(shape.NeedsPrecompiledFrame())
					continue;

				// A visible, time-spanned shape whose end time is not after its start would never
				// show, so it is left out.
				if(!shape.HiddenByDefault && shape.TimeSpanned && shape.ComputedEndTime <= shape.ComputedStartTime)
					continue;

				// The type tests run in order and the first match wins, so a shape that is an
				// instance of several listed types is written by the earliest branch.
				if(shape is InputBoxShape)
					sb.Append(GenerateInputboxShape(shape as InputBoxShape));
				else if(shape is TypingBoxShape)
					sb.Append(GenerateTypingBoxShape(shape as TypingBoxShape));
				else if(shape is ImageShape)
					sb.Append(GenerateImageShape(shape as ImageShape));
				else if(shape is CursorOvalShape)
					sb.Append(GenerateCursorOvalShape(shape as CursorOvalShape));
				else if(shape is ButtonShape)
					sb.Append(GenerateButtonShape(shape));		
				else if(shape is LoopShape)
					sb.Append(GenerateAsImage(shape));
				else if(shape is OvalShape)
					sb.Append(GenerateOvalShape(shape));
				else if(shape is BubbleShape)
				{
					string bubbleType =
						shape is RolloverCaptionBubbleShape ? "rollover" :
						shape is InputHintCaptionBubbleShape ? "hint" :
						shape is InputSuccessCaptionBubbleShape ? "success" :
						shape is InputFailureCaptionBubbleShape ? "failure" :
						"normal";

					sb.Append(GenerateBubbleShape(shape as BubbleShape, bubbleType));
				}
				else if(shape is ArrowShape)
					sb.Append(GeneratePathShape(shape));
				else if(shape is RectangleShape)
					sb.Append(GenerateRectangleShape(shape));
				else if(shape is PolylinePolygonShape) //PolylinePolygonShape is a MultiLineShape, so it must come before if we don't want the circle animation to apply
					sb.Append(GenerateAsImage(shape)); //Right now we only support an effect similar polylinepolygon line shape where no arrowheads exist
				else if(shape is PolygonShape)
					sb.Append(GeneratePolygonShape(shape));
			
				sb.Append(AddAssociatedCallouts(shape));
				sb.AppendLine(GenerateShapeAnimations(shape));
				
				count++;

				// Compared with the full shape count, so when shapes are skipped above, the last
				// written entry still gets the "}," separator.
				if(count < frame.Shapes.Count)
					sb.AppendLine("\t   },");
				else
					sb.AppendLine("\t   }");
			}

			sb.Append("\t]");
			return sb.ToString();
		}

		/// <summary>
		/// Writes the frame background as a background object with id -1 covering the inner movie
		/// area, with fill, text and shadow, plus an imageSource when the frame's PNG exists.
		/// Offsets use half the inner size, and opacity is 1 minus Transparency, e.g. 0.25 gives
		/// 0.75. The object is left open for GenerateFrameShapes to close.
		/// </summary>
		protected string GenerateBackgroundShape(MovieFrame frame)
		{		
			Shape bShape = frame.BackgroundShape;
			int imageWidth, imageHeight;
			// The background always covers the whole inner movie area, whatever size the
			// background shape's own rectangle has.
			RectangleF backgroundDefiningRect = new RectangleF(bShape.DefiningRectangle.X, bShape.DefiningRectangle.Y, frame.Movie.InnerWidth, frame.Movie.InnerHeight);
			IUrl backgroundRtfUrl = null;

			backgroundRtfUrl = RtfTextImageGenerator(bShape, backgroundDefiningRect, out imageWidth, out imageHeight);

			StringBuilder backgroundShape = new StringBuilder();

			backgroundShape.AppendLine(@"        {
          shape: ""background"",
          id: -1,
          x: " + backgroundDefiningRect.X + @",
          y: " + backgroundDefiningRect.Y + @",
          width: " + frame.Movie.InnerWidth + @",
          height: " + frame.Movie.InnerHeight + @",
          cornerRadius: " + bShape.Style.CornerRadius + @",
          rotation: " + bShape.Rotation + @",
          offset: [" + (frame.Movie.InnerWidth / 2) + ", " + (frame.Movie.InnerHeight / 2) + @"],
          fill: " + GenerateShapeFill(bShape.Style, backgroundDefiningRect, "background") + @",
          opacity: " + (1.0f - bShape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(bShape.Style.LineColor) + @""",
          strokeWidth: " + bShape.Style.LineWidth + @",
          shadow: " + GenerateShadow(bShape) + @",
          start: " + bShape.ComputedStartTime + @",
          text: " + GenerateShapeText(bShape) + @",");

			if(frame.CompositeImage != null || frame.UsePreviousBitmap)
			{
				// Matches the "frameN.png" name written in GenerateFrameBackgroundImagesAndVideo;
				// a missing file leaves imageSource out.
				IUrl imageUrl = mImageFolder.AddFile("frame" + frame.FrameIndex + ".png");
				
				if(imageUrl.DoesFileExist())
				{
					var imgpath = imageUrl.ToRelative(mCurrentMovieFolder);
					backgroundShape.Append("\t\timageSource: \"" + imgpath.ToString() + "\",");
				}
			}

			backgroundShape.Append(SetShapeClickAction(bShape) + @"
          duration: " + (bShape.ComputedEndTime - bShape.ComputedStartTime));

			return backgroundShape.ToString();
		}

		/// <summary>
		/// Writes the frame border as a border object with id -1.1: the border colour, three darker
		/// shades, the width, the style name and the polylines from GenerateBorderPoints.
		/// </summary>
		protected string GenerateBackgroundBorder(MovieFrame frame)
		{
			Shape bShape = frame.BackgroundShape;
			Style style = bShape.Style;

			var strokeInnerDarkerMultiplier = 0.15f;
			var strokeOuterDarkerMultiplier = 0.2f;
			var strokeTopOuterDarkerMultiplier = 0.1f;

			Color lineColor;
			// Without a border colour, fixed greys stand in for the three shades; otherwise each
			// shade darkens the border colour in HLS space by the multipliers 0.15, 0.2 and 0.1.
			if(style.BorderColor.IsEmpty)
				lineColor = Color.Gray;
			else
			{
				var hlsColor = new HLSColor(style.BorderColor);
				hlsColor.Darker(strokeInnerDarkerMultiplier);
				lineColor = hlsColor.ToColor();
			}

			Color lineColor2;
			if(style.BorderColor.IsEmpty)
				lineColor2 = Color.DarkGray;
			else
			{
				var hlsColor2 = new HLSColor(style.BorderColor);
				hlsColor2.Darker(strokeOuterDarkerMultiplier);
				lineColor2 = hlsColor2.ToColor();
			}

			Color lineColor3;
			if(style.BorderColor.IsEmpty)
				lineColor3 = Color.LightGray;
			else
			{
				var hlsColor3 = new HLSColor(style.BorderColor);
				hlsColor3.Darker(strokeTopOuterDarkerMultiplier);
				lineColor3 = hlsColor3.ToColor();
			}

			RectangleF backgroundDefiningRect = new RectangleF(bShape.DefiningRectangle.X, bShape.DefiningRectangle.Y, frame.Movie.InnerWidth, frame.Movie.InnerHeight);
			StringBuilder backgroundShape = new StringBuilder();

			backgroundShape.Append(@"        {
          shape: ""border"",
          id: -1.1,
          x: " + backgroundDefiningRect.X + @",
          y: " + backgroundDefiningRect.Y + @",
          width: " + frame.Movie.InnerWidth + @",
          height: " + frame.Movie.InnerHeight + @",
          rotation: " + 0 + @",
          offset: [" + (backgroundDefiningRect.Width / 2) + ", " + (backgroundDefiningRect.Height / 2) + @"],
          opacity: 1,
          stroke: """ + ColorTranslator.ToHtml(style.BorderColor) + @""",
          strokeInnerDarker: """ + ColorTranslator.ToHtml(lineColor) + @""",
          strokeOuterDarker: """ + ColorTranslator.ToHtml(lineColor2) + @""",
          strokeTopOuterDarker: """ + ColorTranslator.ToHtml(lineColor3) + @""",
          strokeWidth: " + style.BorderWidth + @",
          strokeType: """ + style.Border + @""",
          shadow: {},
          head: [],
          tail: [],
          " + GenerateBorderPoints(style) + @",
          duration: " + (bShape.ComputedEndTime - bShape.ComputedStartTime));
			return backgroundShape.ToString();
		
		}

		/// <summary>
		/// Writes a rect object with id ChildIndex, its geometry, fill, stroke, shadow and text,
		/// and for locally formatted RTF an image of the text with its size. The fill uses rect
		/// coordinates, relative to the shape's top-left.
		/// </summary>
		protected string GenerateRectangleShape(Shape rectShape)
		{
			int imageWidth, imageHeight;
			// Rotated shapes use their unrotated defining rectangle so the canvas can rotate about
			// the offset; others use their path bounds.
			RectangleF region = rectShape.SupportsRotation && rectShape.Rotation != 0 ? rectShape.DefiningRectangle : rectShape.GetPathBounds();
			IUrl rtfUrl = RtfTextImageGenerator(rectShape, region, out imageWidth, out imageHeight);

			var movieShape = new StringBuilder();

			movieShape.Append(@"        {
          shape: ""rect"",
          id: " + rectShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          cornerRadius: " + rectShape.Style.CornerRadius + @",
          rotation: " + rectShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(rectShape.Style, region, "rect") + @",
          opacity: " + (1.0f - rectShape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(rectShape.Style.LineColor) + @""",
          strokeWidth: " + rectShape.Style.LineWidth + @",
          shadow: " + GenerateShadow(rectShape) + @",
          start: " + rectShape.ComputedStartTime + @",
          text: " + GenerateShapeText(rectShape) + @"," + 
          SetRtfImage(rtfUrl, rectShape) + @"
          imageWidth: " + imageWidth + @",
          imageHeight: " + imageHeight + "," + 
          SetShapeClickAction(rectShape) + @"
          duration: " + (rectShape.ComputedEndTime - rectShape.ComputedStartTime));

			return movieShape.ToString();
		}

		/// <summary>
		/// Same layout as the rectangle without cornerRadius; the ellipse fill uses coordinates
		/// centred on the shape.
		/// </summary>
		protected string GenerateOvalShape(Shape ovalShape)
		{
			int imageWidth, imageHeight;
			RectangleF region = ovalShape.SupportsRotation && ovalShape.Rotation != 0 ? ovalShape.DefiningRectangle : ovalShape.GetPathBounds();
			IUrl rtfUrl = RtfTextImageGenerator(ovalShape, region, out imageWidth, out imageHeight);

			var movieShape = new StringBuilder();

			movieShape.Append(@"        {
          shape: ""ellipse"",
          id: " + ovalShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + ovalShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(ovalShape.Style, region, "ellipse") + @",
          opacity: " + (1.0f - ovalShape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(ovalShape.Style.LineColor) + @""",
          strokeWidth: " + ovalShape.Style.LineWidth + @",
          shadow: " + GenerateShadow(ovalShape) + @",
          start: " + ovalShape.ComputedStartTime + @",
          text: " + GenerateShapeText(ovalShape) + @",
          " + SetRtfImage(rtfUrl, ovalShape) + @"
          imageWidth: " + imageWidth + @",
          imageHeight: " + imageHeight + @"," +
          SetShapeClickAction(ovalShape) + @"
          duration: " + (ovalShape.ComputedEndTime - ovalShape.ComputedStartTime));

			return movieShape.ToString();
		}

		/// <summary>
		/// Writes a poly object whose data are the path's own points; "poly" falls to the default
		/// fill case, so gradient points use absolute path coordinates.
		/// </summary>
		protected string GeneratePolygonShape(Shape shape)
		{
			int imageWidth, imageHeight;
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			IUrl rtfUrl = RtfTextImageGenerator(shape, region, out imageWidth, out imageHeight);
			StringBuilder polygonShape = new StringBuilder();

			// The polygon is moved one pixel right and made two pixels narrower, e.g. x 10, width
			// 100 gives x 11, width 98; the offset uses the narrowed width so rotation stays
			// centred.
			polygonShape.Append(@"        {
          shape: ""poly"",
          id: " + shape.ChildIndex + @",
          x: " + (region.X + 1) + @",
          y: " + region.Y + @",
          width: " + (region.Width - 2) + @",          
          height: " + region.Height + @",
          rotation: " + shape.Rotation + @",
          offset: [" + ((region.Width - 2) / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(shape.Style, region, "poly") + @",
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          shadow: " + GenerateShadow(shape) + @",
          start: " + shape.ComputedStartTime + @",
          " + SetRtfImage(rtfUrl, shape) + @"
          imageWidth: " + imageWidth + @",
          imageHeight: " + imageHeight + @",
          text: " + GenerateShapeText(shape) + "," +
          SetShapeClickAction(shape) + @"
          data: " + GeneratePolygonPoints(shape.GraphicsPath) + @",
          duration: " + (shape.ComputedEndTime - shape.ComputedStartTime));

			return polygonShape.ToString();
		}

		/// <summary>
		/// Writes a typing object laid out like a rectangle, plus the typedText object; no RTF
		/// image is generated for it.
		/// </summary>
		protected string GenerateTypingBoxShape(TypingBoxShape tbShape)
		{
			RectangleF region = tbShape.SupportsRotation && tbShape.Rotation != 0 ? tbShape.DefiningRectangle : tbShape.GetPathBounds();
			StringBuilder typingBoxShape = new StringBuilder();

			typingBoxShape.Append(@"        {
          shape: ""typing"",
          id: " + tbShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          cornerRadius: " + tbShape.Style.CornerRadius + @",
          rotation: " + tbShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(tbShape.Style, region, "rect") + @",
          opacity: " + (1.0f - tbShape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(tbShape.Style.LineColor) + @""",
          strokeWidth: " + tbShape.Style.LineWidth + @",
          shadow: " + GenerateShadow(tbShape) + @",
          start: " + tbShape.ComputedStartTime + @",
          text: " + GenerateShapeText(tbShape) + "," +
          SetTypingBoxProperties(tbShape) + @",
          duration: " + (tbShape.ComputedEndTime - tbShape.ComputedStartTime));

			return typingBoxShape.ToString();
		}


		/// <summary>
		/// Writes an input object with success and failure actions and the inputInfo block;
		/// GenerateFrameShapes passes only InputBoxShape instances here, which the cast for
		/// SetInputInfo relies on.
		/// </summary>
		protected string GenerateInputboxShape(Shape shape)
		{
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			StringBuilder inputboxShape = new StringBuilder();

			inputboxShape.Append(@"        {
          shape: ""input"",
          id: " + shape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          cornerRadius: " + shape.Style.CornerRadius + @",
          rotation: " + shape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(shape.Style, region, "rect") + @",
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          shadow: " + GenerateShadow(shape) + @",
          start: " + shape.ComputedStartTime + @",
          text: " + GenerateShapeText(shape) + "," +
          SetInputAction(shape) +
          SetInputInfo(shape as InputBoxShape) + @"
          duration: " + (shape.ComputedEndTime - shape.ComputedStartTime));

			return inputboxShape.ToString();
		}

		/// <summary>
		/// Writes a caption bubble as a path object with pathType bubble-&lt;type&gt;, its outline
		/// from GeneratePathPoints and a duration chosen by type; no click action is written for
		/// bubbles.
		/// </summary>
		protected string GenerateBubbleShape(BubbleShape shape, string bubbleType)
		{
			int imageWidth, imageHeight;
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			IUrl rtfUrl = RtfTextImageGenerator(shape, region, out imageWidth, out imageHeight);

			var movieShape = new StringBuilder();

			// Success and failure bubbles use the shape's own time span, normal bubbles run start
			// to end, and rollover or hint bubbles get 0.
			int duration = (bubbleType == "success" || bubbleType == "failure") ? shape.ShapeTimeSpan : bubbleType == "normal" ? shape.ComputedEndTime - shape.ComputedStartTime : 0;

			movieShape.Append(@"        {
          shape: ""path"",
          id: " + shape.ChildIndex + @",
          pathType: ""bubble-" + bubbleType + @""",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + shape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(shape.Style, region, "path") + @",
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          shadow: " + GenerateShadow(shape) + @",
          text: " + GenerateShapeText(shape) + @",
          start: " + shape.ComputedStartTime + @", 
          " + SetRtfImage(rtfUrl, shape) + @"
          imageWidth: " + imageWidth + @",
          imageHeight: " + imageHeight + @",
          data: " + GeneratePathPoints(shape.GraphicsPath) + @",
          duration: " + duration);

			return movieShape.ToString();
		}

		/// <summary>
		/// Writes a cursor-ellipse object with the cursor image, an empty audio object, and both
		/// click and end actions.
		/// </summary>
		protected string GenerateCursorOvalShape(CursorOvalShape shape)
		{
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			StringBuilder ovalShape = new StringBuilder();

			IUrl cursorImage = CreateCursorImage(shape);

			ovalShape.Append(@"        {
          shape: ""cursor-ellipse"",
          id: " + shape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          fill: " + GenerateShapeFill(shape.Style, region, "ellipse") + @",
          rotation: " + shape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          shadow: " + GenerateShadow(shape) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          audio: " + GenerateShapeAudio(shape) + @"
          imageSource: """ + string.Format("images/{0}/{1}", mImageFolder.Name, cursorImage.Name) + @""",
          start: " + shape.ComputedStartTime + @"," +
          SetShapeClickAction(shape) + @"
          " +
          SetEndAction(shape) + @"
          duration: " + (shape.ComputedEndTime - shape.ComputedStartTime));

			return ovalShape.ToString();
		}

		/// <summary>
		/// Writes arrows and other path shapes as path objects; arrows get a solid fill in
		/// ArrowHeadColor instead of the style's background fill.
		/// </summary>
		protected string GeneratePathShape(Shape shape)
		{
			int imageWidth, imageHeight;
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			IUrl rtfUrl = RtfTextImageGenerator(shape, region, out imageWidth, out imageHeight);
			StringBuilder movieShape = new StringBuilder();

			movieShape.Append(@"        {
          shape: ""path"",
          id: " + shape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + shape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + (shape is ArrowShape ? "{type: \"solid\", color1: \"" + ColorTranslator.ToHtml(shape.Style.ArrowHeadColor) + "\"}" : GenerateShapeFill(shape.Style, region, "path")) + @",
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          shadow: " + GenerateShadow(shape) + @",
          text: " + GenerateShapeText(shape) + "," +
          SetShapeClickAction(shape) + @"
          start: " + shape.ComputedStartTime + @",
          " + SetRtfImage(rtfUrl, shape) + @"
          imageWidth: " + imageWidth + @",
          imageHeight: " + imageHeight + @",
          data: " + GeneratePathPoints(shape.GraphicsPath) + @",
          duration: " + (shape.ComputedEndTime - shape.ComputedStartTime));

			return movieShape.ToString();
		}

		/// <summary>
		/// Writes a line object with the flattened path as data and head and tail arrays from
		/// GenerateLineCap.
		/// </summary>
		protected string GeneratePolyLineShape(PolylinePolygonShape shape)
		{
			RectangleF region = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();
			StringBuilder movieShape = new StringBuilder();

			movieShape.Append(@"        {
          shape: ""line"",
          id: " + shape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + shape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(shape.Style, region, "line") + @",
          opacity: " + (1.0f - shape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(shape.Style.LineColor) + @""",
          strokeWidth: " + shape.Style.LineWidth + @",
          shadow: " + GenerateShadow(shape) + @",
          text: " + GenerateShapeText(shape) + @",
          start: " + shape.ComputedStartTime + @",
          head: " + GenerateLineCap(shape.ArrowHeads) + @",
          tail: " + GenerateLineCap(shape.ArrowTails) + @",
          data: " + GeneratePolygonPoints(shape.GraphicsPath) + @",
          duration: " + (shape.ComputedEndTime - shape.ComputedStartTime));

			return movieShape.ToString();
		}

		/// <summary>
		/// Writes a button object for the normal state; it ends with a comma so
		/// GenerateButtonStates can add the hover and pressed sub-objects, and stays open for
		/// GenerateFrameShapes to close.
		/// </summary>
		protected string GenerateButtonShape(Shape buttonShape)
		{
			StringBuilder buttonBox = new StringBuilder();
			RectangleF region = buttonShape.SupportsRotation && buttonShape.Rotation != 0 ? buttonShape.DefiningRectangle : buttonShape.GetPathBounds();

			buttonBox.AppendLine(@"        {
          shape: ""button"",
          id: " + buttonShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          cornerRadius: " + buttonShape.Style.CornerRadius + @",
          rotation: " + buttonShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          fill: " + GenerateShapeFill(buttonShape.Style, region, "rect") + @",
          opacity: " + (1.0f - buttonShape.Style.Transparency) + @",
          stroke: """ + ColorTranslator.ToHtml(buttonShape.Style.LineColor) + @""",
          strokeWidth: " + buttonShape.Style.LineWidth + @",
          shadow: " + GenerateShadow(buttonShape) + @",
          audio: " + GenerateShapeAudio(buttonShape) + @"
          start: " + buttonShape.ComputedStartTime + @",
          text: " + GenerateShapeText(buttonShape) + @"," +
          SetShapeClickAction(buttonShape) + @"
          duration: " + (buttonShape.ComputedEndTime - buttonShape.ComputedStartTime) + @",");
			buttonBox.Append(GenerateButtonStates(buttonShape, region));

			return buttonBox.ToString();
		}

		/// <summary>
		/// Hover and pressed states carry their own stroke, fill and text, computed over the same
		/// region as the normal fill so their gradients line up.
		/// </summary>
		protected string GenerateButtonStates(Shape buttonShape, RectangleF rec)
		{
			StringBuilder buttonStyles = new StringBuilder();

			buttonStyles.Append(@"          hover: {
            stroke: """ + ColorTranslator.ToHtml(buttonShape.Style.HoverLineColor) + @""",
            strokeWidth: " + buttonShape.Style.HoverLineWidth + @",
            fill: " + GenerateHoverShapeFill(buttonShape.Style, rec, "rect") + @",
            text: " + GenerateHoverShapeText(buttonShape) + @"
          },
          pressed: {
            stroke: """ + ColorTranslator.ToHtml(buttonShape.Style.PressedLineColor) + @""",
            strokeWidth: " + buttonShape.Style.PressedLineWidth + @",
            fill: " + GeneratePressedShapeFill(buttonShape.Style, rec, "rect") + @",
            text: " + GeneratePressedShapeText(buttonShape) + @"
          }");

			return buttonStyles.ToString();
		}

		/// <summary>
		/// Saves the image shape's bitmap as img&lt;hash&gt;.png unless that file exists, and
		/// writes an image object pointing at it.
		/// </summary>
		protected string GenerateImageShape(ImageShape sourceShape)
		{
			StringBuilder imageShape = new StringBuilder();
			RectangleF region = sourceShape.SupportsRotation && sourceShape.Rotation != 0 ? sourceShape.DefiningRectangle : sourceShape.GetPathBounds();
			var bitmapUrl = new Url(sourceShape.GetSourceAttributeString("Source", null));
			IUrl imageUrl = null;

			using(Bitmap image = CompositeImageManager.AssureMemoryImage(sourceShape.Image as System.Drawing.Bitmap))
			{
				string extension = "png";
				string name = "img" + Html5Compiler.GetHash(image) + '.' + extension;
				imageUrl = new Url(mImageFolder, name);
				if(!imageUrl.DoesFileExist())
					image.Save(imageUrl.ToFileSystemPath(), ImageFormat.Png);
			}

			imageShape.Append(@"        {
          shape: ""image"",
          id: " + sourceShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + sourceShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          opacity: " + (1.0f - sourceShape.Style.Transparency) + @",
          shadow: " + GenerateShadow(sourceShape) + @",
          imageSource: """ + string.Format("images/{0}/{1}", mImageFolder.Name, imageUrl.Name) + @""",
          start: " + sourceShape.ComputedStartTime + @"," +
          SetShapeClickAction(sourceShape) + @"
          duration: " + (sourceShape.ComputedEndTime - sourceShape.ComputedStartTime));

			return imageShape.ToString();
		}

		/// <summary>
		/// Renders a shape into a bitmap, saves it as img&lt;hash&gt;.png unless that file exists,
		/// and writes an image object at the shape's display rectangle with an empty shadow.
		/// </summary>
		protected string GenerateAsImage(Shape sourceShape)
		{
			StringBuilder imageShape = new StringBuilder();
			RectangleF region = sourceShape.GetDisplayRect();
			Url imageSourceUrl = null;

			using(Bitmap image = CompositeImageManager.AssureMemoryImage(sourceShape.CreateAsBitmap()))
			{
				string extension = "png";
				string name = "img" + Html5Compiler.GetHash(image) + '.' + extension;
				imageSourceUrl = new Url(mImageFolder, name);
				if(!imageSourceUrl.DoesFileExist())
					image.Save(imageSourceUrl.ToFileSystemPath(), ImageFormat.Png);
			}

			imageShape.Append(@"        {
          shape: ""image"",
          id: " + sourceShape.ChildIndex + @",
          x: " + region.X + @",
          y: " + region.Y + @",
          width: " + region.Width + @",
          height: " + region.Height + @",
          rotation: " + sourceShape.Rotation + @",
          offset: [" + (region.Width / 2) + ", " + (region.Height / 2) + @"],
          opacity: " + (1.0f - sourceShape.Style.Transparency) + @",
          shadow: {},
          imageSource: """ + string.Format("images/{0}/{1}", mImageFolder.Name, imageSourceUrl.Name) + @""",
          start: " + sourceShape.ComputedStartTime + @"," +
          SetShapeClickAction(sourceShape) + @"
          duration: " + (sourceShape.ComputedEndTime - sourceShape.ComputedStartTime));

			return imageShape.ToString();
		}

        /// <summary>
        /// Returns "{}" when shadows are off, otherwise the colour, a [dx, dy] offset and opacity 1
        /// minus ShadowTransparency, e.g. 0.3 gives 0.7.
        /// </summary>
        protected string GenerateShadow(Shape sourceShape)
		{
			StringBuilder shadow = new StringBuilder();
			shadow.Append("{");

			if(sourceShape.Style.EnableShadow)
			{
				Color shadowColor = sourceShape.Style.ShadowColor;
				Color shadowLineColor = sourceShape.Style.ShadowLineColor;
				double shadowTransparency = (1.0f - sourceShape.Style.ShadowTransparency);

				shadow.Append("color: \""+ ColorTranslator.ToHtml(shadowColor) + "\", offset: [" + sourceShape.Style.ShadowDX + ", " + sourceShape.Style.ShadowDY + "], opacity: " + shadowTransparency);
			}
			shadow.Append("}");
			return shadow.ToString();
		}

		/// <summary>
		/// Always returns "{},"; the comma belongs to the value because the button and cursor
		/// templates put the next key directly after it.
		/// </summary>
		protected string GenerateShapeAudio(Shape sourceShape)
		{
			StringBuilder buttonShape = new StringBuilder("{");

			buttonShape.Append("},");
			return buttonShape.ToString();
		}
		
		/// <summary>
		/// Returns the typedText key with the escaped text and its typing duration in ms, or an
		/// empty object when TypedText is empty; the caller adds the comma after it.
		/// </summary>
		private string SetTypingBoxProperties(TypingBoxShape tbShape)
		{
			StringBuilder properties = new StringBuilder("\n\t\ttypedText: {");
			string typedText = tbShape.GetSourceAttributeString("TypedText", "");
			if(!string.IsNullOrEmpty(typedText))
			{
				properties.Append("typedText: \"");
				properties.Append(StringHelpers.EscapeToJavascriptString(typedText));
				properties.Append("\", duration: ");

				double startTimePercent = tbShape.GetSourceAttributeDouble("StartTime", 0);
				double endTimePercent = tbShape.GetSourceAttributeDouble("EndTime", 1);

				// The percentages are fractions of the frame length, e.g. 0.2..0.8 of 5000 ms
				// gives 1000..4000 and a 3000 ms typing duration.
				int startTime = (int)(startTimePercent * tbShape.FrameTimeLength);
				int endTime = (int)(endTimePercent * tbShape.FrameTimeLength);
				
				properties.Append(endTime - startTime);
			}
			
			properties.Append("}");
			return properties.ToString();
		}

		/// <summary>
		/// Returns a clickAction key ending in a comma, e.g. a GotoFrame to zero-based frame 2
		/// gives action "GotoFrame" and actionArg "3".
		/// </summary>
		private string SetShapeClickAction(Shape sourceShape)
		{
			StringBuilder clickActionShape = new StringBuilder("\n\t\tclickAction: {");
			string action = sourceShape.GetSourceAttributeString("Action", null);
			// An empty action, or one that ExtractFunction drops, returns an empty string so no
			// clickAction key is written at all.
			if(string.IsNullOrEmpty(action))
				return string.Empty;

			string arg;
			string aFunction = ExtractFunction(action, out arg);
			if(string.IsNullOrEmpty(aFunction))
				return string.Empty;

			bool actionOnDoubleClick = sourceShape.GetSourceAttributeBool("ActionOnDoubleClick", false);

			clickActionShape.Append("action: \"" + aFunction + "\", actionArg: \"" + arg + "\", doubleClickEnabled: " + actionOnDoubleClick.ToString().ToLower());

			clickActionShape.Append("},");
			return clickActionShape.ToString();
		}

		/// <summary>
		/// Same form as SetShapeClickAction, read from the EndAction attribute and without the
		/// double-click flag.
		/// </summary>
		private string SetEndAction(Shape sourceShape)
		{
			StringBuilder endActionShape = new StringBuilder("\n\t\tendAction: {");
			string action = sourceShape.GetSourceAttributeString("EndAction", null);
			if(string.IsNullOrEmpty(action))
				return string.Empty;

			string arg;
			string aFunction = ExtractFunction(action, out arg);
			if(string.IsNullOrEmpty(aFunction))
				return string.Empty;

			endActionShape.Append("action: \"" + aFunction + "\", actionArg: \"" + arg + "\"},");
			return endActionShape.ToString();
		}

		/// <summary>
		/// Returns successAction and failureAction keys, each ending in a comma, from the Action
		/// and FailureAction attributes; either is left out when its attribute is empty.
		/// </summary>
		private string SetInputAction(Shape inputboxShape)
		{
			StringBuilder inputAction = new StringBuilder();
			string action = inputboxShape.GetSourceAttributeString("Action", null);
			string arg;

			if(!string.IsNullOrEmpty(action))
			{
				string aFunction = ExtractFunction(action, out arg);
				// Unlike click actions, this entry is written even when ExtractFunction returns
				// null, which then yields the text "action: \"\"".
				inputAction.Append("\n\t\tsuccessAction : { action: \"" + aFunction + "\", actionArg: \"" + arg + "\"},");
			}

			string failureAction = inputboxShape.GetSourceAttributeString("FailureAction", null);
			if(!string.IsNullOrEmpty(failureAction))
			{
				string arg2;
				string failureFunction = ExtractFunction(failureAction, out arg2);

				inputAction.Append("\n\t\tfailureAction : { action: \"" + failureFunction + "\", actionArg: \"" + arg2 + "\"},");
			}

			return inputAction.ToString();
		}

		/// <summary>
		/// Returns the inputInfo key: attempts as a number or "infinite", the hint, success and
		/// failure id lists, and the accepted entries as single-quoted escaped strings.
		/// </summary>
		private string SetInputInfo(InputBoxShape inputShape)
		{
			StringBuilder inputInfo = new StringBuilder("\n\t\t\t\t\tinputInfo: {");

			if(inputShape.InputAttemptInfinite)
				inputInfo.AppendLine("\n\t\t\t\t\t  attempts: \"infinite\",");
			else
				inputInfo.AppendLine("\n\t\t\t\t\t  attempts: " + inputShape.InputAttemptCount + ",");

			inputInfo.AppendLine(
				AddAssociatedHints(inputShape)
			);

			inputInfo.AppendLine(
				AddAssociatedSuccess(inputShape)
			);

			inputInfo.AppendLine(
				AddAssociatedFailure(inputShape)
			);

			StringBuilder entryList = new StringBuilder();
			for(int i = 0; i < inputShape.Entries.Count; i++)
			{
				if(i != 0)
					entryList.Append(',');

				entryList.Append("'");
				entryList.Append(StringHelpers.EscapeToJavascriptString(inputShape.Entries[i]));
				entryList.Append("'");
			}

			inputInfo.Append("\t\t\t\t\t  entries: [");
			inputInfo.Append(entryList);
			inputInfo.AppendLine("]");
			inputInfo.Append("\t\t},");

			return inputInfo.ToString();
		}
		

		/// <summary>
		/// Appends a rollover list of ChildIndex ids to an open shape object, or nothing when there
		/// are none; the leading comma separates it from the preceding duration key.
		/// </summary>
		protected string AddAssociatedCallouts(Shape shape)
		{
			StringBuilder sb = new StringBuilder();
			var callouts = shape.GetRolloverShapes();

			if(callouts.Count > 0)
			{
				sb.AppendLine(",");
				sb.Append("\t\trollover: [");
				foreach(Shape callout in callouts)
				{
					if(callouts.IndexOf(callout) == callouts.Count - 1)
						sb.Append(callout.ChildIndex);
					else
						sb.Append(callout.ChildIndex + ", ");
				}
				sb.Append("]");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns "hint: [ids]," inside inputInfo, or nothing when the input box has no hints; the
		/// success and failure lists below follow the same form.
		/// </summary>
		protected string AddAssociatedHints(InputBoxShape shape)
		{
			StringBuilder sb = new StringBuilder();
			var hints = shape.GetHintShapes();

			if(hints.Count > 0)
			{
				sb.Append("\t\t  hint: [");
				foreach(InputHintCaptionBubbleShape hint in hints)
				{
					if(hints.IndexOf(hint) == hints.Count - 1)
						sb.Append(hint.ChildIndex);
					else
						sb.Append(hint.ChildIndex + ", ");
				}
				sb.Append("],");
			}
			return sb.ToString();
		}

		protected string AddAssociatedSuccess(InputBoxShape shape)
		{
			StringBuilder sb = new StringBuilder();
			var successShapes = shape.GetSuccessShapes();

			if(successShapes.Count > 0)
			{
				sb.Append("\t\t  success: [");

				foreach(InputSuccessCaptionBubbleShape success in successShapes)
				{
					if(successShapes.IndexOf(success) == successShapes.Count - 1)
						sb.Append(success.ChildIndex);
					else
						sb.Append(success.ChildIndex + ", ");
				}
				sb.Append("],");
			}
			return sb.ToString();
		}

		protected string AddAssociatedFailure(InputBoxShape shape)
		{
			StringBuilder sb = new StringBuilder();
			var failures = shape.GetFailureShapes();

			if(failures.Count > 0)
			{
				sb.Append("\t\t  failure: [");
				foreach(InputFailureCaptionBubbleShape failure in failures)
				{
					if(failures.IndexOf(failure) == failures.Count - 1)
						sb.Append(failure.ChildIndex);
					else
						sb.Append(failure.ChildIndex + ", ");
				}

				sb.Append("],");
			}
			return sb.ToString();
		}


		/// <summary>
		/// Appends in, out and main animation keys to an open shape object, each preceded by a
		/// comma. LoadAnimation runs first, before InAnimation, OutAnimation and Animation are
		/// read.
		/// </summary>
		protected string GenerateShapeAnimations(Shape sourceShape)
		{
			StringBuilder sb = new StringBuilder();
			sourceShape.LoadAnimation();

			if(sourceShape.InAnimation != null)
			{
				sb.AppendLine(",");
				sb.Append(SetShapeInEffect(sourceShape));
			}
			
			if (sourceShape.OutAnimation != null)
			{
				sb.AppendLine(",");
				sb.Append(SetShapeOutEffect(sourceShape));
			}

			Animation animation = sourceShape.Animation;

			if(animation == null)
				return sb.ToString();

			sb.AppendLine(",");
			if(sourceShape.Animation is MoveAnimation)
				sb.Append(SetShapeMoveEffect(sourceShape));
			else if(sourceShape.Animation is ShakeAnimation)
				sb.Append(SetShapeShakeEffect(sourceShape));

			return sb.ToString();
		}


		/// <summary>
		/// Fade and reveal in-effects; a reveal direction other than BottomToTop, RightToLeft or
		/// TopToBottom becomes wiperight.
		/// </summary>
		private string SetShapeInEffect(Shape shape)
		{
			StringBuilder inEffect = new StringBuilder();
			
			if(shape.InAnimation is FadeAnimation)
			{
				inEffect.Append("\t\tinAnim: {effect: \"fade\", duration: " + shape.InAnimation.DurationMS + "}");
			}
			else if(shape.InAnimation is RevealAnimation)
			{
				string direction = shape.InAnimation.Direction == "BottomToTop" ? "wipeup" : (shape.InAnimation.Direction == "RightToLeft") ? "wipeleft" : (shape.InAnimation.Direction == "TopToBottom") ? "wipedown" : "wiperight";
				inEffect.Append("\t\tinAnim: {effect: \"reveal\", direction: \"" + direction + "\", duration: " + shape.InAnimation.DurationMS + "}");
			}

			return inEffect.ToString();
		}

		/// <summary>
		/// Mirrors SetShapeInEffect for the out-animation, with the same direction mapping.
		/// </summary>
		private string SetShapeOutEffect(Shape shape)
		{
			StringBuilder outEffect = new StringBuilder();

			if(shape.OutAnimation is FadeAnimation)
			{
				outEffect.Append("\t\toutAnim: {effect: \"fade\", duration: " + shape.OutAnimation.DurationMS + "}");
			}
			else if(shape.OutAnimation is RevealAnimation)
			{
				string direction = shape.OutAnimation.Direction == "BottomToTop" ? "wipeup" : (shape.OutAnimation.Direction == "RightToLeft") ? "wipeleft" : (shape.OutAnimation.Direction == "TopToBottom") ? "wipedown" : "wiperight";
				outEffect.Append("\t\toutAnim: {effect: \"reveal\", direction: \"" + direction + "\", duration: " + shape.OutAnimation.DurationMS + "}");
			}

			return outEffect.ToString();
		}

		/// <summary>
		/// Writes a move animation toward the end of the trajectory; a shape without a trajectory
		/// gives an empty string.
		/// </summary>
		private string SetShapeMoveEffect(Shape shape)
		{
			if(shape.TrajectoryCurve == null)
				return string.Empty;

			// Duration is the span between the start and end percentages, rounded, e.g. 4000 ms
			// with 0.25..0.75 gives 2000.
			int duration = (int)Math.Round(shape.FrameTimeLength * (shape.EndTimePercent - shape.StartTimePercent));
			var rect = shape.SupportsRotation && shape.Rotation != 0 ? shape.DefiningRectangle : shape.GetPathBounds();

			StringBuilder moveEffect = new StringBuilder();
			// E.g. a shape at (100, 80) with a trajectory from (10, 10) to (60, 30) moves to xTo
			// 150, yTo 100.
			Point start = shape.TrajectoryCurve.Start;
			Point end = shape.TrajectoryCurve.End;

			// The target is the shape's position moved by the trajectory vector from Start to End.
			moveEffect.Append("\t\tanimation: {effect: \"move\", xTo: " + (rect.X + end.X - start.X) + ", yTo: " + (rect.Y + end.Y - start.Y) + ", duration : " + duration + "}");

			return moveEffect.ToString();
		}

		/// <summary>
		/// Writes a shake effect from the animation's DeltaX, DeltaY and duration; StartIn is
		/// called before these values are read.
		/// </summary>
		private string SetShapeShakeEffect(Shape shape)
		{
			ShakeAnimation anim = shape.Animation as ShakeAnimation;
			anim.StartIn();

			StringBuilder moveEffect = new StringBuilder();
			moveEffect.Append("\t\tanimation: {effect: \"shake\", xAlpha: " + anim.DeltaX + ", yAlpha: " + anim.DeltaY + ", duration: " + anim.DurationMS + "}");

			return moveEffect.ToString();

		}


		/// <summary>
		/// Entry point for one movie: decides whether single-file output can be produced, creates
		/// the output folders, then runs the generation steps in order and removes temporary media.
		/// </summary>
		protected override void Generate(Movie outmovie, IUrl outurl)
		{
			bool singleFileOutputRequested = SingleFileOutput;

			// Single-file output is dropped with a logged message on Windows XP or when the
			// installed Internet Explorer is older than 9; the rest of the output is still
			// produced.
			if(singleFileOutputRequested)
			{
				if(GlobalVariables.IsWindowsXp)
				{
					ExecContext.LogException("Single file HTML5 generation is not supported on Windows XP and will not be generated.");
					singleFileOutputRequested = false;
				}
				else
				{
					// Single-file output renders in the hosted browser control, which needs IE 9
					// or later for canvas capture.
					using (WebBrowser b = new WebBrowser())
					{
						if(b.Version.Major < 9)
						{
							ExecContext.LogException("Single file HTML5 generation requires Internet Explorer 9 or higher be installed on the system and will not be generated.");
							singleFileOutputRequested = false;
						}
					}
				}
			}

			// Every folder sits under the page's folder; css and scripts are shared names, while
			// images, sound and videos get a subfolder per movie.
			mCurrentMovieFolder = outurl.ToFolder();

			var baseName = mMovie.Name;
			var htm = outurl.ToFolder().AddFile(baseName, "htm");
			
			mStylesheetFolder = outurl.ToFolder().AddFolder("css");
			Directory.CreateDirectory(mStylesheetFolder.ToFileSystemPath());

			mJsFolder = outurl.ToFolder().AddFolder("scripts");
			if(!mJsFolder.DoesDirectoryExist())
				Directory.CreateDirectory(mJsFolder.ToFileSystemPath());

			// Spaces in the movie name become dashes in the folder names, and the generated pages
			// use these same dashed paths.
			mImageFolder = outurl.ToFolder().AddFolder("images/" + mMovie.Name.Replace(" ", "-"));
			Directory.CreateDirectory(mImageFolder.ToFileSystemPath());

			mSoundFolder = outurl.ToFolder().AddFolder("sound/" + mMovie.Name.Replace(" ", "-"));
			Directory.CreateDirectory(mSoundFolder.ToFileSystemPath());

			mVideoFolder = outurl.ToFolder().AddFolder("videos/" + mMovie.Name.Replace(" ", "-"));
			Directory.CreateDirectory(mVideoFolder.ToFileSystemPath());

			mCurrentMovie = outmovie;
			ExecContext.SetStatus2("Generating html5 movie...");
			// This must run first: it fills the timing arrays and writes the images and media that
			// the script and page refer to.
			GenerateHtml5MovieWrapper(outmovie, outurl);

			ExecContext.SetStatus2("Generating CSS files...");
			GenerateCanvasStylesheet(outmovie, outurl);

			ExecContext.SetStatus2("Generating Javascript files...");
			GenerateMovieJS(outmovie, outurl);

			ExecContext.SetStatus2("Generating HTML file...");
			// The page's URL becomes the movie's SourceUrl and is what the single-file render
			// loads.
			GenerateMoviePage(outmovie, outurl, htm);
			outmovie.SourceUrl = htm;

			if(singleFileOutputRequested)
			{
				ExecContext.SetStatus2("Generating single file output...");
				GenerateNonInteractiveVideo(htm);
			}

			// Deletes the whole sound folder and the video intermediates, including the master wav
			// used by the single-file render, so it has to run after it.
			CleanTemporaryFiles();
		}

		/// <summary>
		/// Page writing is handed to the skin compiler, which must be an Html5SkinCompiler for the
		/// cast to succeed.
		/// </summary>
		protected override void GenerateSkinPage(IUrl htm)
		{
			(this.mSkinCompiler as Html5SkinCompiler).GeneratePage(htm);
		}

        public override bool AllowBrowserView
        {
            get { return true; }
        }

		/// <summary>
		/// The output can be viewed in a media player only when single-file video output is on.
		/// </summary>
		public override bool AllowMediaPlayerView
		{
			get { return SingleFileOutput; }
		}

		protected override bool SplitImages
		{
			get { return false; }
		}

		/// <summary>
		/// The project's setting wins over the movie's; H.264 is off unless the h264 attribute is
		/// set.
		/// </summary>
		protected bool GenerateH264
		{
			get
			{
				if(mProject != null)
					return mProject.Root.GetAttributeBool("h264", false);

				return mCurrentMovie.Root.GetAttributeBool("h264", false);
			}
		}

		/// <summary>
		/// WebM is on unless the webM attribute is set false, read from the project when there is
		/// one and from the movie otherwise.
		/// </summary>
		protected bool GenerateWebM
		{
			get
			{
				if(mProject != null)
					return mProject.Root.GetAttributeBool("webM", true);

				return mCurrentMovie.Root.GetAttributeBool("webM", true);
			}
		}


		internal Html5Compiler(MimicProjectKit.MimicFile file)
			: base(file)
		{
			mOutputType = "html5";
		}

		protected override void Startup()
		{
			base.Startup();

			// Pins the thread culture to en-US so every float and decimal written into JavaScript,
			// CSS and encoder arguments uses a dot as the decimal separator; under a comma
			// culture, 12.5 would become "12,5" and split into two values in the generated arrays.
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
		}

		/// <summary>
		/// The base setting is applied first and then overridden, so InsertMOTW always ends up
		/// false for this compiler, whatever the movie asks for.
		/// </summary>
		protected override void SetSkinCompilerInsertMotwForMovie(bool movieInsertMOTW)
		{
			base.SetSkinCompilerInsertMotwForMovie(movieInsertMOTW);
			mSkinCompiler.InsertMOTW = false;
		}


		/// <summary>
		/// Builds the movie div with its overlays and video element and produces all media: frame
		/// images, intermediate video clips, placed sounds, the master audio and the final overlaid
		/// movies. The div is then handed to the skin compiler for the page.
		/// </summary>
		void GenerateHtml5MovieWrapper(Movie outmovie, IUrl outurl)
		{
			var doc = new XmlDocument();
			doc.InnerXml = "<body/>";
			var body = doc.DocumentElement;

			var movieDiv = body.AddChild("div");
			movieDiv.AddClass("movie_wrapper");

			System.Drawing.Image previousBitmapImage = null;

			InsertIncompatibleOverlay(movieDiv);
			InsertPlayOverlay(movieDiv);

			int frameCount = 1;
			decimal runningStartTime = 0;
			decimal videoDuration = 0;

			ExecContext.SetStatus2("Gathering frame audio and video data...");
			ExecContext.ThrowOnAborted();
			// The timing arrays must exist before the frame loop, because placing each sound reads
			// them.
			ProcessFrameSoundsAndDuration(outmovie);

			foreach(MovieFrame frame in outmovie.Frames)
			{
				ExecContext.ThrowOnAborted();
				GenerateFrameBackgroundImagesAndVideo(frame, ref previousBitmapImage, ref videoDuration);
				SetFrameSound(frame, runningStartTime);
				SetFrameSoundObject(frame, runningStartTime);
				SetShapeSounds(frame, runningStartTime);

				frameCount++;
				runningStartTime += ((decimal)frame.TimeLength / 1000);
			}
			// Adds 10 seconds of blank padding after the last frame. The overlay step later cuts
			// the output to the movie duration with -t, so the video track runs past the audio and
			// is never shorter.
			videoDuration += 10;
			GenerateIntermediateVideo(null, videoDuration);
			
			// The movie-wide sound is placed after the frame sounds but before the mix, so it is
			// part of the master track.
			SetMovieSound(movieDiv);
			ExecContext.SetStatus2("Stitching master audio track...");
			ExecContext.ThrowOnAborted();
			// The master audio has to be finished before the video steps, because
			// OverlayMasterAudioAndVideo reads <name>.wav.
			string movieMasterAudioUrl = GenerateMasterAudio();
			CheckMasterAudioIntegrity(movieMasterAudioUrl);

			ExecContext.SetStatus2("Stitching master video track...");
			ExecContext.ThrowOnAborted();
			GenerateMasterVideo();
			GenerateFinalVideoWithMasterAudio(movieDiv);

			(this.mSkinCompiler as Html5SkinCompiler).MovieDiv = movieDiv;
		}

		/// <summary>
		/// Opens the final output link with the default handler and reports the view as handled.
		/// </summary>
		public override bool ViewFinalTarget(Control refControl, UserAssistent ua)
		{
			ua.TrySendFile("default", this.FinalUrlForLink);
			return true;
		}

		/// <summary>
		/// Adds the play button shown on mobile devices; its onclick calls StartMobile from the
		/// generated script, and GenerateCanvasStylesheet sizes and centres it.
		/// </summary>
		protected void InsertPlayOverlay(XmlNode mimicDiv)
		{
			var okayDiv = mimicDiv.AddChild("div");
			okayDiv.AddClass("playOverlayWrapper");

			var iframeElem = okayDiv.AddChild("button");
			iframeElem.AddClass("playOverlay");
			iframeElem.SetAttribute("onclick", "StartMobile()");
		}

		/// <summary>
		/// Adds the hidden overlay into which VerifyBrowserCompatibility writes an incompatibility
		/// message and then makes visible.
		/// </summary>
		protected void InsertIncompatibleOverlay(XmlNode mimicDiv)
		{
			var okayDiv = mimicDiv.AddChild("div");
			okayDiv.AddClass("incompatibleWrapper");

			var iframeElem = okayDiv.AddChild("div");
			iframeElem.AddClass("incompatibleOverlay");
		}

        /// <summary>
        /// Before a new build, deletes the output-type folder and the Background temporary folder
        /// when they exist.
        /// </summary>
        protected override void RemoveStaleOutputAndTempFiles()
        {
            if(mOutputTypeFolder.DoesDirectoryExist())
            {
                ExecContext.SetStatus("Removing stale output...");
                ExecContext.ThrowOnAborted();
                FileSystem.Shared.DeleteFolder(mOutputTypeFolder);
            }

            var videoTmpFolder = mOutputTempFolder.AddFolder("Background");
            if(videoTmpFolder.DoesDirectoryExist())
            {
                ExecContext.SetStatus("Removing stale temporary files...");
                ExecContext.ThrowOnAborted();
                FileSystem.Shared.DeleteFolder(videoTmpFolder);
            }
        }

        /// <summary>
        /// Removes the whole sound folder and the video intermediates, leaving the page, images,
        /// scripts and final videos.
        /// </summary>
        private void CleanTemporaryFiles()
        { 
            var removeSoundDir = mCurrentMovieFolder.AddFolder("sound");
            var removeVideoTmpDir = mVideoFolder.AddFolder("intermediate");
            
            if(removeSoundDir.DoesDirectoryExist())
                Directory.Delete(removeSoundDir.ToFileSystemPath(), true);

            if (removeVideoTmpDir.DoesDirectoryExist())
                Directory.Delete(removeVideoTmpDir.ToFileSystemPath(), true);
        }

		protected override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// Writes css/&lt;name&gt;.css sizing the host, the play overlay and the incompatibility
		/// overlay from the movie's inner size, with the host 50 px taller than the movie. E.g.
		/// 800x600 places the incompatibility message 150 px down and 160 px in.
		/// </summary>
		protected void GenerateCanvasStylesheet(Movie outmovie, IUrl outurl)
		{
			var url = (mStylesheetFolder.AddFile(mMovie.Name.Replace(" ", "-"), "css"));
			
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(@"#MimicMovieHost {
    width: " + outmovie.InnerWidth + @"px;
    height: " + (outmovie.InnerHeight + 50) + @"px;
}");
			sb.AppendLine(".playOverlayWrapper {\r\n    height: " + outmovie.InnerHeight + "px;\r\n}");
			// Centres the play button vertically, e.g. height 489 gives (489-89)/2 = 200 px, and
			// never goes below 0.
			sb.AppendLine(".playOverlay {\r\n    margin-top: " + Math.Max(0, (outmovie.InnerHeight - 89) / 2) + "px;\r\n}");
			sb.AppendLine(".incompatibleWrapper {\r\n    height: " + outmovie.InnerHeight+ "px;\r\n}");
			sb.AppendLine(".incompatibleOverlay {\r\n    margin-top: " + (Math.Max(0, outmovie.InnerHeight / 4)) + "px;\r\n    margin-left: " + (outmovie.InnerWidth * 0.2) + "px;\r\n}");


			File.WriteAllText(url.ToFileSystemPath(), sb.ToString());
		}
	}
}
