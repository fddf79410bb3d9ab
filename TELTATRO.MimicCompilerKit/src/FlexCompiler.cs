/*
 * Turns one Mimic movie into a Flex MXML application, compiles it to a SWF and writes an HTML page
 * for it. Generate picks a free .mxml name in the output temp folder, and GenerateMxml builds the
 * application, the optional embedded toolbar and the movie sound. It then walks the frames through
 * GenerateFrame, which builds backgrounds, video or animation bitmaps, sounds and one canvas per
 * shape via GenerateShape. The generators share the movie, frame, shape and composite image being
 * processed through the Current* properties, so each must be set before the methods that read it
 * run. Images, text bitmaps, cursors, sounds and video go into per-movie subfolders of the temp
 * folder and are referenced through @Embed paths relative to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.CssKit;
using TELTATRO.AppKit;
using TELTATRO.FlexSdkKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SoundKit;
using TELTATRO.SwfKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;
using TELTATRO.WindowsMediaFormatKit;

namespace TELTATRO.MimicCompilerKit
{
	/// <summary>
	/// Output compiler for Flash. mOutputTempFolder, mSkinCompiler, mOutputMovies, mProject and the
	/// composite image maps used below are not declared in this class and come from the base class
	/// chain; this class turns them into MXML and hands the result to the Flex compiler.
	/// </summary>
	public class FlexCompiler: WebBasedCompiler
	{
		/// <summary>
		/// Sets the output type to "flash"; EmbedToolbar compares OutputType with "embed" to decide
		/// whether the toolbar is forced on.
		/// </summary>
		internal FlexCompiler(MimicFile file) : base(file)
		{
			mOutputType = "flash";
		}

		/// <summary>
		/// Builds the embedded toolbar below the movie area and returns its height in pixels, so
		/// GenerateMxml can add it to the application height. A gradient Rect forms the background.
		/// The controls are then laid out left to right in a fixed order: progress slider, Pause,
		/// First, Back, Forward, Volume with its slider, then the progress label. Their order in
		/// the Buttons string does not matter. For example, with no progress bar buttonY stays 3,
		/// so 24-pixel-high buttons give 24 + 3 + 3 = 30; with the progress bar buttonY becomes 13
		/// and the height 40.
		/// </summary>
		int GenerateToolbar(XmlNode applicationCanvas,
			XmlNode settings,
			Movie movie)
		{
			Size outerSize = movie.OuterSize;

			// create TorbeTra:Canvas
			XmlNode toolbarCanvas = AddCanvas(applicationCanvas);
			// Placing the toolbar canvas at the movie's outer height puts it directly under the
			// movie canvas, which occupies 0 to OuterHeight inside the same application canvas.
			XmlNodeWrapper.SetAttribute(toolbarCanvas, "y", outerSize.Height);

			// create Group
			XmlNode group = AddChild(toolbarCanvas, "Group", Namespace.Flex4Spark);

			// create Rect
			XmlNode rect = AddChild(group, "Rect", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(rect, "width", outerSize.Width);

			// create Fill
			XmlNode fill = AddChild(rect, "fill", Namespace.Flex4Spark);

			// create LinearGradient
			XmlNode linearGradient = AddChild(fill, "LinearGradient", Namespace.Flex4Spark);
			// Rotation 90 makes the two gradient entries run vertically rather than left to right,
			// so BackgroundColor and BackgroundColorAlt blend across the toolbar's height.
			XmlNodeWrapper.SetAttribute(linearGradient, "rotation", 90);

			// create entries
			XmlNode entries = AddChild(linearGradient, "entries", Namespace.Flex4Spark);

			// to internal color
			XmlNode gradientEntry = AddChild(entries, "GradientEntry", Namespace.Flex4Spark);
			string backgroundColor = XmlNodeWrapper.GetAttributeString(settings, "BackgroundColor", null);
			Color color = Dialog.ParseColor(backgroundColor, Color.White);
			XmlNodeWrapper.SetAttribute(gradientEntry, "color", ToMxml(color));
			XmlNodeWrapper.SetAttribute(gradientEntry, "ratio", "0.0");

			gradientEntry = AddChild(entries, "GradientEntry", Namespace.Flex4Spark);
			backgroundColor = XmlNodeWrapper.GetAttributeString(settings, "BackgroundColorAlt", null);
			color = Dialog.ParseColor(backgroundColor, Color.White);
			XmlNodeWrapper.SetAttribute(gradientEntry, "color", ToMxml(color));
			XmlNodeWrapper.SetAttribute(gradientEntry, "ratio", "1.0");

			Size imageSize = Size.Empty;
			// Buttons is matched with string.Contains, not split, so a value like
			// "Pause|First|Back|Forward" enables those four and the separator plays no part. Any
			// substring hit counts, and an empty string enables nothing.
			string buttonList = XmlNodeWrapper.GetAttributeString(settings, "Buttons", "");
			int nextButtonX = 4;
			int buttonMargin = 1;
			int buttonY = 3;
			int toolbarHeightMargins = 3;
			int usedToolbarHeight;
			XmlNode buttonNode;

			// The following section adds on the different features of the toolbar
			// whatever is enabled in the buttonList settings

			// We need to know the width of the toolbar to create the rect first
			// That's why we are creating the control here first
			if (buttonList.Contains("Progress"))
			{
				// The progress slider takes a 10-pixel band at the top, so every button moves down
				// by 10 (buttonY 3 becomes 13); that is why it is created before the buttons. Its
				// y of -5 makes it straddle the toolbar's top edge, and its width spans the whole
				// movie.
				usedToolbarHeight = 10;
				buttonY += usedToolbarHeight;
				XmlNode sharedHorSlider = AddMimicChild(toolbarCanvas, "ProgressHSlider");
				XmlNodeWrapper.SetAttribute(sharedHorSlider, "x", "0");
				XmlNodeWrapper.SetAttribute(sharedHorSlider, "y", "-5");
				XmlNodeWrapper.SetAttribute(sharedHorSlider, "width", outerSize.Width);
				XmlNodeWrapper.SetAttribute(sharedHorSlider, "height", usedToolbarHeight);
			}

			// Pause is a toggle that starts selected: the unselected skins show the Play images
			// and the selected skins show the Pause images. Each button adds the margin before and
			// after itself, so neighbours sit 2 pixels apart: a 24-wide Pause at x 5 leaves the
			// next button at 5 + 24 + 1 + 1 = 31. The upSkin image size sets the button's width
			// and height.
			if (buttonList.Contains("Pause"))
			{
				nextButtonX += buttonMargin;
				buttonNode = AddChild(toolbarCanvas, "Button", Namespace.Flex4Halo);
				imageSize = GenerateToolbarButtonImage(buttonNode, "upSkin", "PlayNormal");
				GenerateToolbarButtonImage(buttonNode, "overSkin", "PlayHover");
				GenerateToolbarButtonImage(buttonNode, "downSkin", "PlayPressed");
				GenerateToolbarButtonImage(buttonNode, "selectedUpSkin", "PauseNormal");
				GenerateToolbarButtonImage(buttonNode, "selectedOverSkin", "PauseHover");
				GenerateToolbarButtonImage(buttonNode, "selectedDownSkin", "PausePressed");
				XmlNodeWrapper.SetAttribute(buttonNode, "toggle", "true");
				XmlNodeWrapper.SetAttribute(buttonNode, "selected", "true");
				XmlNodeWrapper.SetAttribute(buttonNode, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(buttonNode, "y", buttonY);
				XmlNodeWrapper.SetAttribute(buttonNode, "width", imageSize.Width);
				XmlNodeWrapper.SetAttribute(buttonNode, "height", imageSize.Height);
				XmlNodeWrapper.SetAttribute(buttonNode, "click", "MimicApplication.global.doAction('Pause');");
				nextButtonX += imageSize.Width + buttonMargin;
			}

			if (buttonList.Contains("First"))
			{
				nextButtonX += buttonMargin;
				buttonNode = AddChild(toolbarCanvas, "Button", Namespace.Flex4Halo);
				imageSize = GenerateToolbarButtonImage(buttonNode, "upSkin", "FirstNormal");
				GenerateToolbarButtonImage(buttonNode, "overSkin", "FirstHover");
				GenerateToolbarButtonImage(buttonNode, "downSkin", "FirstPressed");
				XmlNodeWrapper.SetAttribute(buttonNode, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(buttonNode, "y", buttonY);
				XmlNodeWrapper.SetAttribute(buttonNode, "width", imageSize.Width);
				XmlNodeWrapper.SetAttribute(buttonNode, "height", imageSize.Height);
				XmlNodeWrapper.SetAttribute(buttonNode, "click", "MimicApplication.global.doAction('GotoFirst');");
				nextButtonX += imageSize.Width + buttonMargin;
			}

			if (buttonList.Contains("Back"))
			{
				nextButtonX += buttonMargin;
				buttonNode = AddChild(toolbarCanvas, "Button", Namespace.Flex4Halo);
				imageSize = GenerateToolbarButtonImage(buttonNode, "upSkin", "BackNormal");
				GenerateToolbarButtonImage(buttonNode, "overSkin", "BackHover");
				GenerateToolbarButtonImage(buttonNode, "downSkin", "BackPressed");
				XmlNodeWrapper.SetAttribute(buttonNode, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(buttonNode, "y", buttonY);
				XmlNodeWrapper.SetAttribute(buttonNode, "width", imageSize.Width);
				XmlNodeWrapper.SetAttribute(buttonNode, "height", imageSize.Height);
				XmlNodeWrapper.SetAttribute(buttonNode, "click", "MimicApplication.global.doAction('GotoPrevious');");
				nextButtonX += imageSize.Width + buttonMargin;
			}

			if (buttonList.Contains("Forward"))
			{
				nextButtonX += buttonMargin;
				buttonNode = AddChild(toolbarCanvas, "Button", Namespace.Flex4Halo);
				imageSize = GenerateToolbarButtonImage(buttonNode, "upSkin", "NextNormal");
				GenerateToolbarButtonImage(buttonNode, "overSkin", "NextHover");
				GenerateToolbarButtonImage(buttonNode, "downSkin", "NextPressed");
				XmlNodeWrapper.SetAttribute(buttonNode, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(buttonNode, "y", buttonY);
				XmlNodeWrapper.SetAttribute(buttonNode, "width", imageSize.Width);
				XmlNodeWrapper.SetAttribute(buttonNode, "height", imageSize.Height);
				XmlNodeWrapper.SetAttribute(buttonNode, "click", "MimicApplication.global.doAction('GotoNext');");
				nextButtonX += imageSize.Width + buttonMargin;
			}

			// Volume is a toggle that starts selected, which shows the Volume image; in the
			// unselected state it shows Mute in every skin. The id MuteButton gives the button a
			// name in the markup.
			if (buttonList.Contains("Volume"))
			{
				nextButtonX += buttonMargin;
				buttonNode = AddChild(toolbarCanvas, "Button", Namespace.Flex4Halo);
				imageSize = GenerateToolbarButtonImage(buttonNode, "upSkin", "Mute");
				GenerateToolbarButtonImage(buttonNode, "overSkin", "Mute");
				GenerateToolbarButtonImage(buttonNode, "downSkin", "Mute");
				GenerateToolbarButtonImage(buttonNode, "selectedUpSkin", "Volume");
				GenerateToolbarButtonImage(buttonNode, "selectedOverSkin", "Volume");
				GenerateToolbarButtonImage(buttonNode, "selectedDownSkin", "Volume");
				XmlNodeWrapper.SetAttribute(buttonNode, "toggle", "true");
				XmlNodeWrapper.SetAttribute(buttonNode, "selected", "true");
				XmlNodeWrapper.SetAttribute(buttonNode, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(buttonNode, "y", buttonY);
				XmlNodeWrapper.SetAttribute(buttonNode, "width", imageSize.Width);
				XmlNodeWrapper.SetAttribute(buttonNode, "height", imageSize.Height);
				XmlNodeWrapper.SetAttribute(buttonNode, "id", "MuteButton");
				XmlNodeWrapper.SetAttribute(buttonNode, "click", "MimicApplication.global.doAction('Mute');");
				// Only the width is added here, with no trailing margin, so the 50-pixel volume
				// slider starts right at the button's right edge; the margin is added after the
				// slider instead.
				nextButtonX += imageSize.Width;

				// Add volume slider
				int hSliderWidth = 50;
				XmlNode hSlider = AddTorbeTraChild(toolbarCanvas, "VolumeHSlider");
				XmlNodeWrapper.SetAttribute(hSlider, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(hSlider, "y", buttonY);
				XmlNodeWrapper.SetAttribute(hSlider, "width", hSliderWidth);
				nextButtonX += hSliderWidth + buttonMargin;
			}

			// The progress frame label goes after every other control, which is why this second
			// Progress test comes last: nextButtonX is only final here. The label uses a fixed y
			// of 18 and does not move the buttons.
			if (buttonList.Contains("Progress"))
			{
				// Add the frame number label associated with the progress bar
				int progressLabelMargin = 5;
				int progressLabelY = 18;
				nextButtonX += progressLabelMargin;
				XmlNode label = AddChild(toolbarCanvas, "Label", Namespace.Flex4Halo);
				XmlNodeWrapper.SetAttribute(label, "x", nextButtonX);
				XmlNodeWrapper.SetAttribute(label, "y", progressLabelY);
				XmlNodeWrapper.SetAttribute(label, "text", "TEST");
			}

			// Calculate the height of the toolbar
			int toolbarHeight = imageSize.Height + buttonY + toolbarHeightMargins;
			// imageSize holds the size of the last button image loaded, or Size.Empty when no
			// button was enabled, in which case the height is just buttonY + 3. The Rect height is
			// set here rather than when the Rect was created because buttonY and the button size
			// are only known now.
			XmlNodeWrapper.SetAttribute(rect, "height", toolbarHeight);
			
			return toolbarHeight;
		}

		private Size GenerateToolbarButtonImage(XmlNode button, string skinName, string imageName)
		{
			// copy on-demand embedded skin images to a temp folder
			IUrl embeddedSkinFolder = mOutputTempFolder
				.AddFolder("EmbeddedSkin")
				.AddFolder(CurrentMovieFolderName);

			if (!embeddedSkinFolder.DoesDirectoryExist())
			{
				FileSystem.Shared.CreateDirectory(embeddedSkinFolder);
			}

			IUrl src = new Url("resources:EmbeddedSkin/" + imageName + ".png");

			IUrl dst = embeddedSkinFolder.AddFile(src.NameWithoutExtension, src.Extension);
			if (!dst.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(src, dst);
			}

			string url = string.Format("@Embed('EmbeddedSkin/{0}/{1}')",
				CurrentMovieFolderName, dst.Name);
			XmlNodeWrapper.SetAttribute(button, skinName, url);

			using(Image image = Image.FromFile(dst.ToFileSystemPath()))
			{
				return image.Size;
			}
		}

		/// <summary>
		/// Total bytes of SWF video files already closed by ConvertWmvToSwf during the current
		/// Generate call. Generate resets it to 0, and the conversion loop compares it, plus the
		/// open file, against a 200 MB ceiling.
		/// </summary>
		long VideoByteCount
		{
			get
			{
				return mVideoByteCount;
			}
			set
			{
				mVideoByteCount = value;
			}
		}

		/// <summary>
		/// When false, GenerateMxml skips every embedded skin step, so no toolbar is generated and
		/// the application height stays the movie's outer height. This class returns true; derived
		/// compilers can override it.
		/// </summary>
		protected virtual bool SupportsEmbeddedSkin
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Fixed at 60. It is used as the application frameRate and as the SwfVideoWriter frame
		/// rate, and it stands in for the video bitmap rate when the configured rate is 0.
		/// </summary>
		int FrameRate
		{
			get
			{
				return smFrameRate;
			}
		}

		/// <summary>
		/// Saved by Generate beside the MXML file as &lt;name&gt;-config.xml. The backing field is
		/// created with the compiler, so it is only null if the setter stores null.
		/// </summary>
		FlexConfigFile ConfigFile
		{
			get
			{
				return mConfigFile;
			}
			set
			{
				mConfigFile = value;
			}
		}

		Movie CurrentMovie
		{
			get
			{
				return mCurrentMovie;
			}
			set
			{
				mCurrentMovie = value;
			}
		}

		string CurrentMovieFolderName
		{
			get
			{
				return Url.ToSafeFilename(CurrentMovie.Title);
			}
		}

		MovieFrame CurrentFrame
		{
			get
			{
				return mCurrentFrame;
			}
			set
			{
				mCurrentFrame = value;
			}
		}

		/// <summary>
		/// Maps the current frame to its MimicFrameFile through mMovie.NormalFrames by FrameIndex,
		/// so CurrentFrame must be set first. The result is the key into mCompositeImageMap and
		/// mCompositeAnimationImageMap.
		/// </summary>
		MimicFrameFile CurrentFrameFile
		{
			get
			{
				return mMovie.NormalFrames[CurrentFrame.FrameIndex];
			}
		}

		/// <summary>
		/// True when any shape of the current frame has an Action, EndAction or FailureAction equal
		/// to "StartCursor"; GenerateFrame writes it as the frame's holdCursors attribute. The
		/// comparison is exact, so an action string carrying anything besides StartCursor does not
		/// count.
		/// </summary>
		bool HoldCursorsInCurrentFrame
		{
			get
			{
				string[] actionNames = new string[]{"Action", "EndAction", "FailureAction"};

				foreach (Shape shape in CurrentFrame.Shapes)
				{
					foreach (string actionName in actionNames)
					{
						string action = shape.GetSourceAttributeString(actionName, null);
						if (action == "StartCursor")
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// The frame's TimeSpanned flag, except that any InputBoxShape on the frame forces false.
		/// For example, a timed frame with one input box is written as timeSpanned false.
		/// </summary>
		bool CurrentFrameIsTimeSpanned
		{
			get
			{
				MovieFrame frame = CurrentFrame;
				bool result = frame.TimeSpanned;
				if (result)
				{
					foreach (Shape shape in frame.Shapes)
					{
						if (shape is InputBoxShape)
						{
							result = false;
							break;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Background composite image carried from frame to frame. GenerateMxml clears it before
		/// the frame loop; GenerateFrame replaces it when a frame has its own composite image and
		/// reuses it for frames marked UsePreviousBitmap.
		/// </summary>
		CompositeImage CurrentCompositeImage
		{
			get
			{
				return mCurrentCompositeImage;
			}
			set
			{
				mCurrentCompositeImage = value;
			}
		}

		Shape CurrentShape
		{
			get
			{
				return mCurrentShape;
			}
			set
			{
				mCurrentShape = value;
			}
		}

		/// <summary>
		/// True only for the "embed" output type. It makes GenerateMxml create a default
		/// EmbeddedSkin when none exists and turn the toolbar on regardless of the skin's Enable
		/// attribute.
		/// </summary>
		public bool EmbedToolbar
		{
			get
			{
				return OutputType == "embed";
			}
		}

		/// <summary>
		/// While this stays false, shadow paths get no stroke, and shadow arrows are stroked with
		/// ShadowColor at the normal LineWidth instead of the shadow line settings.
		/// </summary>
		bool ShadowLineEnabled
		{
			get
			{
				// Flash 10.1 seems to have a bug when rendering shadow lines.
				// Disable shadow lines until the bug is fixed:
				// https://bugs.adobe.com/jira/browse/FP-1670
				return false;
			}
		}

		static XmlNode AddChild(XmlNode el, string tag, string ns)
		{
			return FlexWrapper.AddChild(el, tag, ns);
		}

		static XmlNode AddTorbeTraChild(XmlNode el, string tag)
		{
			return AddChild(el, tag, Namespace.TorbeTra);
		}

		static XmlNode AddMimicChild(XmlNode el, string tag)
		{
			return AddChild(el, tag, Namespace.Mimic);
		}

		/// <summary>
		/// Creates a Halo Canvas with both scroll policies off, so content reaching past its bounds
		/// never adds scrollbars. It is used for the application, movie, toolbar, shapes, animation
		/// and video containers.
		/// </summary>
		static XmlNode AddCanvas(XmlNode el)
		{
			XmlNode canvas = AddChild(el, "Canvas", Namespace.Flex4Halo);
			XmlNodeWrapper.SetAttribute(canvas, "horizontalScrollPolicy", "off");
			XmlNodeWrapper.SetAttribute(canvas, "verticalScrollPolicy", "off");
			return canvas;
		}

		static string ToMxml(Color color)
		{
			return FlexWrapper.ToMxml(color);
		}

		static double ToMxmlAlpha(byte argbAlpha)
		{
			return FlexWrapper.ToMxmlAlpha(argbAlpha);
		}

		/// <summary>
		/// Maps a gradient background type to a LinearGradient rotation in degrees; for example,
		/// VerticalBTtoTB gives 90. Solid, and any other type not listed, throws ArgumentException,
		/// so callers test for Solid before calling.
		/// </summary>
		static double ToMxmlGradientRotation(BackgroundType backgroundType)
		{
			switch (backgroundType)
			{
				case BackgroundType.RadialULtoLR: return 315;
				case BackgroundType.VerticalTBtoBT: return 270;
				case BackgroundType.HorizontalLRtoRL: return 180;
				case BackgroundType.VerticalBTtoTB: return 90;
				case BackgroundType.RadialLRtoUL: return 45;
				case BackgroundType.HorizontalRLtoLR: return 0;
				default: throw new ArgumentException("Unsupported background type.", "backgroundType");
			}
		}

		/// <summary>
		/// Writes a fill for a Spark path or rect. Even a solid background is emitted as a
		/// LinearGradient with a single entry at ratio 0. Only non-solid types add the
		/// BackgroundColorAlt entry at ratio 1 and a rotation. Each entry's alpha comes from its
		/// own color's alpha byte.
		/// </summary>
		static void Fill(XmlNode filledElement, Style style)
		{
			XmlNode fill = AddChild(filledElement, "fill", Namespace.Flex4Spark);
			XmlNode linearGradient = AddChild(fill, "LinearGradient", Namespace.Flex4Spark);
			XmlNode entries = AddChild(linearGradient, "entries", Namespace.Flex4Spark);
			XmlNode gradientEntry = AddChild(entries, "GradientEntry", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(gradientEntry, "color", ToMxml(style.BackgroundColor));
			XmlNodeWrapper.SetAttribute(gradientEntry, "alpha", ToMxmlAlpha(style.BackgroundColor.A));
			XmlNodeWrapper.SetAttribute(gradientEntry, "ratio", "0.0");
			if (style.BackgroundType != BackgroundType.Solid)
			{
				gradientEntry = AddChild(entries, "GradientEntry", Namespace.Flex4Spark);
				XmlNodeWrapper.SetAttribute(gradientEntry, "color", ToMxml(style.BackgroundColorAlt));
				XmlNodeWrapper.SetAttribute(gradientEntry, "alpha", ToMxmlAlpha(style.BackgroundColorAlt.A));
				XmlNodeWrapper.SetAttribute(gradientEntry, "ratio", "1.0");
				double rotation = ToMxmlGradientRotation(style.BackgroundType);
				XmlNodeWrapper.SetAttribute(linearGradient, "rotation", rotation);
			}
		}

		/// <summary>
		/// Builds the whole MXML document and saves it to mxml. The order matters: the toolbar must
		/// be generated before the application height is written, because it adds to that height.
		/// Frames come last, and each appends its container to the movie canvas in frame order.
		/// </summary>
		void GenerateMxml(Movie movie, IUrl mxml)
		{
			// create empty doc
			XmlDocument mxmlDoc = new XmlDocument();
			mxmlDoc.InnerXml = "<mimic:MimicApplication" +
				" xmlns:mimic=\"" + Namespace.Mimic + "\"" +
				" xmlns:flex=\"" + Namespace.Flex4Core + "\"" +
				" />";
			XmlNode appNode = mxmlDoc.DocumentElement;

			// assign application attributes
			XmlNodeWrapper.SetAttribute(appNode, "applicationComplete", "onApplicationComplete();");
			// External interface starts enabled and is switched off again further down when the
			// embedded toolbar is generated.
			XmlNodeWrapper.SetAttribute(appNode, "enableExternalInterface", true);
			XmlNodeWrapper.SetAttribute(appNode, "frameRate", FrameRate);
			XmlNodeWrapper.SetAttribute(appNode, "width", movie.OuterWidth);
			// hack - sometimes flash player includes padding in out size
			// padding can be set at runtime using code
			XmlNodeWrapper.SetAttribute(appNode, "paddingLeft", 0);
			XmlNodeWrapper.SetAttribute(appNode, "paddingRight", 0);
			XmlNodeWrapper.SetAttribute(appNode, "paddingTop", 0);
			XmlNodeWrapper.SetAttribute(appNode, "paddingBottom", 0);

			XmlNode applicationCanvas = AddCanvas(appNode);
			// height will be set later if toolbar is on

			// add movie canvas
			XmlNode movieCanvas = AddCanvas(applicationCanvas);
			XmlNodeWrapper.SetAttribute(movieCanvas, "x", 0);
			XmlNodeWrapper.SetAttribute(movieCanvas, "y", 0);
			XmlNodeWrapper.SetAttribute(movieCanvas, "width", movie.OuterWidth);
			XmlNodeWrapper.SetAttribute(movieCanvas, "height", movie.OuterHeight);

			int sectionHeight = movie.OuterHeight;

			if (SupportsEmbeddedSkin)
			{
				// generate embedded skin toolbar height when generating a project
				// as well as when generating a temporary project
				XmlNode embeddedSkin;
				// A saved, non-temporary project never gets an embedded skin here. With no
				// project, or with a temporary one, the EmbeddedSkin child of Movie.Root is used
				// if present.
				if (Project != null && !(Project.IsTemporaryProject))
				{
					// It is not a temporary project, so don't generate an embedded skin
					embeddedSkin = null;
				} else	// it is a temporary project, so use the embedded skin property
				{
					embeddedSkin = XmlNodeWrapper.LookupChild(Movie.Root, "EmbeddedSkin");
				}

				// create a default embedded skin
				if (embeddedSkin == null && EmbedToolbar)
				{
					// Appends a default EmbeddedSkin element to Movie.Root itself, so the movie's
					// own XML is changed; list[0] is the appended element. The defaults enable
					// Pause, First, Back and Forward, but not Volume or Progress.
					CustomXmlNodeList list = XmlNodeWrapper.AppendChildren(Movie.Root,
						"<EmbeddedSkin Enable=\"true\" BackgroundColor=\"#f7f7f7\" BackgroundColorAlt=\"#c2c2c2\" Buttons=\"Pause|First|Back|Forward\" />");
					embeddedSkin = list[0];
				}

				// generate the actual embedded skin
				if (embeddedSkin != null)
				{
					// EmbedToolbar wins over the Enable attribute. Otherwise Enable must be true,
					// and a missing attribute counts as false.
					bool enableEmbeddedSkin = EmbedToolbar || XmlNodeWrapper.GetAttributeBool(embeddedSkin, "Enable", false);
					if (enableEmbeddedSkin)
					{
						XmlNodeWrapper.SetAttribute(appNode, "enableExternalInterface", false);
						// The toolbar height is added to the application height and also handed to
						// the skin compiler. That compiler must be a FlexSkinCompiler here,
						// because the as cast otherwise yields null and the assignment throws.
						int toolbarHeight = GenerateToolbar(applicationCanvas, embeddedSkin, movie);
						sectionHeight += toolbarHeight;
						(mSkinCompiler as FlexSkinCompiler).EmbeddedSkinToolbarHeight = toolbarHeight;
					}
				}
			}

			// The movie-level EndAction goes through ExtractFunction, which can turn section verbs
			// into Open with a relative path. When it resolves to nothing, neither endAction nor
			// endActionArg is written.
			string EndAction = XmlNodeWrapper.GetAttributeString(movie.Root, "EndAction", null);
			if (!string.IsNullOrEmpty(EndAction))
			{
				string arg;
				string function = ExtractFunction(EndAction, out arg);
				if (!string.IsNullOrEmpty(function))
				{
					XmlNodeWrapper.SetAttribute(appNode, "endAction", function);
					if (!string.IsNullOrEmpty(arg))
					{
						XmlNodeWrapper.SetAttribute(appNode, "endActionArg", arg);
					}
				}
			}

			ExecContext.SetStatus2("Generating movie sound...");
			SetMovieSound(appNode);

			// must set height last since it
			// may will have toolbar added to it
			XmlNodeWrapper.SetAttribute(appNode, "height", sectionHeight);

			// add frames
			SetProgress2(1, movie.Frames.Count * 2);
			// Clearing the carried composite image keeps a first frame marked UsePreviousBitmap
			// from reusing a bitmap left over from a previous movie. SetProgress2 is given 1 and
			// twice the frame count, and each frame below advances it by 2.
			CurrentCompositeImage = null;
			foreach (MovieFrame frame in movie.Frames)
			{
				// CurrentFrame is set before GenerateFrame because GenerateFrame, and everything
				// it calls, reads the frame from this property rather than from a parameter.
				CurrentFrame = frame;
				ExecContext.SetStatus2("Generating frame {0}...", frame.FrameIndex + 1);

				GenerateFrame(movieCanvas);

				IncProgress2(2);
			}

			XmlDocumentWrapper.Save(mxmlDoc, mxml);
		}

		/// <summary>
		/// Compiles the MXML into the SWF with FlexWrapper.Compile, linking the bundled
		/// resources:SWC/mimic.swc library. Progress is set to -1, -1 during the compile and back
		/// to 0, 0 afterwards.
		/// </summary>
		void GenerateSwf(IUrl mxml, IUrl swf)
		{
			SetProgress2(-1, -1);
			IUrl swc = new Url("resources:SWC/mimic.swc");
			FlexWrapper.Compile(ExecContext, mxml, swf, swc);
			SetProgress2(0, 0);
		}

		/// <summary>
		/// Collects every element named exactly "fill" below node, at any depth; once a fill
		/// matches, its own children are not searched. Building the list first lets the caller
		/// remove these nodes without changing the tree it is walking.
		/// </summary>
		static List<XmlNode> FindFills(XmlNode node)
		{
			List<XmlNode> list = new List<XmlNode>();
			foreach (XmlNode child in node)
			{
				if (child.Name == "fill")
				{
					list.Add(child);
				} else {
					list.AddRange(FindFills(child));
				}
			}
			return list;
		}

		static IEnumerable<ArrowHead> GetArrows(PolylinePolygonShape shape)
		{
			foreach (ArrowHead arrow in shape.ArrowHeads)
			{
				yield return arrow;
			}
			foreach (ArrowHead arrow in shape.ArrowTails)
			{
				yield return arrow;
			}
		}

		/// <summary>
		/// Called to generate a single shape in a Mimic movie.
		/// </summary>
		/// <param name="parent">XML parent node into which shape should be generated</param>
		/// <remarks>Mimic shapes are called Shape and are unrelated to Flex shapes</remarks>
		XmlNode GenerateShape(XmlNode parent)
		{
			Shape shape = CurrentShape;

			// Shapes that need a precompiled frame produce no MXML node; the caller ignores the
			// null.
			if (shape.NeedsPrecompiledFrame())
			{
				return null;
			}

			XmlNode shapeCanvas;
			// The type tests run in this order and the first match wins, so a shape that is an
			// instance of several listed types takes the earliest branch.
			if (shape is ButtonShape)
			{
				shapeCanvas = GenerateButtonShape(parent);
			}
			else if (shape is CursorOvalShape)
			{
				shapeCanvas = GenerateCursorOvalShape(parent);
			}
			else if (shape is ImageShape)
			{
				shapeCanvas = GenerateImageShape(parent);
			}
			else if (shape is InputBoxShape)
			{
				shapeCanvas = GenerateInputBoxShape(parent);
			}
			else if (shape is InputFailureCaptionBubbleShape)
			{
				shapeCanvas = GenerateInputResultCaptionBubbleShape(parent, "InputFailureCaptionShapeCanvas");
			}
			else if (shape is InputSuccessCaptionBubbleShape)
			{
				shapeCanvas = GenerateInputResultCaptionBubbleShape(parent, "InputSuccessCaptionShapeCanvas");
			}
			else if (shape is InputHintCaptionBubbleShape)
			{
				shapeCanvas = GenerateHintCaptionBubbleShape(parent, "InputHintCaptionShapeCanvas");
			}
			else if (shape is RolloverCaptionBubbleShape)
			{
				shapeCanvas = GenerateHintCaptionBubbleShape(parent, "HintCaptionShapeCanvas");
			}
			else if (shape is PolylinePolygonShape)
			{
				shapeCanvas = GeneratePolylineShape(parent);
			}
			else if (shape is TypingBoxShape)
			{
				shapeCanvas = GenerateTypingBoxShape(parent);
			}
			else
			{
				// Any other shape gets a plain ShapeCanvas. This branch returns early, so unlike
				// the typed branches it keeps the default clipContent.
				shapeCanvas = AddMimicChild(parent, "ShapeCanvas");
				GenerateShapeGraphic(shapeCanvas);
				SetShapeAlpha(shapeCanvas);
				GenerateShapeTextAsImage(shapeCanvas, CellState.Normal);
				SetShapeEffect(shapeCanvas);
				SetShapeClickAction(shapeCanvas);
				SetShapeHints(shapeCanvas);
				return shapeCanvas;
			}

			// clipContent false keeps shadows, arrows, cursor images and text bitmaps that reach
			// past the canvas bounds visible.
			XmlNodeWrapper.SetAttribute(shapeCanvas, "clipContent", false);
			return shapeCanvas;
		}

		/// <summary>
		/// Builds a button: the normal graphic and text, plus hover and pressed text bitmaps that
		/// start hidden, and rollover and mouse-down stroke and fill styles written as attributes.
		/// Gradient hover or pressed backgrounds also get a second color, alpha and rotation.
		/// Rich-formatted text makes the hover call throw, since GenerateShapeTextAsImage allows
		/// rich text only in the normal state.
		/// </summary>
		XmlNode GenerateButtonShape(XmlNode parent)
		{
			Shape shape = CurrentShape;
			XmlNode shapeCanvas = AddMimicChild(parent, "ButtonShapeCanvas");

			GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(shapeCanvas);
			SetShapeEffect(shapeCanvas);
			SetShapeClickAction(shapeCanvas);
			SetShapeHints(shapeCanvas);
			SetShapeSound(shapeCanvas);
			// GenerateShapeGraphic must run before the text calls: it sets the canvas x and y,
			// which GenerateShapeTextAsImage subtracts from the text bounds to place the bitmap
			// relative to the canvas.
			GenerateShapeTextAsImage(shapeCanvas, CellState.Normal);

			XmlNode textHover = GenerateShapeTextAsImage(shapeCanvas, CellState.Hover);
			if (textHover != null)
			{
				XmlNodeWrapper.SetAttribute(textHover, "visible", false);
			}

			XmlNode textPressed = GenerateShapeTextAsImage(shapeCanvas, CellState.Pressed);
			if (textHover != null)
			{
				XmlNodeWrapper.SetAttribute(textPressed, "visible", false);
			}

			XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverStrokeWeight", shape.Style.HoverLineWidth);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverStrokeColor", ToMxml(shape.Style.HoverLineColor));
			XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillColor", ToMxml(shape.Style.HoverBackgroundColor));
			XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillAlpha", ToMxmlAlpha(shape.Style.HoverBackgroundColor.A));
			if (shape.Style.HoverBackgroundType == BackgroundType.Solid)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillIsSolid", true);
			}
			else
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillIsSolid", false);
				XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillColor2", ToMxml(shape.Style.HoverBackgroundColorAlt));
				XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillAlpha2", ToMxmlAlpha(shape.Style.HoverBackgroundColorAlt.A));
				XmlNodeWrapper.SetAttribute(shapeCanvas, "rollOverFillRotation", ToMxmlGradientRotation(shape.Style.HoverBackgroundType));
			}

			XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownStrokeWeight", shape.Style.PressedLineWidth);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownStrokeColor", ToMxml(shape.Style.PressedLineColor));
			XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillColor", ToMxml(shape.Style.PressedBackgroundColor));
			XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillAlpha", ToMxmlAlpha(shape.Style.PressedBackgroundColor.A));
			if (shape.Style.PressedBackgroundType == BackgroundType.Solid)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillIsSolid", true);
			}
			else
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillIsSolid", false);
				XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillColor2", ToMxml(shape.Style.PressedBackgroundColorAlt));
				XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillAlpha2", ToMxmlAlpha(shape.Style.PressedBackgroundColorAlt.A));
				XmlNodeWrapper.SetAttribute(shapeCanvas, "mouseDownFillRotation", ToMxmlGradientRotation(shape.Style.PressedBackgroundType));
			}

			return shapeCanvas;
		}

		/// <summary>
		/// Draws the oval graphic, then embeds a cursor bitmap positioned so the cursor's hot spot
		/// lands on the oval's centre. Time-spanned cursors also get a duration, a move along the
		/// trajectory, a click sound that is on by default, and an optional end action. Rotated
		/// cursor shapes are rejected.
		/// </summary>
		XmlNode GenerateCursorOvalShape(XmlNode parent)
		{
			CursorOvalShape shape = (CursorOvalShape) CurrentShape;
			XmlNode shapeCanvas = AddMimicChild(parent, "CursorOvalShapeCanvas");

			// Alpha is set on the Graphic, not the canvas, so only the oval fades and the cursor
			// image stays fully opaque.
			XmlNode mxmlGraphic = GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(mxmlGraphic);

			string cursorName = shape.GetSourceAttributeString("Cursor", "arrow");
			IUrl dir = mOutputTempFolder.AddFolder("Cursor").AddFolder(CurrentMovieFolderName);
			if (!dir.DoesDirectoryExist())
			{
				FileSystem.Shared.CreateDirectory(dir);
			}

			IUrl src = dir.AddFile(cursorName + ".png");
			if (!src.DoesFileExist())
			{
				// The bitmap is drawn on this key color and that exact color is then made
				// transparent, so any cursor pixel that matches it also becomes transparent. The
				// file is cached per cursor name in this movie's Cursor folder.
				Color transparentColor = Color.FromArgb(255, 255, 254);
				using (Bitmap bitmap = shape.CreateCursorBitmap(transparentColor))
				{
					bitmap.MakeTransparent(transparentColor);
					bitmap.Save(src.ToFileSystemPath(), ImageFormat.Png);
				}
			}

			XmlNode image = AddChild(shapeCanvas, "Image", Namespace.Flex4Halo);
			
			string url = string.Format("@Embed('Cursor/{0}/{1}')",
				CurrentMovieFolderName, src.Name);
			XmlNodeWrapper.SetAttribute(image, "source", url);

			// Width and Height default to 48, giving a centre of 24, 24. With a hot spot at 10, 5,
			// the image sits at 14, 19, so the hot spot falls on the centre.
			double centerX = shape.GetSourceAttributeDouble("Width", 48) / 2;
			double centerY = shape.GetSourceAttributeDouble("Height", 48) / 2;
			double imageX = centerX - shape.Cursor.HotSpot.X;
			double imageY = centerY - shape.Cursor.HotSpot.Y;
			XmlNodeWrapper.SetAttribute(image, "x", imageX);
			XmlNodeWrapper.SetAttribute(image, "y", imageY);

			if (shape.SupportsRotation && shape.Rotation != 0)
			{
				throw new NotSupportedException("Rotated cursor shapes are not supported.");
			}

			if (shape.TimeSpanned)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "timeSpanned", true);
				SetShapeEffectDuration(shapeCanvas);
				SetShapeMoveEffect(shapeCanvas);
				// If any shape in shape.Shapes carries a StartCursor action, the start delay set
				// by SetShapeEffectDuration is overwritten with 0, so the cursor starts moving
				// immediately.
				if (shape.Shapes.CollectShapesWithAction("StartCursor").Count > 0)
				{
					XmlNodeWrapper.SetAttribute(shapeCanvas, "startDelay", 0);
				}

				string soundEffect = null;
				// Cursor sounds default to enabled with system:MiscSingleClick.mp3, unlike
				// SetShapeSound, where EnableSoundEffect defaults to false. A skipped sound leaves
				// no soundClass.
				bool enableSound = shape.GetStylePropertyBool("EnableSoundEffect", true);
				if (enableSound)
				{
					string source = shape.GetStyleProperty("SoundEffect", "system:MiscSingleClick.mp3");
					soundEffect = AddSound(source);
				}
				if (!string.IsNullOrEmpty(soundEffect))
				{
					XmlNodeWrapper.SetAttribute(shapeCanvas,
						"soundClass", string.Format("@Embed(source='{0}')", soundEffect));
				}

				string action = shape.GetSourceAttributeString("EndAction", null);
				if (!string.IsNullOrEmpty(action))
			{
				string arg;
				string fun = ExtractFunction(action, out arg);
				if (!string.IsNullOrEmpty(fun))
				{
					XmlNodeWrapper.SetAttribute(shapeCanvas, "endAction", fun);
					if (!string.IsNullOrEmpty(arg))
					{
						XmlNodeWrapper.SetAttribute(shapeCanvas, "endActionArg", arg);
					}
				}
			}
			}

			return shapeCanvas;
		}

		/// <summary>
		/// Rollover and input hint bubbles get the graphic, alpha, text bitmap and effect, then are
		/// forced invisible regardless of what SetShapeEffect wrote.
		/// </summary>
		XmlNode GenerateHintCaptionBubbleShape(XmlNode parent, string tag)
		{
			XmlNode shapeCanvas = AddMimicChild(parent, tag);

			GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(shapeCanvas);
			GenerateShapeTextAsImage(shapeCanvas, CellState.Normal);
			SetShapeEffect(shapeCanvas);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "visible", false);

			return shapeCanvas;
		}

		/// <summary>
		/// Embeds the shape's bitmap inside a Spark Graphic group, scaled to the shape's path
		/// bounds. The file is named by the bitmap's content hash, so identical images across
		/// frames share one file that is saved once.
		/// </summary>
		XmlNode GenerateImageShape(XmlNode parent)
		{
			ImageShape shape = CurrentShape as ImageShape;
			XmlNode shapeCanvas = AddMimicChild(parent, "ShapeCanvas");
			SetShapeAlpha(shapeCanvas);
			SetShapeClickAction(shapeCanvas);
			SetShapeHints(shapeCanvas);

			// This branch does not call GenerateShapeGraphic, so it sets the canvas x and y itself
			// before SetShapeEffect, whose move and shake effects read them.
			RectangleF bounds = shape.GetPathBounds();
			PointF shapeLocation = bounds.Location;

			XmlNode mxmlGraphic = AddChild(shapeCanvas, "Graphic", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "x", shapeLocation.X);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "y", shapeLocation.Y);
			GenerateShapeShadowGroup(mxmlGraphic, shapeLocation);

			// import movie image as embedded asset
			IUrl dir = mOutputTempFolder.AddFolder("Image").AddFolder(CurrentMovieFolderName);
			if (!dir.DoesDirectoryExist())
			{
				FileSystem.Shared.CreateDirectory(dir);
			}
			Size dstSize;
			IUrl dst;
			using (Bitmap src = CompositeImageManager.AssureMemoryImage(shape.Image as Bitmap))
			{
				dstSize = src.Size;
				dst = dir.AddFile(HashAlgorithmWrapper.ComputeHash(src) + ".png");
				if (!dst.DoesFileExist())
				{
					src.Save(dst.ToFileSystemPath(), ImageFormat.Png);
				}
			}

			// create group
			XmlNode group = AddChild(mxmlGraphic, "Group", Namespace.Flex4Spark);

			// create image
			XmlNode image = AddChild(group, "Image", Namespace.Flex4Halo);

			// set image source
			string url = string.Format("@Embed('Image/{0}/{1}')",
				CurrentMovieFolderName, dst.Name);
			XmlNodeWrapper.SetAttribute(image, "source", url);

			// Scale factors are written only for a dimension that differs: bounds of 200 by 100
			// for a 400 by 100 bitmap give scaleX 0.5 and no scaleY.
			if (bounds.Width != dstSize.Width)
			{
				XmlNodeWrapper.SetAttribute(image, "scaleX", bounds.Width / dstSize.Width);
			}
			
			if (bounds.Height != dstSize.Height)
			{
				XmlNodeWrapper.SetAttribute(image, "scaleY", bounds.Height / dstSize.Height);
			}

			// handle rotation properties
			if (shape.SupportsRotation && shape.Rotation != 0)
			{
				throw new NotSupportedException("Rotated image shapes are not supported.");
			}

			SetShapeEffect(shapeCanvas);
			SetShapeClickAction(shapeCanvas);

			return shapeCanvas;
		}

		/// <summary>
		/// Builds a text entry box. The canvas carries the correct entries, the attempt limit or
		/// the infinite flag, and the success and failure actions; a CustomTextInput child receives
		/// the typed text. GenerateShapeText throws for rich-formatted text, so input boxes with
		/// such text cannot be generated.
		/// </summary>
		XmlNode GenerateInputBoxShape(XmlNode parent)
		{
			InputBoxShape shape = CurrentShape as InputBoxShape;

			XmlNode shapeCanvas = AddMimicChild(parent, "InputBoxShapeCanvas");
			GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(shapeCanvas);
			SetShapeHints(shapeCanvas);
			SetShapeEffect(shapeCanvas);
			SetShapeSound(shapeCanvas);

			string entries = shape.GetSourceAttributeString("InputCorrectEntries", null);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "entries", entries);

			if (shape.InputAttemptInfinite)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "infiniteAttemptsAllowed", true);
			} else {
				XmlNodeWrapper.SetAttribute(shapeCanvas, "attemptsAllowed", shape.InputAttemptCount);
			}

			XmlNode textInput = GenerateShapeText(shapeCanvas, "CustomTextInput");
			XmlNodeWrapper.SetAttribute(textInput, "borderSkin", "com.torbetra.mimic.TransparentTextInputBorderSkin");
            XmlNodeWrapper.SetAttribute(textInput, "focusAlpha", 0);
			// These override the position and size GenerateShapeText took from the text bounds.
			// The input sits slightly up and left of the canvas origin, spans the defining
			// rectangle, and is 2 pixels taller.
			XmlNodeWrapper.SetAttribute(textInput, "x", -4);
			XmlNodeWrapper.SetAttribute(textInput, "y", -2);

			XmlNodeWrapper.SetAttribute(textInput, "width", shape.DefiningRectangle.Width);
			XmlNodeWrapper.SetAttribute(textInput, "height", shape.DefiningRectangle.Height + 2);

			string successAction = shape.GetSourceAttributeString("Action", null);
			if (!string.IsNullOrEmpty(successAction))
			{
				string arg;
				string function = ExtractFunction(successAction, out arg);
				if (!string.IsNullOrEmpty(function))
				{
					XmlNodeWrapper.SetAttribute(shapeCanvas, "successAction", function);
					if (!string.IsNullOrEmpty(arg))
					{
						XmlNodeWrapper.SetAttribute(shapeCanvas, "successActionArg", arg);
					}
				}
			}

			string failAction = shape.GetSourceAttributeString("FailureAction", null);
			if (!string.IsNullOrEmpty(failAction))
			{
				string arg;
				string function = ExtractFunction(failAction, out arg);
				if (!string.IsNullOrEmpty(function))
				{
					XmlNodeWrapper.SetAttribute(shapeCanvas, "failureAction", function);
					if (!string.IsNullOrEmpty(arg))
					{
						XmlNodeWrapper.SetAttribute(shapeCanvas, "failureActionArg", arg);
					}
				}
			}

			return shapeCanvas;
		}

		/// <summary>
		/// Success and failure bubbles start hidden. Each carries a display duration from
		/// ShapeTimeSpan, or 3000 when the attribute is absent, which replaces any duration
		/// SetShapeEffect wrote.
		/// </summary>
		XmlNode GenerateInputResultCaptionBubbleShape(XmlNode parent, string tag)
		{
			Shape shape = CurrentShape;

			XmlNode shapeCanvas = AddMimicChild(parent, tag);

			GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(shapeCanvas);
			GenerateShapeTextAsImage(shapeCanvas, CellState.Normal);
			SetShapeEffect(shapeCanvas);

			int duration = shape.GetSourceAttributeInt("ShapeTimeSpan", 3000);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "duration", duration);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "visible", false);

			return shapeCanvas;
		}

		/// <summary>
		/// Draws a polyline or polygon: an optional shadow stroked in ShadowColor with no fill,
		/// then the main path, each with its arrows. The main path comes from
		/// GenerateShapeMainGroup; its fills are then removed, so only the outline and the arrows
		/// show.
		/// </summary>
		XmlNode GeneratePolylineShape(XmlNode parent)
		{
			PolylinePolygonShape shape = CurrentShape as PolylinePolygonShape;
			XmlNode shapeCanvas = AddMimicChild(parent, "ShapeCanvas");

			RectangleF bounds = shape.GetPathBounds();
			PointF read = bounds.Location;
			XmlNodeWrapper.SetAttribute(shapeCanvas, "x", read.X);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "y", read.Y);

			XmlNode mxmlGraphic = AddChild(shapeCanvas, "Graphic", Namespace.Flex4Spark);

			if (shape.Style.EnableShadow)
			{
				// create group
				XmlNode shadowGroup = AddChild(mxmlGraphic, "Group", Namespace.Flex4Spark);
				XmlNodeWrapper.SetAttribute(shadowGroup, "alpha", 1 - CurrentShape.Style.ShadowTransparency);

				// compute shadow location
				PointF shadowLocation = read;
				// The shadow origin is moved by minus ShadowDX and ShadowDY, as in
				// GenerateShapeShadowGroup. GenerateArrowPath instead adds the deltas to its own
				// offsets, because it subtracts the origin itself.
				shadowLocation.X += -shape.Style.ShadowDX;
				shadowLocation.Y += -shape.Style.ShadowDY;

				// draw graph
				XmlNode shadowPath = shape.AddMxmlPath(shadowGroup, shadowLocation);

				XmlNode shadowStroke = AddChild(shadowPath, "stroke", Namespace.Flex4Spark);
				XmlNode shadowSolidStroke = AddChild(shadowStroke, "SolidColorStroke", Namespace.Flex4Spark);
				XmlNodeWrapper.SetAttribute(shadowSolidStroke, "caps", "square");
				XmlNodeWrapper.SetAttribute(shadowSolidStroke, "color", ToMxml(shape.Style.ShadowColor));
				XmlNodeWrapper.SetAttribute(shadowSolidStroke, "weight", shape.Style.LineWidth);

				foreach (ArrowHead arrow in GetArrows(shape))
				{
					GenerateArrowPath(shadowGroup, read, true, arrow);
				}
			}

			// graph the path
			XmlNode graphGroup = GenerateShapeMainGroup(mxmlGraphic, read);

			// path fill must be hidden because there can be an "Fill" in the freehand geometry
			List<XmlNode> fills = FindFills(graphGroup);
			// Fills are removed only after FindFills has collected them, so the tree is not
			// modified while it is being walked. The arrows below are added afterwards, which is
			// why their own fill elements survive.
			foreach (XmlNode fill in fills)
			{
				fill.ParentNode.RemoveChild(fill);
			}

			foreach (ArrowHead arrow in GetArrows(shape))
			{
				GenerateArrowPath(graphGroup, read, false, arrow);
			}

			SetShapeAlpha(shapeCanvas);
			SetShapeEffect(shapeCanvas);

			return shapeCanvas;
		}

		/// <summary>
		/// Typing box: a CustomText child, shifted up and left and 4 pixels taller than the
		/// defining rectangle, holds the typed text. A time-spanned shape uses its start and end
		/// times; otherwise typing runs from time 0 over the whole frame length. timeSpanned is
		/// written as true in both cases.
		/// </summary>
		XmlNode GenerateTypingBoxShape(XmlNode parent)
		{
			Shape shape = CurrentShape;

			XmlNode shapeCanvas = AddMimicChild(parent, "TypingBoxShapeCanvas");
			GenerateShapeGraphic(shapeCanvas);
			SetShapeAlpha(shapeCanvas);
			SetShapeHints(shapeCanvas);

			XmlNode shapeText = GenerateShapeText(shapeCanvas, "CustomText");
			XmlNodeWrapper.SetAttribute(shapeText, "x", -1);
			XmlNodeWrapper.SetAttribute(shapeText, "y", -4);

			XmlNodeWrapper.SetAttribute(shapeText, "width", shape.DefiningRectangle.Width);
			XmlNodeWrapper.SetAttribute(shapeText, "height", shape.DefiningRectangle.Height + 4);

			if (shape.TimeSpanned)
			{
				SetShapeEffectDuration(shapeCanvas);
			}
			else
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "startDelay", 0);
				XmlNodeWrapper.SetAttribute(shapeCanvas, "duration", shape.FrameTimeLength);
			}
			XmlNodeWrapper.SetAttribute(shapeCanvas, "timeSpanned", true);

			string typedText = shape.GetSourceAttributeString("TypedText", "");
			XmlNodeWrapper.SetAttribute(shapeCanvas, "typedText", typedText);

			return shapeCanvas;
		}

		/// <summary>
		/// Converts the style's transparency into MXML alpha; a Transparency of 0.25 gives alpha
		/// 0.75.
		/// </summary>
		void SetShapeAlpha(XmlNode mxmlNode)
		{
			XmlNodeWrapper.SetAttribute(mxmlNode, "alpha", 1 - CurrentShape.Style.Transparency);
		}

		/// <summary>
		/// Only time-spanned shapes get effects. They start hidden with a delay and duration, then
		/// receive entry and exit effect types and durations, then a move or a shake. Fade maps to
		/// "fade", and Reveal maps to a wipe by direction, where any direction other than
		/// BottomToTop, RightToLeft or TopToBottom gives "wiperight". Any other animation type
		/// gives null. LoadAnimation runs before the animations are read.
		/// </summary>
		void SetShapeEffect(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			if (!shape.TimeSpanned)
			{
				return;
			}

			XmlNodeWrapper.SetAttribute(shapeCanvas, "timeSpanned", true);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "visible", false);
			SetShapeEffectDuration(shapeCanvas);
			shape.LoadAnimation();

			if (shape.InAnimation != null)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "entryEffectDuration", shape.InAnimation.DurationMS);
				XmlNodeWrapper.SetAttribute(shapeCanvas, "entryEffectType",
					(shape.InAnimation is FadeAnimation) ? "fade" :
					(shape.InAnimation is RevealAnimation) ? (
						shape.InAnimation.Direction == "BottomToTop" ? "wipeup" :
						shape.InAnimation.Direction == "RightToLeft" ? "wipeleft" :
						shape.InAnimation.Direction == "TopToBottom" ? "wipedown" : "wiperight") :
						null);
			}

			if (shape.OutAnimation != null)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "exitEffectDuration", shape.OutAnimation.DurationMS);
				XmlNodeWrapper.SetAttribute(shapeCanvas, "exitEffectType",
					(shape.OutAnimation is FadeAnimation) ? "fade" :
					(shape.OutAnimation is RevealAnimation) ? (
						shape.OutAnimation.Direction == "BottomToTop" ? "wipeup" :
						shape.OutAnimation.Direction == "RightToLeft" ? "wipeleft" :
						shape.OutAnimation.Direction == "TopToBottom" ? "wipedown" : "wiperight") :
						null);
			}

			if (shape.Animation is MoveAnimation)
			{
				SetShapeMoveEffect(shapeCanvas);
			}
			else if (shape.Animation is ShakeAnimation)
			{
				SetShapeShakeEffect(shapeCanvas);
			}
		}

		/// <summary>
		/// Writes the move target as the canvas position plus the trajectory's displacement: x 100,
		/// y 100 with a trajectory from 10,10 to 60,30 gives xTo 150 and yTo 120. It reads x and y
		/// from the canvas, so the graphic must already have set them; a missing position reads as
		/// 0. No trajectory means no move.
		/// </summary>
		void SetShapeMoveEffect(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			if (shape.TrajectoryCurve == null)
			{
				return;
			}

			Point p1 = shape.TrajectoryCurve.Start;
			Point p2 = shape.TrajectoryCurve.End;
			double x = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "x", 0);
			double y = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "y", 0);

			XmlNodeWrapper.SetAttribute(shapeCanvas, "xTo", x + p2.X - p1.X);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "yTo", y + p2.Y - p1.Y);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "effectType", "move");
		}

		/// <summary>
		/// The caller has already checked the animation type. StartIn runs before DeltaX and DeltaY
		/// are read, and the target is the canvas position plus those deltas.
		/// </summary>
		void SetShapeShakeEffect(XmlNode shapeCanvas)
		{
			ShakeAnimation animation = CurrentShape.Animation as ShakeAnimation;
			animation.StartIn();

			double x = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "x", 0);
			double y = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "y", 0);

			XmlNodeWrapper.SetAttribute(shapeCanvas, "xTo", x + animation.DeltaX);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "yTo", y + animation.DeltaY);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "shakeDuration", animation.DurationMS);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "effectType", "shake");
		}

		/// <summary>
		/// Writes the click action only when Action resolves through ExtractFunction. An empty
		/// action, or a frame or section target that cannot be resolved, leaves the canvas without
		/// clickAction. doubleClickEnabled follows ActionOnDoubleClick, and clickActionArg is
		/// written only for a non-empty argument.
		/// </summary>
		void SetShapeClickAction(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			string action = shape.GetSourceAttributeString("Action", null);
			if (string.IsNullOrEmpty(action))
			{
				return;
			}

			string arg;
			string function = ExtractFunction(action, out arg);
			if (string.IsNullOrEmpty(function))
			{
				return;
			}

			bool doubleClick = shape.GetSourceAttributeBool("ActionOnDoubleClick", false);

			XmlNodeWrapper.SetAttribute(shapeCanvas, "doubleClickEnabled", doubleClick);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "clickAction", function);
			if (string.IsNullOrEmpty(arg))
			{
				return;
			}

			XmlNodeWrapper.SetAttribute(shapeCanvas, "clickActionArg", arg);
		}

		/// <summary>
		/// StartTime and EndTime are multiplied by the shape's FrameTimeLength and truncated to
		/// int, and the duration is the difference. With FrameTimeLength 4000, StartTime 0.25 and
		/// EndTime 0.75, the delay is 1000 and the duration 2000. The defaults of 0 and 1 span the
		/// whole frame.
		/// </summary>
		void SetShapeEffectDuration(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			double startTimeSec = shape.GetSourceAttributeDouble("StartTime", 0);
			double endTimeSec = shape.GetSourceAttributeDouble("EndTime", 1);
			int delay = (int) (startTimeSec * shape.FrameTimeLength);
			int duration = (int) (endTimeSec * shape.FrameTimeLength);

			XmlNodeWrapper.SetAttribute(shapeCanvas, "startDelay", delay);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "duration", duration - delay);
		}

		/// <summary>
		/// Writes the rollover shapes as a comma-separated list of indices. Each ChildIndex is
		/// lowered by one for every earlier shape in the collection that needs precompiling, so
		/// hints at 2 and 5 with shape 1 precompiled become "1,4". Nothing is written when there
		/// are no rollover shapes.
		/// </summary>
		void SetShapeHints(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			ShapeCollection shapes = shape.Shapes;

			// generate the hints (rollover shape index) attribute
			IList<Shape> hintShapes = shape.GetRolloverShapes();
			if (hintShapes.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < hintShapes.Count; i++)
				{
					if (i != 0)
					{
						builder.Append(',');
					}
					int childIndex = hintShapes[i].ChildIndex;
					for (int j = 0; j < hintShapes[i].ChildIndex; j++)
					{
						if (shapes[j].NeedsPrecompile())
						{
							--childIndex;
						}
					}
					builder.Append(childIndex);
				}
				XmlNodeWrapper.SetAttribute(shapeCanvas, "hints", builder.ToString());
			}
		}

		/// <summary>
		/// Positions the canvas at the top-left of the path bounds and adds a Spark Graphic with
		/// the shadow group first and the main group second, so the shadow draws underneath. Both
		/// groups draw relative to that location.
		/// </summary>
		XmlNode GenerateShapeGraphic(XmlNode shapeCanvas)
		{
			Shape shape = CurrentShape;
			RectangleF bounds = shape.GetPathBounds();
			PointF shapeLocation = bounds.Location;

			// create graphic
			XmlNodeWrapper.SetAttribute(shapeCanvas, "x", shapeLocation.X);
			XmlNodeWrapper.SetAttribute(shapeCanvas, "y", shapeLocation.Y);
			XmlNode mxmlGraphic = AddChild(shapeCanvas, "Graphic", Namespace.Flex4Spark);

			// generate shadow
			GenerateShapeShadowGroup(mxmlGraphic, shapeLocation);

			// generate main graph
			GenerateShapeMainGroup(mxmlGraphic, shapeLocation);

			return mxmlGraphic;
		}

		/// <summary>
		/// Returns null when the style has no shadow. Otherwise it adds a group whose alpha is 1
		/// minus ShadowTransparency, containing the shape path offset by ShadowDX and ShadowDY and
		/// filled with ShadowColor.
		/// </summary>
		XmlNode GenerateShapeShadowGroup(XmlNode shapeGraphic, PointF shapeLocation)
		{
			Shape shape = CurrentShape;
			if (!shape.Style.EnableShadow)
			{
				return null;
			}

			// create group
			XmlNode group = AddChild(shapeGraphic, "Group", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(group, "alpha", 1 - CurrentShape.Style.ShadowTransparency);

			// compute shadow location
			PointF shadowLocation = shapeLocation;
			shadowLocation.X += -shape.Style.ShadowDX;
			shadowLocation.Y += -shape.Style.ShadowDY;

			// draw graph
			XmlNode path = shape.AddMxmlPath(group, shadowLocation);

			// set path fill
			XmlNode fill = AddChild(path, "fill", Namespace.Flex4Spark);
			XmlNode solid = AddChild(fill, "SolidColor", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(solid, "color", ToMxml(shape.Style.ShadowColor));

			if (ShadowLineEnabled)
			{
				// set path stroke
				XmlNode lineStroke = AddChild(path, "stroke", Namespace.Flex4Spark);
				XmlNode solidLineStroke = AddChild(lineStroke, "SolidColorStroke", Namespace.Flex4Spark);
				XmlNodeWrapper.SetAttribute(solidLineStroke, "color", ToMxml(shape.Style.ShadowLineColor));
				if (shape.Style.ShadowLineWidth > 0)
				{
					XmlNodeWrapper.SetAttribute(solidLineStroke, "weight", shape.Style.ShadowLineWidth);
				} else {
					XmlNodeWrapper.SetAttribute(solidLineStroke, "alpha", 0);
				}
			}

			return group;
		}

		/// <summary>
		/// Draws the shape path relative to shapeLocation with the style's fill and a square-capped
		/// stroke in LineColor. A zero or negative LineWidth hides the stroke by setting its alpha
		/// to 0 instead of writing a weight.
		/// </summary>
		XmlNode GenerateShapeMainGroup(XmlNode shapeGraphic, PointF shapeLocation)
		{
			Shape shape = CurrentShape;

			// create group
			XmlNode group = AddChild(shapeGraphic, "Group", Namespace.Flex4Spark);

			// graph the path
			XmlNode path = shape.AddMxmlPath(group, shapeLocation);

			// set path fill
			Fill(path, shape.Style);

			// set path stroke
			XmlNode stroke = AddChild(path, "stroke", Namespace.Flex4Spark);
			XmlNode solidStroke = AddChild(stroke, "SolidColorStroke", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(solidStroke, "caps", "square");
			XmlNodeWrapper.SetAttribute(solidStroke, "color", ToMxml(shape.Style.LineColor));
			if (shape.Style.LineWidth > 0)
			{
				XmlNodeWrapper.SetAttribute(solidStroke, "weight", shape.Style.LineWidth);
			} else {
				XmlNodeWrapper.SetAttribute(solidStroke, "alpha", 0);
			}

			return group;
		}

		/// <summary>
		/// Builds one closed four-point arrow path. With Length 10, Width 8 and CenterLength 7, a
		/// head arrow is (0,0), (-10,-4), (-7,0), (-10,4), and a tail arrow is (0,0), (-3,-4),
		/// (7,0), (-3,4). The points are rotated by the slope, moved to the anchor, then written as
		/// "M x y L ... Z" rounded to 4 decimals.
		/// </summary>
		XmlNode GenerateArrowPath(XmlNode parent,
			PointF shapeLocation, bool generateShadow, ArrowHead arrow)
		{
			if (arrow.Position != ArrowPosition.Head &&
				arrow.Position != ArrowPosition.Tail)
			{
				throw new ArgumentException("arrow.Position must be either Head or Tail.", "arrow");
			}

			Style style = CurrentShape.Style;

			// compute x and y offsets
			float dx, dy;
			// The offset runs from shapeLocation to the arrow's anchor: End for a head position,
			// Start for a tail position. Shadows add ShadowDX and ShadowDY on top.
			dx = arrow.Position != ArrowPosition.Head
				? arrow.Start.X - shapeLocation.X
				: arrow.End.X - shapeLocation.X;
			dy = arrow.Position != ArrowPosition.Head
				? arrow.Start.Y - shapeLocation.Y
				: arrow.End.Y - shapeLocation.Y;
			if (generateShadow)
			{
				dx += style.ShadowDX;
				dy += style.ShadowDY;
			}

			// compute slope
			double slope;
			// The slope runs from Start to End when the arrow kind matches its position (a head at
			// the head, or a tail at the tail), and from End to Start otherwise.
			if (arrow.IsHead && arrow.Position == ArrowPosition.Head
				|| !arrow.IsHead && arrow.Position == ArrowPosition.Tail)
			{
				slope = arrow.LineSlope(arrow.Start, arrow.End);
			}
			else
			{
				slope = arrow.LineSlope(arrow.End, arrow.Start);
			}

			// compute arrow shape
			Matrix transform = new Matrix();
			// Matrix calls prepend by default, so the points are rotated about the origin first
			// and then translated by dx, dy; Rotate takes its angle in degrees.
			transform.Translate(dx, dy);
			transform.Rotate((float) slope);
			PointF[] geometry = new PointF[4];
			geometry[0] = new PointF(0, 0);
			geometry[1] = arrow.IsHead
				? new PointF((float) -arrow.Length, -arrow.Width / 2)
				: new PointF((float) (arrow.CenterLength - arrow.Length), -arrow.Width / 2);
			geometry[2] = arrow.IsHead
				? new PointF((float) -arrow.CenterLength, (float) 0)
				: new PointF((float) arrow.CenterLength, (float) 0);
			geometry[3] = arrow.IsHead
				? new PointF((float) -arrow.Length, arrow.Width / 2)
				: new PointF((float) (arrow.CenterLength - arrow.Length), arrow.Width / 2);
			transform.TransformPoints(geometry);

			// generate data string
			String data = new StringBuilder("M ")
				.Append(Value.GetStringValue(Math.Round(geometry[0].X, 4))).Append(' ')
				.Append(Value.GetStringValue(Math.Round(geometry[0].Y, 4))).Append(' ')
				.Append("L ")
				.Append(Value.GetStringValue(Math.Round(geometry[1].X, 4))).Append(' ')
				.Append(Value.GetStringValue(Math.Round(geometry[1].Y, 4))).Append(' ')
				.Append("L ")
				.Append(Value.GetStringValue(Math.Round(geometry[2].X, 4))).Append(' ')
				.Append(Value.GetStringValue(Math.Round(geometry[2].Y, 4))).Append(' ')
				.Append("L ")
				.Append(Value.GetStringValue(Math.Round(geometry[3].X, 4))).Append(' ')
				.Append(Value.GetStringValue(Math.Round(geometry[3].Y, 4))).Append(' ')
				.Append("Z")
				.ToString();

			// set stroke and brush
			float strokeWeight = generateShadow && ShadowLineEnabled
				? style.ShadowLineWidth
				: style.LineWidth;
			// The main arrow strokes with LineColor and fills with the style's Color, the same
			// color the shape text uses. A shadow arrow uses ShadowColor for both while
			// ShadowLineEnabled is false.
			Color strokeColor = !generateShadow
				? style.LineColor
				: ShadowLineEnabled
					? style.ShadowLineColor
					: style.ShadowColor;
			Color brushColor = !generateShadow
				? style.Color
				: style.ShadowColor;

			// draw arrow
			XmlNode path = XmlNodeWrapper.AddChild(parent, "Path");
			XmlNodeWrapper.SetAttribute(path, "data", data);
			XmlNode stroke = AddChild(path, "stroke", Namespace.Flex4Spark);
			XmlNode solidStroke = AddChild(stroke, "SolidColorStroke", Namespace.Flex4Spark);
			// Mitered joints with a limit of 255 keep the arrow's sharp tips instead of beveling
			// them.
			XmlNodeWrapper.SetAttribute(solidStroke, "joints", "miter");
			XmlNodeWrapper.SetAttribute(solidStroke, "miterLimit", 0xff);
			XmlNodeWrapper.SetAttribute(solidStroke, "weight", strokeWeight);
			XmlNodeWrapper.SetAttribute(solidStroke, "color", ToMxml(strokeColor));
			XmlNode fill = AddChild(path, "fill", Namespace.Flex4Spark);
			XmlNode solidFill = AddChild(fill, "SolidColor", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(solidFill, "color", ToMxml(brushColor));

			return path;
		}

		/// <summary>
		/// Renders the shape's text to a transparent PNG and embeds it as an Image in the canvas.
		/// It first asks the shape for a XAML-rendered bitmap; failing that, it draws with GDI+ on
		/// a key background color and makes that color transparent. The image is placed relative to
		/// the canvas, centred over any overflow, and turned with the shape's rotation. Returns
		/// null when the shape has no text.
		/// </summary>
		XmlNode GenerateShapeTextAsImage(XmlNode shapeCanvas, CellState state)
		{
			Shape shape = CurrentShape;
			if (string.IsNullOrEmpty(shape.Text))
			{
				return null;
			}

			// Rich text with local formatting can only be drawn in the normal state; hover or
			// pressed requests throw.
			bool hasRichFormatting = shape.HasRtf && shape.RtfHasLocalFormatting;
			if (hasRichFormatting && state != CellState.Normal)
			{
				throw new InvalidOperationException("Only normal state supports rich text");
			}

			// Text bounds are in shape coordinates; subtracting the canvas x and y written earlier
			// makes them relative to the canvas.
			RectangleF bounds = shape.TextBounds;
			double left = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "x", 0);
			double top = XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "y", 0);
			bounds.X -= (float) left;
			bounds.Y -= (float) top;

			bool skipFitting = false;

			// First try to create using the alternate XamlRenderer text bitmap, which scales at arbitrary resolutions
			Bitmap textBitmap = shape.TryCreateXamlRenderedTextBitmap(state);

			// Reached only when no XAML-rendered bitmap exists. skipFitting stays false for XAML
			// and rich-text bitmaps, which then get the vertical alignment below.
			if (textBitmap == null)
			{
				// Create GDI+ bitmap
				// establish bitmap BackColor used for MakeTransparent
				Color backColor = shape.Style.BackgroundColor;
				// A background with zero alpha cannot serve as a transparency key, so a fixed
				// opaque key color is used instead.
				if (backColor.A == 0)
				{
					backColor = Color.FromArgb(128, 128, 127);
				}

				if (hasRichFormatting)
				{
					// bitmap engine uses CustomRichTextBox for rich text
					// which supports single-bit-per-pixel text rendering
					// re-create bitmap with fitting avoidance whenever
					// specific text size is known
					Size size = new Size((int) Math.Round(bounds.Width), (int) Math.Round(bounds.Height));
					textBitmap = CustomRichTextBox.CreateBitmap(shape.Text, size, backColor);
				}
				else
				{
					// bitmap engine uses GDI+ with a Standard Default antialiasing
					// that blends anti-aliased pixels between the desired color and
					// the transparent background color, whenever the specified color
					// and transparent colors are different
					if (shape.Style.Color.ToArgb() == backColor.ToArgb())
					{
						// If the text color equals the key color, the text itself would be made
						// transparent, so a second fixed key color is used.
						backColor = Color.FromArgb(128, 127, 127);
					}

					// MoviePlayer can contain either a RichTextBox/CustomRichTextBox
					// or a Label hosting the text, so they can best fit the movie.
					// render the Mimic shape knowing a 'best-fit' will be performed
					textBitmap = shape.CreateTextBitmap(
						backColor, state,
						false, /* enableAutoScale: */
						TextRenderingHint.SingleBitPerPixelGridFit);
					// The plain GDI+ bitmap is drawn with single-bit-per-pixel grid-fit hinting,
					// so edge pixels are not blended with the key color; skipFitting leaves out
					// the vertical alignment step for this bitmap.
					skipFitting = true;
				}


				// make the bitmap back color transparent
				textBitmap.MakeTransparent(backColor);
			}

			// Moves the bitmap down for bottom or middle alignment: bounds 50 high with a 20-pixel
			// bitmap give +30 for Far and +15 for Center. Near leaves it at the top.
			if (!skipFitting)
			{
		 		// adjust text position so it is centered vertically and horizontally
                if (shape.Style.VerticalAlign == StringAlignment.Far)
                {
                    // align bottom verticaly
                    bounds.Y += bounds.Height - textBitmap.Height;
                }
                else if (shape.Style.VerticalAlign == StringAlignment.Center)
                {
                    // center vertically
                    bounds.Y += (bounds.Height - textBitmap.Height) / 2;
                }
			}

			// copy to output folder
   			IUrl dir = mOutputTempFolder.AddFolder("Text").AddFolder(CurrentMovieFolderName);
			if (!dir.DoesDirectoryExist())
			{
				FileSystem.Shared.CreateDirectory(dir);
			}
			// The file name is the bitmap's content hash, so identical text images share one file
			// that is saved once per movie folder.
			IUrl dst = dir.AddFile(HashAlgorithmWrapper.ComputeHash(textBitmap) + ".png");
			if (!dst.DoesFileExist())
			{
				textBitmap.Save(dst.ToFileSystemPath(), ImageFormat.Png);
			}

			// generate image in shape canvas;
			XmlNode image = AddChild(shapeCanvas, "Image", Namespace.Flex4Halo);
			string url = string.Format("@Embed('Text/{0}/{1}')",
				CurrentMovieFolderName, dst.Name);
			XmlNodeWrapper.SetAttribute(image, "source", url);

			// image must fit
			if (bounds.Width < textBitmap.Width) {
				// A bitmap wider or taller than the bounds is centred over them: bounds 100 wide
				// with a 120-pixel bitmap move x left by 10.
				bounds.X -= (textBitmap.Width - bounds.Width) / 2;
			}
			if (bounds.Height < textBitmap.Height) {
				bounds.Y -= (textBitmap.Height - bounds.Height) / 2;
			}

			// center image
			XmlNodeWrapper.SetAttribute(image, "x", bounds.X);
			XmlNodeWrapper.SetAttribute(image, "y", bounds.Y);

			// Flex rotates an image about its top-left corner, so x and y are moved to keep the
			// image's centre fixed. For 90 degrees with bounds at 0,0 and a size of 100 by 40, the
			// half sizes are 50 and 20, giving x = 20 + 50 = 70 and y = -50 + 20 = -30.
			if (shape.SupportsRotation && shape.Rotation != 0)
			{
				// adjust text rotation, position relative original bounds
				double rot = shape.Rotation * Math.PI / 180d;
				double left2 = bounds.X;
				double top2 = bounds.Y;
				double width2 = bounds.Width / 2d;
				double height2 = bounds.Height / 2d;
				double nr_left = left2 + height2 * Math.Sin(rot) + width2 * (1d - Math.Cos(rot));
				double nr_top = top2 - width2 * Math.Sin(rot) + height2 * (1 - Math.Cos(rot));
				XmlNodeWrapper.SetAttribute(image, "rotation", shape.Rotation);
				XmlNodeWrapper.SetAttribute(image, "x", nr_left);
				XmlNodeWrapper.SetAttribute(image, "y", nr_top);
			}

			return image;
		}

		/// <summary>
		/// Adds a live text control holding the shape's plain text, placed at the text bounds
		/// relative to the canvas and styled with color, font, size, italic, bold, underline and
		/// alignment. Rich text with local formatting throws.
		/// </summary>
		XmlNode GenerateShapeText(XmlNode shapeCanvas, string textTag)
		{
			Shape shape = CurrentShape;

			if (shape.HasRtf && shape.RtfHasLocalFormatting)
			{
				throw new InvalidOperationException("Current shape contains RTF, which is unsupported right now.");
			}

			XmlNode shapeText = AddMimicChild(shapeCanvas, textTag);

			XmlNodeWrapper.SetAttribute(shapeText, "text", shape.Text);
			float shapeMarginX = (float) XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "x", 0);
			float shapeMarginY = (float) XmlNodeWrapper.GetAttributeDouble(shapeCanvas, "y", 0);

			RectangleF bounds = shape.TextBounds;
			bounds.X -= shapeMarginX;
			bounds.Y -= shapeMarginY;
			XmlNodeWrapper.SetAttribute(shapeText, "x", bounds.X);
			XmlNodeWrapper.SetAttribute(shapeText, "y", bounds.Y);
			XmlNodeWrapper.SetAttribute(shapeText, "width", bounds.Width);
			XmlNodeWrapper.SetAttribute(shapeText, "height", bounds.Height);

			XmlNodeWrapper.SetAttribute(shapeText, "color", ToMxml(shape.Style.Color));
			XmlNodeWrapper.SetAttribute(shapeText, "fontFamily", shape.Style.FontFamily);

			// Flex font size is pt translated from px
			// while Mimic point size is px
			// Need to convert 1pt=1.2px
			string fontSizeStr = shape.Style.FontSize;
			// A trailing "pt" is stripped before parsing, so "10pt" and "10" both read as 10 and
			// become a Flex size of 12.
			if (fontSizeStr.EndsWith("pt"))
			{
				fontSizeStr = fontSizeStr.Substring(0, fontSizeStr.Length - 2);
			}
			double mimicFontSizeInPt = Value.GetDoubleValue(fontSizeStr, Double.MinValue);
			double flexFontSizeInPt = (mimicFontSizeInPt * 6.0) / 5.0;
			XmlNodeWrapper.SetAttribute(shapeText, "fontSize", flexFontSizeInPt);

			if (shape.Style.FontStyle.Equals("italic", StringComparison.InvariantCultureIgnoreCase))
			{
				XmlNodeWrapper.SetAttribute(shapeText, "fontStyle", "italic");
			}
			if (shape.Style.FontWeight.Equals("bold", StringComparison.InvariantCultureIgnoreCase))
			{
				XmlNodeWrapper.SetAttribute(shapeText, "fontWeight", "bold");
			}

			if (shape.Style.Underline)
			{
				XmlNodeWrapper.SetAttribute(shapeText, "textDecoration", "underline");
			}

			switch (shape.Style.TextAlign)
			{
				case StringAlignment.Center:
					XmlNodeWrapper.SetAttribute(shapeText, "textAlign", "center");
					break;
				case StringAlignment.Far:
					XmlNodeWrapper.SetAttribute(shapeText, "textAlign", "right");
					break;
				case StringAlignment.Near:
					XmlNodeWrapper.SetAttribute(shapeText, "textAlign", "left");
					break;
			}

			switch (shape.Style.VerticalAlign)
			{
				case StringAlignment.Center:
					XmlNodeWrapper.SetAttribute(shapeText, "verticalAlign", "middle");
					break;
				case StringAlignment.Far:
					XmlNodeWrapper.SetAttribute(shapeText, "verticalAlign", "bottom");
					break;
				case StringAlignment.Near:
					XmlNodeWrapper.SetAttribute(shapeText, "verticalAlign", "top");
					break;
			}

			return shapeText;
		}

		/// <summary>
		/// Splits an action string into a function and an argument with StringHelpers, then
		/// resolves navigation verbs to concrete targets. GotoFrame gets a frame index, and the
		/// section verbs become Open with the target output movie's path relative to the current
		/// one's folder. Failures fall through to "Invalid Action", which returns null with a null
		/// argument, and callers then write no action. Other functions pass through unchanged.
		/// </summary>
		string ExtractFunction(string str, out string arg)
		{
			string function = StringHelpers.ExtractFunction(str, out arg);

			switch (function)
			{
				// The argument is a frame link resolved through the current movie; a link that
				// resolves to frame 3 yields "GotoFrame" with "3". An empty or unknown link logs a
				// warning and clears the action.
				case "GotoFrame":
					if (!string.IsNullOrEmpty(arg))
					{
						MovieFrame nextFrame = mCurrentMovie.ResolveFrameLink(arg);
						if (nextFrame != null)
						{
							function = "GotoFrame";
							arg = nextFrame.FrameIndex.ToString();
							break;
						}
					}
					LogWarning("GotoFrame action specified an invalid frame name.");
					goto case "Invalid Action";

				// The first section's URL comes from the skin compiler's Sections list rather than
				// from mOutputMovies, and is made relative to the current output movie's folder.
				case "GotoFirstSection":
					if (mOutputMovies != null && mOutputMovies.Count > 0 &&
						mSkinCompiler.Sections != null && mSkinCompiler.Sections.Count > 0)
					{
						int current = mOutputMovies.IndexOf(mCurrentOutputMovie);
						IUrl result = mSkinCompiler.Sections[0].ToRelative(mOutputMovies[current].ToFolder());
						function = "Open";
						arg = result.ToString();
					}
					else
					{
						goto case "Invalid Action";
					}
					break;

				// Uses the position of the current output movie in the list: with three movies and
				// the current one at index 1, the target is index 2. At the last index the action
				// is cleared.
				case "GotoNextSection":
					if (mOutputMovies != null)
					{
						int current = mOutputMovies.IndexOf(mCurrentOutputMovie);
						if (current < mOutputMovies.Count - 1)
						{
							IUrl result = mOutputMovies[current + 1].ToRelative(mOutputMovies[current].ToFolder());
							function = "Open";
							arg = result.ToString();
						}
						else
						{
							goto case "Invalid Action";
						}
					}
					else
					{
						goto case "Invalid Action";
					}
					break;

				case "GotoPreviousSection":
					if (mOutputMovies != null)
					{
						int current = mOutputMovies.IndexOf(mCurrentOutputMovie);
						if (current > 0)
						{
							IUrl result = mOutputMovies[current - 1].ToRelative(mOutputMovies[current].ToFolder());
							function = "Open";
							arg = result.ToString();
						}
						else
						{
							goto case "Invalid Action";
						}
					}
					else
					{
						goto case "Invalid Action";
					}
					break;

				case "GotoLastSection":
					if (mOutputMovies != null && mOutputMovies.Count > 0)
					{
						int current = mOutputMovies.IndexOf(mCurrentOutputMovie);
						IUrl result = mOutputMovies[mOutputMovies.Count - 1].ToRelative(mOutputMovies[current].ToFolder());
						function = "Open";
						arg = result.ToString();
					}
					else
					{
						goto case "Invalid Action";
					}
					break;

				// The argument names a section in the project. That section's index among its
				// siblings is used as the index into mOutputMovies, so sections and output movies
				// must be in the same order.
				case "GotoSection":
					if (mProject != null)
					{
						XmlNode section = mProject.FindSection(arg);
						if (section != null)
						{
							int sectionIndex = XmlNodeWrapper.GetChildIndex(section);
							if (mOutputMovies != null && mOutputMovies.Count > 0 &&
								sectionIndex < mOutputMovies.Count)
							{
								int current = mOutputMovies.IndexOf(mCurrentOutputMovie);
								IUrl result = mOutputMovies[sectionIndex].ToRelative(mOutputMovies[current].ToFolder());
								function = "Open";
								arg = result.ToString();
							}
							else
							{
								goto case "Invalid Action";
							}
						}
						else
						{
							goto case "Invalid Action";
						}
					}
					else
					{
						goto case "Invalid Action";
					}
					break;

				// Reached only through goto from the cases above. Clearing both outputs tells
				// callers to write no action.
				case "Invalid Action":
					function = null;
					arg = null;
					break;
			}

			return function;
		}

		void GenerateSoundObject(XmlNode soundObjectVector, SoundObject sound)
		{
			string output = AddSound(sound.ShortPath);
			if (output == null)
			{
				return;
			}

			XmlNode soundObject = XmlNodeWrapper.AddChild(soundObjectVector, "SoundObject");
			XmlNodeWrapper.SetAttribute(soundObject, "soundClass", string.Format("@Embed(source='{0}')", output));
			XmlNodeWrapper.SetAttribute(soundObject, "startDelay", sound.StartTimeMS);
		}

		/// <summary>
		/// Turns a sound source into an embeddable MP3 under Sound/&lt;movie folder&gt; and returns
		/// its path relative to the temp folder, or null when the sound is skipped. The output name
		/// comes from the hash code of the resolved file path, so within a run the same source maps
		/// to the same file and is converted once. MP3 and WAV files are re-encoded at 44100 Hz;
		/// anything else is skipped with a warning.
		/// </summary>
		string AddSound(string source)
		{
			IUrl outputSoundDir = mOutputTempFolder
				.AddFolder("Sound")
				.AddFolder(CurrentMovieFolderName);
			if (!outputSoundDir.DoesDirectoryExist())
			{
				FileSystem.Shared.CreateDirectory(outputSoundDir);
			}

			// Sources that cannot be resolved return null without a warning. URLs with the "movie"
			// scheme are mapped to a playable file through the movie's SoundManager before the
			// existence check.
			IUrl src = MoviePlayerKit.SoundPlayer.ResolveSoundUrl(source);
			if (src == null)
			{
				return null;
			}
			else if (src.Scheme == "movie")
			{
				src = mMovie.SoundManager.GetPlayUrl(src);
			}

			// verify existance of src
			if (!src.DoesFileExist())
			{
				LogWarning("Sound effect skipped: file not found: {0}", src.ToUIString());
				return null;
			}

			string output = "sound" + src.ToFileSystemPath().GetHashCode() + ".mp3";
			IUrl dst = outputSoundDir.AddFile(output);
			string outputUrl = string.Format("Sound/{0}/{1}", CurrentMovieFolderName, dst.Name);
			if (!dst.DoesFileExist())
			{
				if (src.HasExtensionIn("mp3;wav"))
				{
					// When the codec flag is set, every MP3 or WAV source is skipped with a
					// warning naming the Flash output.
					if (SoundFile.Mp3CodecMissing)
					{
						LogWarning(SharedStrings.MP3CodecNeeded, "Flash", "http://www.vendor.example/downloads/mimiccodec.aspx");
						return null;
					}
					try
					{
						// For example, a 22050 Hz MP3 is exported at 44100 Hz. For MP3 sources the
						// output is then reloaded, and if its rate is still not 44100 the original
						// file is copied over it.
						int samplingRateHz = 44100;
						SoundFile soundFile = new SoundFile();
						soundFile.Load(src);
						soundFile.Export(dst, samplingRateHz, 10);

						if (src.HasExtensionIn("mp3"))
						{
							// verify output sample rate is what was requested
							try
							{
								soundFile.Load(dst);
								if (soundFile.SamplesPerSec != samplingRateHz)
								{
									FileSystem.Shared.TryCopyFile(src, dst);
								}
							}
							catch
							{
								// silently bury rare "SampleRateLib3_Check: MpgErrBadDecoderTable state" exception
								// happens when source mp3 was encoded using rjmp3 codec (Audacity default)
							}
						}
					}
					catch
					{
						// if SoundFile failed to convert to MP3, but file src is already MP3,
						// just copy it...
						if (src.HasExtensionIn("mp3"))
						{
							// When the export throws, an MP3 source is copied unchanged, while a
							// WAV source is skipped with a request to convert it.
							FileSystem.Shared.TryCopyFile(src, dst);
						}
						else
						{
							LogWarning("Sound skipped. Please convert sound to 44100Hz MP3 format: {0}", src.ToUIString());
							return null;
						}
					}
				}
				else
				{
					LogWarning("Sound skipped. Unknown file type: {0}", src.ToUIString());
					return null;
				}
			}
			return outputUrl;
		}

		/// <summary>
		/// Movie-level sound, read from the movie root. It is off unless EnableSoundEffect is true,
		/// and it is written to the node passed in, the application element, with an optional
		/// loopSound.
		/// </summary>
		void SetMovieSound(XmlNode movieCanvas)
		{
			bool enableSound = XmlNodeWrapper.GetAttributeBool(CurrentMovie.Root, "EnableSoundEffect", false);
			if (!enableSound)
			{
				return;
			}

			string output = AddSound(XmlNodeWrapper.GetAttributeString(CurrentMovie.Root, "SoundEffect", null));
			if (output == null)
			{
				return;
			}
			XmlNodeWrapper.SetAttribute(movieCanvas,
				"soundClass", string.Format("@Embed(source='{0}')", output));

			bool loop = XmlNodeWrapper.GetAttributeBool(CurrentMovie.Root, "LoopSoundEffect", false);
			if (loop)
			{
				XmlNodeWrapper.SetAttribute(movieCanvas, "loopSound", true);
			}
		}

		/// <summary>
		/// stopSoundsOfPreviousFrames is written before the enable check, so it applies even to
		/// frames whose own sound is turned off.
		/// </summary>
		void SetFrameSound(XmlNode frameCanvas)
		{
			if (CurrentFrame.StopPreviousSound)
			{
				XmlNodeWrapper.SetAttribute(frameCanvas, "stopSoundsOfPreviousFrames", true);
			}

			if (!CurrentFrame.EnableSoundEffect)
			{
				return;
			}

			string output = AddSound(CurrentFrame.SoundEffect);
			if (output == null)
			{
				return;
			}
			XmlNodeWrapper.SetAttribute(frameCanvas,
				"soundClass", string.Format("@Embed(source='{0}')", output));

			bool loop = XmlNodeWrapper.GetAttributeBool(CurrentFrame.Root, "LoopSoundEffect", false);
			if (loop)
			{
				XmlNodeWrapper.SetAttribute(frameCanvas, "loopSound", true);
			}
		}

		/// <summary>
		/// Shape sound comes from style properties and is off unless EnableSoundEffect is true. An
		/// empty source or a skipped sound writes nothing.
		/// </summary>
		void SetShapeSound(XmlNode shapeCanvas)
		{
			bool enableSound = CurrentShape.GetStylePropertyBool("EnableSoundEffect", false);
			if (!enableSound)
			{
				return;
			}

			string src = CurrentShape.GetStyleProperty("SoundEffect", null);
			if (string.IsNullOrEmpty(src))
			{
				return;
			}

			string output = AddSound(src);
			if (string.IsNullOrEmpty(output))
			{
				return;
			}
			XmlNodeWrapper.SetAttribute(shapeCanvas,
				"soundClass", string.Format("@Embed(source='{0}')", output));

			bool loop = CurrentShape.GetStylePropertyBool("LoopSoundEffect", false);
			if (loop)
			{
				XmlNodeWrapper.SetAttribute(shapeCanvas, "loopSound", true);
			}
		}

		/// <summary>
		/// Runs the full pipeline for one output movie: MXML, Flex config, SWF, then the HTML page.
		/// After each step it checks that the file exists; if not, it raises an exception and
		/// returns so no later step uses the missing file. Finally, the movie's SourceUrl is
		/// pointed at the generated page.
		/// </summary>
		protected override void Generate(Movie outmovie, IUrl outurl)
		{
			VideoByteCount = 0;
			CurrentMovie = outmovie;

			// generate unique mxml file
			string name = "movie";
			// Picks a free name in the temp folder, trying movie.mxml, then movie2.mxml,
			// movie3.mxml and so on, so files from earlier movies are not overwritten.
			IUrl mxml = mOutputTempFolder.AddFile(name, "mxml");
			int suffix = 2;
			while (mxml.DoesFileExist())
			{
				mxml = mOutputTempFolder.AddFile(name + suffix, "mxml");
				suffix++;
			}

			// generate mxml
			ExecContext.SetStatus2("Generating user interface markup...");
			GenerateMxml(outmovie, mxml);
			if (!mxml.DoesFileExist())
			{
				RaiseException("Failed to generate MXML file {0}", mxml.ToFileSystemPath());
				return;
			}

			// generate config
			IUrl config = mxml.ToFolder().AddFile(mxml.NameWithoutExtension + "-config", "xml");
			// The config file is named after the MXML file, for example movie2-config.xml beside
			// movie2.mxml; mxmlc uses this naming for an application's local configuration file.
			ConfigFile.SaveTo(config);
			if (!config.DoesFileExist())
			{
				RaiseException("Failed to generate Flex config file {0}", config.ToFileSystemPath());
				return;
			}

			// generate swf
			IUrl swf = outurl.ToExtension("swf");
			ExecContext.SetStatus2("Generating SWF file...");
			GenerateSwf(mxml, swf);
			if (!swf.DoesFileExist())
			{
				RaiseException("Failed to generate SWF file {0}", swf.ToFileSystemPath());
				return;
			}

			// generate page
			IUrl html = swf.ToExtension("htm");
			ExecContext.SetStatus2("Generating HTML file...");
			GenerateMoviePage(outmovie, swf, html);

			// correct outmovie source, because it doesn't contain the correct path yet
			outmovie.SourceUrl = html;
		}

		protected override void GenerateSkinPage(IUrl htm)
		{
			(mSkinCompiler as FlexSkinCompiler).GeneratePage(htm);
		}

		/// <summary>
		/// Builds one frame and returns its container, which is appended to the movie canvas. The
		/// container tag depends on content: AnimationFrameCanvas for animations output as bitmaps,
		/// MovieClipFrameCanvas for video, otherwise FrameCanvas. Inside it go, in order, the
		/// background group with fill and border, the bitmap or video canvas, sound objects and the
		/// shapes canvas, so later children draw above earlier ones. Only frame 0 starts visible.
		/// </summary>
		XmlNode GenerateFrame(XmlNode movieCanvas)
		{
			Movie movie = CurrentMovie;
			MovieFrame frame = CurrentFrame;
			MimicFrameFile frameFile = CurrentFrameFile;
			XmlNode movieClipFrameCanvas = null;

			ExecContext.SetStatus2("Generating background for frame {0}...", frame.FrameIndex + 1);

			// create frame background canvas
			XmlNode frameBackgroundCanvas = XmlDocumentWrapper.CreateElement(movieCanvas.OwnerDocument, "Group", Namespace.Flex4Spark);

			// The background group and the bitmap canvas are created detached because the
			// container they belong in is only chosen below; they are appended once it exists.
			XmlNode rect = AddChild(frameBackgroundCanvas, "Rect", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(rect, "width", CurrentMovie.OuterWidth);
			XmlNodeWrapper.SetAttribute(rect, "height", movie.OuterHeight);

			Fill(rect, frame.BackgroundShape.Style);

			// add border
			SetFrameBorder(frameBackgroundCanvas);

			// create canvas for background and animation bitmaps
			XmlNode framecanvas = XmlDocumentWrapper.CreateElement(movieCanvas.OwnerDocument, "Canvas", Namespace.Flex4Halo);
			XmlNodeWrapper.SetAttribute(framecanvas, "horizontalScrollPolicy", "off");
			XmlNodeWrapper.SetAttribute(framecanvas, "verticalScrollPolicy", "off");
			XmlNodeWrapper.SetAttribute(framecanvas, "x", movie.ImageOffset.X);
			XmlNodeWrapper.SetAttribute(framecanvas, "y", movie.ImageOffset.Y);
			XmlNodeWrapper.SetAttribute(framecanvas, "width", movie.InnerWidth);
			XmlNodeWrapper.SetAttribute(framecanvas, "height", movie.InnerHeight);

			// With OutputAnimationAsVideo set, an animated frame gets neither animation bitmaps
			// nor a composite background here.
			if (frameFile.HasAnimation)
			{
				if (!OutputAnimationAsVideo)
				{
					// each animation bitmap must be contained in a canvas so only one bitmap is visible at once
					movieClipFrameCanvas = AddMimicChild(movieCanvas, "AnimationFrameCanvas");

					SetFrameBackgroundAnimationBitmaps(framecanvas);
				}
			}
			else if (mCompositeImageMap.ContainsKey(frameFile))
			{
				// A frame with its own composite image makes it the carried image, so later frames
				// marked UsePreviousBitmap draw the same background. With nothing carried, such
				// frames get no background bitmap.
				CurrentCompositeImage = frame.CompositeImage;
				SetFrameBackgroundBitmap(framecanvas, CurrentCompositeImage);
			}
			else if (frame.UsePreviousBitmap && CurrentCompositeImage != null)
			{
				SetFrameBackgroundBitmap(framecanvas, CurrentCompositeImage);
			}

			// Only one movie-clip container is allowed per frame, so a frame with both animation
			// bitmaps and video throws InvalidOperationException.
			if (frameFile.HasVideo)
			{
				if (movieClipFrameCanvas != null)
				{
					// support only one video per frame
					throw new InvalidOperationException();
				}

				ExecContext.SetStatus2("Generating video for frame {0}...", frame.FrameIndex + 1);
				movieClipFrameCanvas = AddMimicChild(movieCanvas, "MovieClipFrameCanvas");
				SetFrameBackgroundVideo(movieClipFrameCanvas, framecanvas);
			}

			if (movieClipFrameCanvas == null)
			{
				movieClipFrameCanvas = AddMimicChild(movieCanvas, "FrameCanvas");
			}

			SetFrameSound(movieClipFrameCanvas);
			SetFrameEffect(movieClipFrameCanvas);
			XmlNodeWrapper.SetAttribute(movieClipFrameCanvas, "holdCursors", HoldCursorsInCurrentFrame);
			XmlNodeWrapper.SetAttribute(movieClipFrameCanvas, "timeSpanned", CurrentFrameIsTimeSpanned);
			XmlNodeWrapper.SetAttribute(movieClipFrameCanvas, "visible", frame.FrameIndex == 0);
			if (!frameFile.HasVideo)
			{
				// prevent movieclip from playing past the last frame
				XmlNodeWrapper.SetAttribute(movieClipFrameCanvas, "duration", frame.TimeLength);
			}
			movieClipFrameCanvas.AppendChild(frameBackgroundCanvas);
			movieClipFrameCanvas.AppendChild(framecanvas);

			// The soundObjects element is removed again when every sound was skipped, so no empty
			// list reaches the markup.
			if (frame.Sounds != null && frame.Sounds.Count > 0)
			{
				XmlNode soundObjects = XmlNodeWrapper.AddChild(movieClipFrameCanvas, "soundObjects");
				foreach (SoundObject sound in frame.Sounds)
				{
					GenerateSoundObject(soundObjects, sound);
				}
				if (soundObjects.ChildNodes.Count <= 0)
				{
					soundObjects.ParentNode.RemoveChild(soundObjects);
				}
			}

			// create frame shapes canvas
			XmlNode shapesCanvas = AddCanvas(movieClipFrameCanvas);
			// The shapes canvas uses the same offset and inner size as the bitmap canvas, so shape
			// coordinates line up with the background image; clipContent false lets shapes reach
			// past it.
			XmlNodeWrapper.SetAttribute(shapesCanvas, "x", movie.ImageOffset.X);
			XmlNodeWrapper.SetAttribute(shapesCanvas, "y", movie.ImageOffset.Y);
			XmlNodeWrapper.SetAttribute(shapesCanvas, "width", movie.InnerWidth);
			XmlNodeWrapper.SetAttribute(shapesCanvas, "height", movie.InnerHeight);
			XmlNodeWrapper.SetAttribute(shapesCanvas, "clipContent", false);
			foreach (Shape shape in frame.Shapes)
			{
				// generate each shape in the canvas
				CurrentShape = shape;
				ExecContext.SetStatus2("Generating frame {0} shape {1}...", frame.FrameIndex + 1, shape.ChildIndex + 1);
				GenerateShape(shapesCanvas);
			}

			return movieClipFrameCanvas;
		}

		/// <summary>
		/// Creates one canvas per animation image, all stacked at the same place, with only the
		/// first visible at the start. The map must hold an entry for the current frame file.
		/// </summary>
		protected void SetFrameBackgroundAnimationBitmaps(XmlNode backgroundCanvas)
		{
			IList<CompositeImage> compositeAnimationImages = mCompositeAnimationImageMap[CurrentFrameFile];

			bool visible = true;
			foreach (CompositeImage compositeAnimationImage in compositeAnimationImages)
			{
				// canvas for each animation bitmap
				XmlNode parentCanvas = AddCanvas(backgroundCanvas);
				XmlNodeWrapper.SetAttribute(parentCanvas, "visible", visible);

				// generate bitmaps for animation frame
				SetFrameBackgroundBitmap(parentCanvas, compositeAnimationImage);
				visible = false;
			}
		}

		/// <summary>
		/// Lays the composite image's parts out left to right and wraps to a new row when the next
		/// part would pass the movie's inner width. A new row starts at the height of the last part
		/// placed. With an inner width of 800 and parts of 512 by 256, they land at 0,0, then
		/// 0,256, then 0,512. Each part image is created only to read its size.
		/// </summary>
		void SetFrameBackgroundBitmap(XmlNode backgroundCanvas, CompositeImage compositeImage)
		{
			int backgroundCanvasChildX = 0;
			int backgroundCanvasChildY = 0;
			int backgroundCanvasChildHeight = 0;
			foreach (int part in compositeImage.Parts)
			{
				using (Image image = CurrentMovie.CompositeImageManager.CreatePart(part))
				{
					if ((image.Width + backgroundCanvasChildX > CurrentMovie.InnerWidth))
					{
						backgroundCanvasChildX = 0;
						backgroundCanvasChildY += backgroundCanvasChildHeight;
					}

					XmlNode backgroundImage = AddChild(backgroundCanvas, "Image", Namespace.Flex4Halo);
					string url = string.Format("@Embed('Background/{0}/{1}.{2}')",
						CurrentMovieFolderName, part, compositeImage.OutputFileExtension);
					XmlNodeWrapper.SetAttribute(backgroundImage, "source", url);
					XmlNodeWrapper.SetAttribute(backgroundImage, "x", backgroundCanvasChildX);
					XmlNodeWrapper.SetAttribute(backgroundImage, "y", backgroundCanvasChildY);

					backgroundCanvasChildX += image.Width;
					backgroundCanvasChildHeight = image.Height;
				}
			}
		}

		/// <summary>
		/// Maps the frame transition to an entry effect: Fade becomes "fade", and Slide and Push
		/// become a direction-specific name, where any direction other than RightToLeft,
		/// TopToBottom or BottomToTop means right. Other transitions write nothing.
		/// </summary>
		void SetFrameEffect(XmlNode frameCanvas)
		{
			FrameTransition transition = CurrentFrame.CreateTransition();
			string type =
				(transition is FadeFrameTransition) ? "fade" :
				(transition is SlideFrameTransition) ? (
					transition.Direction == "RightToLeft" ? "slideleft" :
					transition.Direction == "TopToBottom" ? "slidedown" :
					transition.Direction == "BottomToTop" ? "slideup" : "slideright"
				) :
				(transition is PushFrameTransition) ? (
					transition.Direction == "RightToLeft" ? "pushleft" :
					transition.Direction == "TopToBottom" ? "pushdown" :
					transition.Direction == "BottomToTop" ? "pushup" : "pushright"
				) : null;
			if (string.IsNullOrEmpty(type))
			{
				return;
			}
			XmlNodeWrapper.SetAttribute(frameCanvas, "entryEffectType", type);
			XmlNodeWrapper.SetAttribute(frameCanvas, "entryEffectDuration", transition.DurationMS);
		}

		/// <summary>
		/// Draws the frame border into the background group. The width always comes from the movie
		/// root; style and color come from the frame when it sets them and from the movie
		/// otherwise. A width of 0 or less, a missing style, "none" or an unrecognised style draws
		/// nothing.
		/// </summary>
		void SetFrameBorder(XmlNode parent)
		{
			Movie movie = CurrentMovie;
			MovieFrame frame = CurrentFrame;
			int outerWidth = movie.OuterWidth;
			int outerHeight = movie.OuterHeight;

			// get movie border width
			int borderWidth = XmlNodeWrapper.GetAttributeInt(movie.Root, "BorderWidth", 0);
			if (borderWidth <= 0)
			{
				return;
			}

			// get frame border style if defined, otherwise movie border style
			string borderStyle =
				XmlNodeWrapper.GetAttributeString(frame.Root, "Border", null) ??
				XmlNodeWrapper.GetAttributeString(movie.Root, "Border", null);
			if (string.IsNullOrEmpty(borderStyle))
			{
				return;
			}

			// get frame border color if defined, otherwise movie border color
			string borderColorStr =
				XmlNodeWrapper.GetAttributeString(frame.Root, "BorderColor", null) ??
				XmlNodeWrapper.GetAttributeString(movie.Root, "BorderColor", null);
			// An unreadable or missing color stays Color.Empty, which the drawing helpers turn
			// into black or into a default 3D palette.
			Color borderColor = Dialog.ParseColor(borderColorStr, Color.Empty);

			switch (borderStyle)
			{
				case "solid":
					SetFrameBorderSolid(parent, 0, 0, outerWidth, outerHeight, borderWidth, borderColor);
					break;
				case "dashed":
					SetFrameBorderDashed(parent, outerWidth, outerHeight, borderWidth, borderColor, 3);
					break;
				case "dotted":
					SetFrameBorderDashed(parent, outerWidth, outerHeight, borderWidth, borderColor, 1);
					break;
				case "groove":
				case "ridge":
				case "inset":
				case "outset":
					// 3D styles need at least 2 pixels to split into an outer and an inner half;
					// narrower borders are drawn solid.
					if (borderWidth >= 2)
					{
						SetFrameBorder3D(parent, outerWidth, outerHeight, borderWidth, borderColor, borderStyle);
					}
					else
					{
						// set as solid border
						SetFrameBorderSolid(parent, 0, 0, outerWidth, outerHeight, borderWidth, borderColor);
					}
					break;
				case "double":
					// Double borders draw two solid rings with a gap between them: a width of 6
					// gives rings of ceil(6 / 3) = 2 pixels, with the inner one inset by 4. Widths
					// 3 and 4 use 1-pixel rings, and narrower widths are drawn solid.
					if (borderWidth >= 3)
					{
						int borderWidth2 = borderWidth > 4 ? (int) Math.Ceiling(borderWidth / 3d) : 1;
						SetFrameBorderSolid(parent, 0, 0, outerWidth, outerHeight, borderWidth2, borderColor);
						SetFrameBorderSolid(parent,
							borderWidth - borderWidth2, borderWidth - borderWidth2,
							outerWidth - 2 * (borderWidth - borderWidth2),
							outerHeight - 2 * (borderWidth - borderWidth2),
							borderWidth2, borderColor);
					}
					else
					{
						SetFrameBorderSolid(parent, 0, 0, outerWidth, outerHeight, borderWidth, borderColor);
					}
					break;
				case "none":
					break;
			}
		}

		static void AddRect(XmlNode parent, double x, double y, double width, double height, Color color)
		{
			XmlNode rect2 = AddChild(parent, "Rect", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(rect2, "x", x);
			XmlNodeWrapper.SetAttribute(rect2, "y", y);
			XmlNodeWrapper.SetAttribute(rect2, "width", width);
			XmlNodeWrapper.SetAttribute(rect2, "height", height);
			XmlNode fill = AddChild(rect2, "fill", Namespace.Flex4Spark);
			XmlNode solidColor = AddChild(fill, "SolidColor", Namespace.Flex4Spark);
			XmlNodeWrapper.SetAttribute(solidColor, "color", ToMxml(color));
		}

		/// <summary>
		/// Draws a border ring as four non-overlapping rects, each taking one corner. A 100 by 50
		/// frame with size 2 gives left 0,0 2x48; top 2,0 98x2; right 98,2 2x48; and bottom 0,48
		/// 98x2. An empty color draws black.
		/// </summary>
		static void SetFrameBorderSolid(XmlNode parent,
			double frameLeft, double frameTop, double frameWidth, double frameHeight,
			int borderSize, Color borderColor)
		{
			if (borderColor.IsEmpty)
			{
				borderColor = Color.Black;
			}

			// draw left border
			AddRect(parent, frameLeft, frameTop, borderSize, frameHeight - borderSize, borderColor);

			// draw top border
			AddRect(parent, frameLeft + borderSize, frameTop, frameWidth - borderSize, borderSize, borderColor);

			// draw right border
			AddRect(parent, frameLeft + frameWidth - borderSize, frameTop + borderSize, borderSize, frameHeight - borderSize, borderColor);

			// draw bottom border
			AddRect(parent, frameLeft, frameTop + frameHeight - borderSize, frameWidth - borderSize, borderSize, borderColor);
		}

		/// <summary>
		/// Draws dashes along all four edges in steps of borderSize. Only every (dashAspectRatio +
		/// 1)th step starts a dash, which is borderSize * dashAspectRatio long and cut short at the
		/// edge. Size 2 with ratio 3 gives 6-pixel dashes every 8 pixels, and ratio 1 gives 2-pixel
		/// dots every 4 pixels.
		/// </summary>
		static void SetFrameBorderDashed(XmlNode parent,
			double frameWidth, double frameHeight,
			int borderSize, Color borderColor, int dashAspectRatio)
		{
			if (dashAspectRatio <= 0)
			{
				throw new ArgumentOutOfRangeException("dashAspectRatio must be a positive number");
			}

			if (borderColor.IsEmpty)
			{
				borderColor = Color.Black;
			}

			// vertical border dashes
			for (int x = 0; x * borderSize <= frameHeight; x++)
			{
				if (x % (dashAspectRatio + 1) != 0)
				{
					continue;
				}

				int y = x * borderSize;

				// draw left border dash
				double height = (y + borderSize * dashAspectRatio) > frameHeight
					? frameHeight - y
					: borderSize * dashAspectRatio;
				AddRect(parent, 0, y, borderSize, height, borderColor);

				// draw right border dash
				AddRect(parent, frameWidth-borderSize, y, borderSize, height, borderColor);
			}

			// horizontal border dashes
			for (int x = 0; x * borderSize <= frameWidth; x++)
			{
				if (x % (dashAspectRatio + 1) != 0)
				{
					continue;
				}

				int y = x * borderSize;

				// draw top border dash
				double width = (y + borderSize * dashAspectRatio) > frameWidth
					? frameWidth - y
					: borderSize * dashAspectRatio;
				AddRect(parent, y, 0, width, borderSize, borderColor);

				// draw bottom border dash
				AddRect(parent, y, frameHeight-borderSize, width, borderSize, borderColor);
			}
		}

		/// <summary>
		/// Draws a two-tone 3D border as an outer and an inner ring of four rects each. With no
		/// color, a fixed palette per style is used; otherwise the colors are the border color and
		/// three darker versions of it, darkened by 0.10, 0.15 and 0.20. Unsupported styles throw
		/// ArgumentException.
		/// </summary>
		static void SetFrameBorder3D(XmlNode parent,
			double frameWidth, double frameHeight,
			int borderSize, Color borderColor, string style)
		{
			const float f1 = 15 / 100f;
			const float f2 = 20 / 100f;
			const float f3 = 10 / 100f;

			Color topColor, topLeftColor, bottomRightColor, bottomColor;
			if (borderColor.IsEmpty)
			{
				switch (style)
				{
					case "groove":
						topColor = Color.White;
						topLeftColor = Color.DarkGray;
						bottomRightColor = Color.DarkGray;
						bottomColor = Color.White;
						break;
					case "ridge":
						topColor = Color.Gray;
						topLeftColor = Color.LightGray;
						bottomRightColor = Color.LightGray;
						bottomColor = Color.Gray;
						break;
					case "inset":
						topColor = Color.Gray;
						topLeftColor = Color.DarkGray;
						bottomRightColor = Color.LightGray;
						bottomColor = Color.White;
						break;
					case "outset":
						topColor = Color.LightGray;
						topLeftColor = Color.White;
						bottomRightColor = Color.DarkGray;
						bottomColor = Color.Gray;
						break;
					default:
						throw new ArgumentException("Unsupported border style");
				}
			}
			else
			{
				HLSColor hlsColor;

				hlsColor = new HLSColor(borderColor);
				hlsColor.Darker(f3);
				Color darkColor3 = hlsColor.ToColor();

				hlsColor = new HLSColor(borderColor);
				hlsColor.Darker(f1);
				Color darkColor = hlsColor.ToColor();

				hlsColor = new HLSColor(borderColor);
				hlsColor.Darker(f2);
				Color darkColor2 = hlsColor.ToColor();

				switch (style)
				{
					case "groove":
						topColor = borderColor;
						topLeftColor = darkColor2;
						bottomRightColor = darkColor2;
						bottomColor = borderColor;
						break;
					case "ridge":
						topColor = darkColor;
						topLeftColor = borderColor;
						bottomRightColor = borderColor;
						bottomColor = darkColor2;
						break;
					case "inset":
						topColor = darkColor;
						topLeftColor = darkColor2;
						bottomRightColor = darkColor3;
						bottomColor = borderColor;
						break;
					case "outset":
						topColor = borderColor;
						topLeftColor = darkColor3;
						bottomRightColor = darkColor;
						bottomColor = darkColor2;
						break;
					default:
						throw new ArgumentException("Unsupported border style");
				}

			}

			// The border splits into an outer part of borderSize / 2 and an inner part that takes
			// the remainder, so size 5 gives 2 outer and 3 inner pixels. The inner ring uses
			// topColor and bottomRightColor, the outer ring topLeftColor and bottomColor.
			int dstHalf = borderSize / 2;
			int srcHalf = borderSize - dstHalf;

			// bottom-right three borders
			AddRect(parent, dstHalf, dstHalf, srcHalf, frameHeight-dstHalf-borderSize, topColor); // left
			AddRect(parent, borderSize, dstHalf, frameWidth-2*borderSize, srcHalf, topColor); // top
			AddRect(parent, frameWidth-borderSize, dstHalf, srcHalf, frameHeight-2*dstHalf, bottomRightColor); // right
			AddRect(parent, dstHalf, frameHeight - borderSize, frameWidth - dstHalf - borderSize, srcHalf, bottomRightColor); // bottom

			// top-left three borders
			AddRect(parent, 0, 0, dstHalf, frameHeight - dstHalf, topLeftColor); // left
			AddRect(parent, dstHalf, 0, frameWidth - 2*dstHalf, dstHalf, topLeftColor); // top
			AddRect(parent, frameWidth - dstHalf, 0, dstHalf, frameHeight, bottomColor); // right
			AddRect(parent, 0, frameHeight - dstHalf, frameWidth - dstHalf, dstHalf, bottomColor); // bottom
		}

		/// <summary>
		/// Converts a WMV file into one or more SWF video files and returns them. Results are
		/// cached in the temp folder under Video/&lt;movie folder&gt;/&lt;wmv name&gt;/&lt;bitmap
		/// rate&gt; and reused when every cached SWF parses. Otherwise the reader's samples are
		/// written through SwfVideoWriter, which starts a new file each time one passes 60 MB.
		/// Conversion ends once no sample has arrived for 7 seconds.
		/// </summary>
		UrlList ConvertWmvToSwf(IUrl wmvUrl)
		{
			// The bitmap rate comes from the movie when a movie is being compiled and from the
			// project otherwise; a rate of 0 falls back to FrameRate further down.
			int bitmapRate = CompilingMovie
				? mMovie.FlashVideoFrameRate
				: mProject.FlashVideoFrameRate;

			IUrl tempProjectFolder = CompilingMovie ? mMovie.TempFolder : mProject.TempFolder;

			IUrl tempVideoFolder =
				tempProjectFolder.
					AddFolder("Video").
					AddFolder(CurrentMovieFolderName).
					AddFolder(wmvUrl.Name).
					AddFolder(Value.GetStringValue(bitmapRate));

			if (tempVideoFolder.DoesDirectoryExist())
			{
				UrlList list = FileSystem.Shared.CollectFiles(tempVideoFolder, "*.swf", FileTreeOperation.None);
				if (list.Count > 0)
				{
					// If any cached file fails to parse, every cached file is deleted and
					// conversion starts over in the same folder.
					bool valid = true;
					foreach (Url url in list)
					{
						valid = new SwfScanner(url).TryParse();
						if (!valid)
						{
							foreach (Url url2 in list)
							{
								FileSystem.Shared.TryDeleteFile(url2);
							}
							break;
						}
					}

					if (valid)
					{
						return list;
					}
				}
			}
			else
			{
				FileSystem.Shared.CreateDirectory(tempVideoFolder);
			}

			using (WindowsMediaReader reader = new WindowsMediaReader())
			{
				reader.Open(wmvUrl);
				Size size = Size.Empty;
				while (size.IsEmpty)
				{
					if (reader.VideoSize != null)
					{
						size = reader.VideoSize.Value;
					}
				}

				PixelFormat format = PixelFormat.Undefined;
				while (format == PixelFormat.Undefined)
				{
					if (reader.BitCount != null)
					{
						switch (reader.BitCount.Value)
						{
							case 24:
								format = PixelFormat.Format24bppRgb;
								break;
							case 32:
								format = PixelFormat.Format32bppRgb;
								break;
							default:
								throw new NotSupportedException("Unsupported video bit count.");
						}
					}
				}

				UrlList fileList = new UrlList();
				int fileName = 0;
				IUrl file = tempVideoFolder.AddFile((fileName++) + ".swf");
				fileList.Add(file.ToUrl());

				if (bitmapRate == 0)
				{
					bitmapRate = FrameRate;
				}

				SwfVideoWriter writer = new SwfVideoWriter(file, size, (byte) FrameRate, (byte) bitmapRate);
				object writerLock = new object();

				double sampleTimeMS = 0.0;
				double sampleTimeMSOffset = 0.0;
				try
				{
					int pending = 0;
					DateTime sampleReadTime = DateTime.Now;
					// Runs on the reader's threads for each sample. pending counts the callbacks
					// in progress, so the method can wait for them before closing the writer. The
					// stride is SampleSize divided by the height: a 640 by 480 24-bit sample of
					// 921,600 bytes gives 1,920. The scan pointer starts at the last row, so a
					// negative stride reads the rows bottom-up.
					SampleReadEventHandler sampleReadHandler = delegate(object sender, SampleReadEventArgs e)
					{
						Interlocked.Increment(ref pending);
						try
						{
							// video samples are stored bottom-up, so read them with a negative stride
							int stride = e.SampleSize / size.Height;
							IntPtr scan = new IntPtr(e.Sample.ToInt64() + stride * (size.Height - 1));
							using (Bitmap bitmap = new Bitmap(size.Width, size.Height, -stride, format, scan))
							{
								// The lock serializes writes with the main loop, which may dispose
								// the writer when the size limit is hit. A null writer means
								// conversion has stopped, and the sample is dropped.
								lock (writerLock)
								{
									if (writer == null)
									{
										// video is already stopped...
										return;
									}
									// Sample times come in 100-nanosecond units, so dividing by
									// 10,000 gives milliseconds: 25,000,000 becomes 2,500.
									// Subtracting the offset makes each file's timeline start at
									// 0.
									sampleTimeMS = e.SampleTime / 10000UL;
									writer.WriteSample(bitmap, sampleTimeMS - sampleTimeMSOffset);
									// When a file passes 60 MB, its length is added to
									// VideoByteCount and it is closed. The next file then starts
									// with the current sample at time 0, and sampleTimeMSOffset
									// records where that file begins.
									if (writer.Length > 60000000L /* 60 MB */)
									{
										this.VideoByteCount +=  writer.Length;
										writer.WriteEnd();
										writer = null;

										sampleTimeMSOffset = sampleTimeMS;

										file = tempVideoFolder.AddFile((fileName++) + ".swf");
										fileList.Add(file.ToUrl());

										writer = new SwfVideoWriter(file, size, (byte)FrameRate, (byte) bitmapRate);
										writer.WriteSample(bitmap, 0.0);
									}
								}
							}
							// Refreshed only after a sample was written, so samples dropped after
							// a stop do not keep the wait loop alive.
							sampleReadTime = DateTime.Now;
						}
						finally
						{
							Interlocked.Decrement(ref pending);
						}
					};
					reader.SampleRead += sampleReadHandler;

					try
					{
						// http://windowssdk.msdn.microsoft.com/en-us/library/ms703142.aspx
						// IWMReaderCallback::OnSample is called on a thread pool created by Windows Media Format runtime
						reader.Start();
						// Waits in 500 ms steps until 7 seconds pass without a new sample,
						// checking for abort each time. If the closed files plus the open one
						// exceed 200 MB, the writer is dropped, the cache folder is deleted and an
						// exception is raised.
						TimeSpan timeout = new TimeSpan(0, 0, 7);
						while (DateTime.Now - sampleReadTime < timeout)
						{
							ThrowOnAborted();

							if (VideoByteCount + writer.Length > 200000000L /* 200 MB */)
							{
								lock (writerLock)
								{
									writer.Dispose();
									writer = null;
								}
								FileSystem.Shared.DeleteFolder(tempVideoFolder);
								RaiseException("Mimic was unable to compile the Flash output due to the size of your movie and full-motion video (FMV). You can try recording your movie without FMV or use another output format.");
							}

							Thread.Sleep(500);
						}
					}
					finally
					{
						// Unsubscribing and stopping run even when the loop throws, so this
						// handler receives no further samples.
						reader.SampleRead -= sampleReadHandler;
						reader.Stop();
					}

					// OnSample callback can takes longer time than sleep interval
					// never abort video if OnSample callback is still running
					while (pending > 0)
					{
						ThrowOnAborted();
						Thread.Sleep(500);
					}
					// The last file is closed only after every pending callback has finished, so
					// no sample is written after WriteEnd.
					if (writer != null)
					{
						writer.WriteEnd();
						writer = null;
					}
				}
				catch
				{
					// On any failure, the open writer is disposed without WriteEnd and the
					// exception is rethrown.
					if (writer != null)
					{
						writer.Dispose();
						writer = null;
					}
					throw;
				}

				return fileList;
			}
		}

		/// <summary>
		/// Adds the frame's WMV video as a stack of SWFLoader elements, one per converted file,
		/// with only the first visible. The summed durations of the files become the frame's
		/// duration. Non-WMV video and empty conversions add nothing.
		/// </summary>
		void SetFrameBackgroundVideo(
			XmlNode movieClipFrameCanvas,
			XmlNode frameBackgroundCanvas)
		{
			if (!CurrentFrameFile.HasVideo)
			{
				return;
			}

			IUrl url = CurrentFrameFile.GetVideoUrl();
			if (!url.HasExtensionIn("wmv"))
			{
				return;
			}

			UrlList list = ConvertWmvToSwf(url);
			if (list == null || list.Count == 0)
			{
				return;
			}
			list.SortOnName();

			XmlNode canvas = AddCanvas(frameBackgroundCanvas);

			int duration = 0;
			bool isFirst = true;
			foreach (Url url2 in list)
			{
				SwfScanner scanner = new SwfScanner(url2);
				scanner.Parse();
				Size flvScanSize = scanner.MovieSize;
				// Info.Duration is multiplied by 1000 and truncated, so a 12.5 file adds 12500 to
				// the frame duration.
				duration += (int) (scanner.Info.Duration * 1000);

				IUrl tempVideoFolder = mOutputTempFolder.AddFolder("Video").AddFolder(CurrentMovieFolderName);
				if (!FileSystem.Shared.DoesDirectoryExist(tempVideoFolder))
				{
					FileSystem.Shared.CreateDirectory(tempVideoFolder);
				}
				// Each file is copied under a newly generated name in the movie's Video folder,
				// since every conversion numbers its own files from 0.swf.
				IUrl fileUrl = Url.GenerateTemporary(tempVideoFolder, null, "swf");
				FileSystem.Shared.CopyFile(url2, fileUrl);

				XmlNode swfLoader = AddChild(canvas, "SWFLoader", Namespace.Flex4Halo);
				XmlNodeWrapper.SetAttribute(swfLoader, "trustContent", true);
				XmlNodeWrapper.SetAttribute(swfLoader, "source", string.Format(
					"@Embed('Video/{0}/{1}')", CurrentMovieFolderName, fileUrl.Name));

				Size flvUiSize = CurrentMovie.InnerSize;
				// The loader keeps the scanned size when that size equals the movie's inner size
				// or is up to 5 pixels larger on both axes; otherwise it is stretched to the inner
				// size with the aspect ratio off. An inner size of 800 by 600 keeps a 803 by 602
				// scan but stretches a 640 by 480 one.
				if (flvUiSize.Width > flvScanSize.Width || flvUiSize.Width < flvScanSize.Width - 5
					|| flvUiSize.Height > flvScanSize.Height || flvUiSize.Height < flvScanSize.Height - 5)
				{
					XmlNodeWrapper.SetAttribute(swfLoader, "width", flvUiSize.Width);
					XmlNodeWrapper.SetAttribute(swfLoader, "height", flvUiSize.Height);
					XmlNodeWrapper.SetAttribute(swfLoader, "maintainAspectRatio", "false");
				}
				else
				{
					XmlNodeWrapper.SetAttribute(swfLoader, "width", flvScanSize.Width);
					XmlNodeWrapper.SetAttribute(swfLoader, "height", flvScanSize.Height);
				}

				// hide all SWF levels after the first SWF level
				if (!isFirst)
				{
					XmlNodeWrapper.SetAttribute(swfLoader, "visible", "false");
				}

				isFirst = false;
			}

			XmlNodeWrapper.SetAttribute(movieClipFrameCanvas, "duration", duration);
		}

		/// <summary>
		/// Per-generation state: mConfigFile exists from construction, while the current movie,
		/// frame, composite image and shape are replaced as Generate walks through the movie.
		/// </summary>
		FlexConfigFile mConfigFile = new FlexConfigFile();
		Movie mCurrentMovie;
		MovieFrame mCurrentFrame;
		CompositeImage mCurrentCompositeImage;
		Shape mCurrentShape;
		const int smFrameRate = 60;
		long mVideoByteCount;
	}
}
