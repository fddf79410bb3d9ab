/*
 * Converts a PowerPoint presentation into a mimic movie XML tree: either a new movie saved as a
 * .mimov file inside a "<name>.mimovf" folder, or a set of frames spliced into an existing movie
 * node. Convert resets state, prepares the output and temp folders, opens the presentation, and
 * hands off to ConvertSlides. ConvertSlides splits each slide into animation steps and writes one
 * Frame per step, with a background bitmap and the slide's shapes. AddShape dispatches each
 * PowerPoint shape to a type-specific builder that sets bounds, line, fill, text and animation
 * attributes. The per-run state lives in fields that Clear resets before and after every
 * conversion, and Args is locked while a run is in progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MsPowerPointInteropKit;
using TELTATRO.XmlKit;

namespace TELTATRO.PowerPointConverterKit;

public class PowerPointConverter : Controller, IPowerPointConverter
{
    /// <summary>
    /// Conversion settings. They are read through mArgs directly during a run, because the public
    /// Args accessor throws while Converting is true.
    /// </summary>
    private PowerPointConversionArgs mArgs = new PowerPointConversionArgs();
    private PptPresentation mPresentation = null;
    /// <summary>
    /// The slide being converted. Every Save*, AddFrameAttributes and master-frame helper reads it,
    /// so ConvertSlides must set it before calling them.
    /// </summary>
    private PptSlide mCurrentSlide = null;
    private IUrl mTempFolder = null;
    private IUrl mOutputFolder = null;
    private IUrl mOutputFile = null;
    private XmlNode mMimicMovie = null;
    /// <summary>
    /// Set by AddFrameAttributes for each new frame and read by AddAnimationAttributes for the
    /// shapes added to that frame, so the frame attributes must be written before its shapes.
    /// </summary>
    private int mCurrentFrameTimeSpanMS = 0;
    /// <summary>
    /// Master frame names already written into MasterFrames during this run, so each master
    /// background bitmap is exported and registered only once.
    /// </summary>
    private readonly List<string> mAddedMasterFrames = [];

    /// <summary>
    /// While true, Args can be neither read nor replaced. It is set by Convert and reset by Clear.
    /// </summary>
    private bool mConverting = false;

    internal PowerPointConverter()
    {
    }


    // public accessor that returns an appropriate instance of IPowerPointConverter based on the detected version of PowerPoint
    public static IPowerPointConverter Create()
    {
        // A major version below 12 selects this converter; any other version selects
        // OpenXmlPowerPointConverter. IsCompatibilityPackNeeded uses the same test.
        if (new PptApplication().MajorVersion < 12)
        {
            return new PowerPointConverter();
        }
        else
        { 
            return new OpenXmlPowerPointConverter();
        }
    }

    // public static methods for detecting whether PowerPoint and the compatibility pack are installed
    public static bool IsPowerPointInstalled()
    {
        return PptApplication.IsPowerPointInstalled();
    }

    public static bool IsCompatibilityPackInstalled()
    {
        return PptApplication.IsCompatibilityPackInstalled();
    }

    public static bool IsCompatibilityPackNeeded()
    {
        // Uses the same version threshold as Create, so this returns true exactly when Create
        // would pick this class rather than the OpenXml variant.
        return new PptApplication().MajorVersion < 12;
    }

    #region Private Methods

    private XmlNode AddShape(XmlNode mimicShapeCollection, PptShape pptShape, bool animate)
    {
        // Overload used by slide conversion; it leaves reveal animation enabled and lets the
        // type-specific branch decide whether to turn it off.
        return AddShape(mimicShapeCollection, pptShape, animate, true);
    }

    /// <summary>
    /// Returns null when the shape type is not handled. Callers ignore the result except for group
    /// and callout builders, which only need the node appended to the collection.
    /// </summary>
    private XmlNode AddShape(XmlNode mimicShapeCollection, PptShape pptShape, bool animate, bool enableRevealAnimation)
    {
        const int info = 2;
        const string shapeConversionStartFormat = "{0} : {1}";

        // Status messages at importance 2 show only when the Verbosity in the args is 2 or higher.
        SetStatus(info, shapeConversionStartFormat, pptShape.Name, "Starting Shape Conversion.");

        XmlNode mimicShapeNode = null;

        // Convert the shape based upon its type
        if (pptShape.Type == PptShapeType.Group)
        {
            mimicShapeNode = AddGroupShape(mimicShapeCollection, pptShape, animate);
            enableRevealAnimation = false; // don't animate the group's elements individually -- animate them as grouped
        }
        else if (pptShape.Type == PptShapeType.Picture)
        {
            mimicShapeNode = AddImageShape(mimicShapeCollection, pptShape);
        }
        else if (pptShape.Type == PptShapeType.Line)
        {
            mimicShapeNode = AddLineShape(mimicShapeCollection, pptShape);
        }
        else if (pptShape.Type == PptShapeType.Callout)
        {
            mimicShapeNode = AddCalloutShape(mimicShapeCollection, pptShape);
            // A callout is emitted as a group of text box plus pointer line, so like a group it is
            // faded in as a whole instead of revealed.
            enableRevealAnimation = false;
        }
        else if (pptShape.Type == PptShapeType.AutoShape && pptShape.AutoShapeType == PptAutoShapeType.Oval)
        {
            mimicShapeNode = AddOvalShape(mimicShapeCollection, pptShape);
        }
        else if (pptShape.Text != null)
        {
            mimicShapeNode = AddTextBoxShape(mimicShapeCollection, pptShape);
        }
        else
        {
            const int warning = 2;
            const string unknownShapeTypeFormat = "{0} : {1}";
            SetStatus(warning, unknownShapeTypeFormat, pptShape.Name, "Unknown Shape Type; Conversion Skipped.");
        }

        // Non-animated calls skip both the animation attributes and the completion message. This
        // is how shapes from earlier animation steps are redrawn statically in later frames.
        if (animate && mimicShapeNode != null)
        {
            AddAnimationAttributes(mimicShapeNode, pptShape, enableRevealAnimation);
            const string shapeConversionCompleteFormat = "{0} : {1}";
            SetStatus(info, shapeConversionCompleteFormat, pptShape.Name, "Shape Conversion Complete.");
        }

        return mimicShapeNode;
    }

    /// <summary>
    /// Virtual so a subclass can supply image bytes another way. It needs TempFolder to exist
    /// already, which Convert sets up before any slide is converted. The exported PNG is not
    /// removed here; Clear later deletes the whole temp folder.
    /// </summary>
    protected virtual byte[] GetImageData(PptShape imageShape)
    {
        IUrl tempImage = TempFolder.AddFile("temp.png");
        // GenerateUniqueUrl keeps repeated exports of "temp.png" in one run from writing over each
        // other.
        tempImage = FileSystem.Shared.GenerateUniqueUrl(tempImage);
        imageShape.Export(tempImage);
        return FileSystem.Shared.ReadBytesFromDisk(tempImage);
    }

    private XmlNode AddGroupShape(XmlNode mimicShapeCollection, PptShape pptShape, bool animate)
    {
        XmlNode mimicGroupShapeNode = mimicShapeCollection.AddChild("Shape");

        mimicGroupShapeNode.SetAttribute("Type", "Group");
        mimicGroupShapeNode.SetAttribute("LineWidth", "0"); // We don't want an allocation outline around the group

        // Each child is appended to the group node with reveal animation disabled. Children are
        // still passed the caller's animate flag, so animated children get fade animation
        // attributes of their own.
        for (int i = 0; i < pptShape.GroupItemsCount; i++)
        {
            PptShape pptGroupItemShape = pptShape.WrapGroupItem(i);
            AddShape(mimicGroupShapeNode, pptGroupItemShape, animate, false /* don't individually animate items that are part of a group */);

            ThrowOnAborted();
        }

        // Must run after all children are added, since the group's bounds are computed from the
        // children's display rectangles.
        RelativizeGroupedShapePositions(mimicGroupShapeNode);

        return mimicGroupShapeNode;
    }

    private XmlNode AddImageShape(XmlNode mimicShapeCollection, PptShape pptShape)
    {
        XmlNode mimicImageShapeNode = mimicShapeCollection.AddChild("Shape");

        mimicImageShapeNode.SetAttribute("Type", "Image");
        mimicImageShapeNode.SetAttribute("LineWidth", "0"); // We don't want an allocation outline around the image

        AddBoundsAttributes(mimicImageShapeNode, pptShape);

        // The picture is embedded inline as base64 in the node's text, not referenced as a
        // separate output file.
        byte[] imageData = GetImageData(pptShape);
        string imageDataBase64String = System.Convert.ToBase64String(imageData);

        mimicImageShapeNode.InnerText = imageDataBase64String;
        return mimicImageShapeNode;
    }

    private XmlNode AddLineShape(XmlNode mimicShapeCollection, PptShape pptShape)
    {
        XmlNode mimicLineShapeNode = mimicShapeCollection.AddChild("Shape");
        mimicLineShapeNode.SetAttribute("Type", "Polyline");

        // Endpoints are scaled per axis. For a line from (72,36) pt to (144,36) pt on a 720×540 pt
        // slide with a custom 1000×750 movie, Coordinates becomes "100,50,200,50".
        int beginX = ComputeHorizontalPixels(pptShape.LineBeginPt.X, pptShape.LineBeginPx.X);
        int endX = ComputeHorizontalPixels(pptShape.LineEndPt.X, pptShape.LineEndPx.X);
        int beginY = ComputeVerticalPixels(pptShape.LineBeginPt.Y, pptShape.LineBeginPx.Y);
        int endY = ComputeVerticalPixels(pptShape.LineEndPt.Y, pptShape.LineEndPx.Y);

        mimicLineShapeNode.SetAttribute("Coordinates", beginX + "," + beginY + "," + endX + "," + endY);

        AddLineAttributes(mimicLineShapeNode, pptShape);

        return mimicLineShapeNode;
    }

    /// <summary>
    /// Builds a group holding the callout's text rectangle and a polyline through its handle
    /// points. The group's bounds and the children's positions are then recomputed by
    /// RelativizeGroupedShapePositions.
    /// </summary>
    private XmlNode AddCalloutShape(XmlNode mimicShapeCollection, PptShape pptShape)
    {
        XmlNode mimicGroupShapeNode = mimicShapeCollection.AddChild("Shape");
        mimicGroupShapeNode.SetAttribute("Type", "Group");
        mimicGroupShapeNode.SetAttribute("LineWidth", "0"); // We don't want an allocation outline around the group

        AddTextBoxShape(mimicGroupShapeNode, pptShape);

        XmlNode mimicCalloutShapeNode = mimicGroupShapeNode.AddChild("Shape");
        mimicCalloutShapeNode.SetAttribute("Type", "Polyline");

        string coordinates = null;
        // Points are joined into one flat comma list. Handles at pixels (10,20) and (30,40) give
        // "10,20,30,40".
        for (int i = 0; i < pptShape.CalloutHandlesCount; i++)
        {
            PointF handlePoint = pptShape.GetCalloutHandlePt(i);
            Point handlePixel = pptShape.GetCalloutHandlePx(i);

            int x = ComputeHorizontalPixels(handlePoint.X, handlePixel.X);
            int y = ComputeVerticalPixels(handlePoint.Y, handlePixel.Y);
            string coordinate = Value.GetStringValue(x) + "," + Value.GetStringValue(y);

            if (coordinates == null)
            {
                coordinates = coordinate;
            }
            else
            {
                coordinates += "," + coordinate;
            }
        }

        mimicCalloutShapeNode.SetAttribute("Coordinates", coordinates);

        AddLineAttributes(mimicCalloutShapeNode, pptShape);

        RelativizeGroupedShapePositions(mimicGroupShapeNode);

        return mimicGroupShapeNode;
    }

    private XmlNode AddOvalShape(XmlNode mimicShapeCollection, PptShape pptShape)
    {
        // An oval reuses the rectangle attribute set (bounds, line, fill, text and font) and
        // differs only in its Type.
        XmlNode mimicRectangleShapeNode = mimicShapeCollection.AddChild("Shape");
        mimicRectangleShapeNode.SetAttribute("Type", "Oval");

        AddRectangleAttributes(mimicRectangleShapeNode, pptShape);

        return mimicRectangleShapeNode;
    }

    /// <summary>
    /// Used both for text-bearing shapes and for the text part of callouts. A rectangle also
    /// receives fill, line and text attributes through AddRectangleAttributes.
    /// </summary>
    private XmlNode AddTextBoxShape(XmlNode mimicShapeCollection, PptShape pptShape)
    {
        XmlNode mimicRectangleShapeNode = mimicShapeCollection.AddChild("Shape");
        mimicRectangleShapeNode.SetAttribute("Type", "Rectangle");

        AddRectangleAttributes(mimicRectangleShapeNode, pptShape);

        return mimicRectangleShapeNode;
    }

    private void AddAnimationAttributes(XmlNode mimicShapeNode, PptShape pptShape, bool enableRevealAnimation)
    {
        // Shapes without an animation get no StartTime, EndTime or InAnimation attributes, even
        // when AddShape was asked to animate.
        if (!pptShape.HasAnimation)
        { 
            return;
        }

        const double durationMilliseconds = 500.0;

        // On-time shapes are staggered by 500 ms per earlier step, divided by the frame's span.
        // For AnimationOrder 3 in a 10000 ms frame, the start is 500×2/10000 = 0.1, against an
        // EndTime of 1. Other advance modes start at 0, because each click step gets its own
        // frame.
        double startTimeMilliseconds = pptShape.AdvanceMode == PptAdvanceMode.OnTime ? durationMilliseconds * (pptShape.AnimationOrder - 1) / CurrentFrameTimeSpanMS : 0;

        string startTimeString = Value.GetStringValue(startTimeMilliseconds);
        string durationString = Value.GetStringValue(durationMilliseconds / 1000.0);
        string fadeAnimation = "Fade(Duration=" + durationString + ")";

        // The entry effect picks a reveal direction. When reveal is disabled, as for groups and
        // callouts, the effect becomes a fade. Effects not listed still get start and end times
        // but no InAnimation.
        switch (pptShape.EntryEffect)
        {
            case PptEffect.BlindsVertical:
            case PptEffect.DropDown:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                mimicShapeNode.SetAttribute("InAnimation", enableRevealAnimation ? "Reveal(Direction=TopToBottom;Duration=" + durationString + ")" : fadeAnimation);
                break;
            case PptEffect.CheckerboardAcross:
            case PptEffect.RandomBars:
            case PptEffect.Zoom:
            case PptEffect.FlyLeft:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                mimicShapeNode.SetAttribute("InAnimation", enableRevealAnimation ? "Reveal(Direction=RightToLeft;Duration=" + durationString + ")" : fadeAnimation);
                break;
            case PptEffect.CheckerboardDown:
            case PptEffect.RandomDots:
            case PptEffect.Sqaures:
            case PptEffect.PeekIn:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                mimicShapeNode.SetAttribute("InAnimation", enableRevealAnimation ? "Reveal(Direction=LeftToRight;Duration=" + durationString + ")" : fadeAnimation);
                break;
            case PptEffect.Unravel:
            case PptEffect.FlyUp:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                mimicShapeNode.SetAttribute("InAnimation", enableRevealAnimation ? "Reveal(Direction=BottomToTop;Duration=" + durationString + ")" : fadeAnimation);
                break;
            case PptEffect.Fade:
            case PptEffect.Dissolve:
            case PptEffect.BoxIn:
            case PptEffect.BoxOut:
            case PptEffect.Circle:
            case PptEffect.Diamond:
            case PptEffect.Expand:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                mimicShapeNode.SetAttribute("InAnimation", fadeAnimation);
                break;
            default:
                mimicShapeNode.SetAttribute("StartTime", startTimeString);
                mimicShapeNode.SetAttribute("EndTime", "1");
                break;
        }
    }

    private void AddLineAttributes(XmlNode lineShapeNode, PptShape pptShape)
    {
        // An outline is written only when the line is visible and not fully transparent
        // (transparency below 1). Otherwise LineWidth 0 suppresses the outline.
        if (pptShape.LineVisible && pptShape.LineTransparency < 1)
        {
            lineShapeNode.SetAttribute("LineWidth", pptShape.LineWeightPx);
            string lineColor = Dialog.FormatColor(pptShape.LineForeColor);
            lineShapeNode.SetAttribute("LineColor", lineColor);
        }
        else
        {
            lineShapeNode.SetAttribute("LineWidth", 0);
        }
    }

    private void AddBoundsAttributes(XmlNode shapeNode, PptShape pptShape)
    {
        // Each value uses PowerPoint's pixel figure unless a custom movie size was requested; in
        // that case the point value is rescaled to the requested size.
        int x = ComputeHorizontalPixels(pptShape.LeftPt, pptShape.LeftPx);
        int width = ComputeHorizontalPixels(pptShape.WidthPt, pptShape.WidthPx);
        int y = ComputeVerticalPixels(pptShape.TopPt, pptShape.TopPx);
        int height = ComputeVerticalPixels(pptShape.HeightPt, pptShape.HeightPx);

        shapeNode.SetAttribute("X", x);
        shapeNode.SetAttribute("Y", y);
        shapeNode.SetAttribute("Width", width);
        shapeNode.SetAttribute("Height", height);
    }

    private void AddRectangleAttributes(XmlNode rectangleShapeNode, PptShape pptShape)
    {
        AddBoundsAttributes(rectangleShapeNode, pptShape);
        AddLineAttributes(rectangleShapeNode, pptShape);

        // Fill follows the same rule as lines: it needs visible and transparency below 1.
        // Transparency is copied through unchanged.
        if (pptShape.FillVisible && pptShape.FillTransparency < 1)
        {
            rectangleShapeNode.SetAttribute("BackgroundColor", Dialog.FormatColor(pptShape.FillForeColor));
            rectangleShapeNode.SetAttribute("Transparency", pptShape.FillTransparency);
            rectangleShapeNode.SetAttribute("BackgroundType", "Solid");
        }

        PptTextRange textRange = pptShape.TextFrame.TextRange;

        string rtf = textRange.GetRtf();
        // Cuts off anything after the last closing brace of the RTF. If there is no brace,
        // LastIndexOf returns -1 and the string becomes empty.
        rtf = rtf.Substring(0, rtf.LastIndexOf('}') + 1);

        bool hasLocalFormatting = new RtfParser().HasLocalFormatting(rtf);
        // Rich text is kept only when the parser reports local formatting; otherwise plain text is
        // stored and the shape-level font attributes below apply to all of it.
        rectangleShapeNode.InnerText = (hasLocalFormatting ? rtf : textRange.Text).ToValidXmlCharacters();

        string fontFamily = textRange.FontNameAscii;
        rectangleShapeNode.SetAttribute("FontFamily", fontFamily);

        // A font size of zero or less, such as a mixed size across the range, leaves FontSize
        // unset instead of writing "0pt".
        if (textRange.FontSize > 0)
        {
            string fontSize = Value.GetStringValue(textRange.FontSize) + "pt";
            rectangleShapeNode.SetAttribute("FontSize", fontSize);
        }

        string color = Dialog.FormatColor(textRange.Color);
        rectangleShapeNode.SetAttribute("Color", color);

        // Only a value equal to true sets bold, italic or underline; any other value leaves the
        // attribute absent.
        if (textRange.Bold == true)
        { 
            rectangleShapeNode.SetAttribute("FontWeight", "Bold");
        }

        if (textRange.Italic == true)
        {
            rectangleShapeNode.SetAttribute("FontStyle", "Italic");
        }

        if (textRange.Underline == true)
        {
            rectangleShapeNode.SetAttribute("Underline", true);
        }
    }

    private void RelativizeGroupedShapePositions(XmlNode mimicGroupShapeNode)
    {
        // Null means the group has no child shapes. In that case the group keeps no bounds, and
        // its children, if any, are left as they are.
        Rectangle? groupBounds = GetBounds(mimicGroupShapeNode);
        if (groupBounds == null)
        {
            return;
        }

        Rectangle bounds = (Rectangle) groupBounds;
        mimicGroupShapeNode.SetAttribute("X", bounds.X);
        mimicGroupShapeNode.SetAttribute("Y", bounds.Y);
        mimicGroupShapeNode.SetAttribute("Width", bounds.Width);
        mimicGroupShapeNode.SetAttribute("Height", bounds.Height);

        // After the group takes the union rectangle as its own bounds, each child is passed to
        // Shape.RelativizePosition with the origin and the group's top-left corner as the two
        // reference points.
        foreach (XmlNode groupChild in mimicGroupShapeNode.ChildNodes)
        { 
            Shape.RelativizePosition(groupChild, Point.Empty, bounds.Location);
        }
    }

    /// <summary>
    /// Returns the union of the children's display rectangles. Children at (10,20,30×40) and
    /// (50,5,10×10) give left 10, top 5, right 60, bottom 60, so the result is (10,5,50×55).
    /// </summary>
    private Rectangle? GetBounds(XmlNode mimicShapeCollection)
    {
        int left = int.MaxValue;
        int top = int.MaxValue;
        int right = int.MinValue;
        int bottom = int.MinValue;

        foreach (XmlNode mimicShapeNode in mimicShapeCollection.ChildNodes)
        {
            // A temporary Shape is built from each XML node and disposed right after. Init1 is
            // called before GetDisplayRect is read.
            using (Shape shape = Shape.CreateShape(mimicShapeNode))
            {
                shape.Init1();
                Rectangle shapeBounds = shape.GetDisplayRect();
                left = Math.Min(left, shapeBounds.Left);
                top = Math.Min(top, shapeBounds.Top);
                right = Math.Max(right, shapeBounds.Right);
                bottom = Math.Max(bottom, shapeBounds.Bottom);
            }
            
            ThrowOnAborted();
        }

        // The sentinels survive only when the loop saw no child nodes, which yields null instead
        // of an inverted rectangle.
        if (left == int.MaxValue || top == int.MaxValue || right == int.MinValue || bottom == int.MinValue)
        { 
            return null;
        }

        return new Rectangle(left, top, right - left, bottom - top);
    }

    private int ComputeVerticalPixels(double points, int defaultValue)
    {
        // Without a custom height, PowerPoint's own pixel value is used. With a custom height of
        // 600 and a 540 pt slide, a top of 270 pt maps to 300 px; the cast truncates toward zero.
        return CustomizeMovieHeight ? (int) (MovieHeight * points / Presentation.SlideHeightPt) : defaultValue;
    }

    private int ComputeHorizontalPixels(double points, int defaultValue)
    {
        // Same scaling as the vertical case, using the requested width and the slide width in
        // points.
        return CustomizeMovieWidth ? (int) (MovieWidth * points / Presentation.SlideWidthPt) : defaultValue;
    }

    #endregion

    #region Properties

    private bool Converting
    {
        get { return mConverting; }
        set { mConverting = value; }
    }

    /// <summary>
    /// Guarded so callers cannot swap or read the settings mid-run. Convert's finally block clears
    /// Converting, which unlocks them again.
    /// </summary>
    public PowerPointConversionArgs Args
    {
        get
        {
            if (Converting)
            {
                throw new InvalidOperationException("Conversion in progress; args are not accessible at this time.");
            }

            return mArgs;
        }
        set
        {
            if (Converting)
            {
                throw new InvalidOperationException("Conversion in progress; args cannot be modified at this time.");
            }

            mArgs = value;
        }
    }

    protected IUrl OutputFolder
    {
        get { return mOutputFolder; }
        set 
        { 
            mOutputFolder = value;
        }
    }

    /// <summary>
    /// Clear never resets this, so the saved path is still readable after Convert returns. It is
    /// null after an insert into an existing movie.
    /// </summary>
    public IUrl OutputFile
    {
        get { return mOutputFile; }
        private set { mOutputFile = value; }
    }

    protected List<string> AddedMasterFrames
    {
        get { return mAddedMasterFrames; }
    }

    protected XmlNode MimicMovie
    {
        get { return mMimicMovie; }
        set { mMimicMovie = value; }
    }

    protected IUrl TempFolder
    {
        get { return mTempFolder; }
        set { mTempFolder = value; }
    }

    protected PptPresentation Presentation
    {
        get { return mPresentation; }
        set { mPresentation = value; }
    }

    protected PptSlide CurrentSlide
    {
        get { return mCurrentSlide; }
        set { mCurrentSlide = value; }
    }

    private int CurrentFrameTimeSpanMS
    {
        get { return mCurrentFrameTimeSpanMS; }
        set { mCurrentFrameTimeSpanMS = value; }
    }

    /// <summary>
    /// Falls back to the source file name without its extension. The result names both the
    /// "&lt;name&gt;.mimovf" output folder and the "&lt;name&gt;.mimov" file.
    /// </summary>
    private string MovieName
    {
        get 
        {
            string movieName = mArgs.MovieName;
            if (string.IsNullOrEmpty(movieName))
            {
                movieName = mArgs.Source.NameWithoutExtension;
            }

            return movieName;
        }
    }

    /// <summary>
    /// Any positive requested width switches every horizontal measurement to scaling from points;
    /// zero or negative keeps PowerPoint's pixel values.
    /// </summary>
    private bool CustomizeMovieWidth
    {
        get { return mArgs.Width > 0; }
    }

    private int MovieWidth
    {
        get 
        { 
            return CustomizeMovieWidth ? mArgs.Width : Presentation.SlideWidthPx;
        }
    }

    private bool CustomizeMovieHeight
    {
        get { return mArgs.Height > 0; }
    }

    private int MovieHeight
    {
        get 
        { 
            return CustomizeMovieHeight ? mArgs.Height : Presentation.SlideHeightPx;
        }
    }

    /// <summary>
    /// A non-null TargetMovie switches Convert, ConvertSlides and AddFrameAttributes into insert
    /// mode.
    /// </summary>
    private bool IsInsertingToExistingMovie
    { 
        get { return mArgs.TargetMovie != null; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Resets all per-run state except mArgs and mOutputFile. It runs both at the start of Convert
    /// and in its finally block, so a failed run also releases the presentation reference and
    /// deletes the temp folder.
    /// </summary>
    protected virtual void Clear()
    {
        mConverting = false;
        mMimicMovie = null;
        mOutputFolder = null;
        mCurrentSlide = null;
        mPresentation = null;
        mCurrentFrameTimeSpanMS = 0;
        mAddedMasterFrames.Clear();

        if (mTempFolder != null)
        {
            FileSystem.Shared.TryDeleteFolder(TempFolder);
            mTempFolder = null;
        }
    }

    public void Convert()
    {
        try
        {
            Clear();

            Converting = true;

            // Runs after Converting is set, so the finally block still resets it when this throws.
            if (mArgs.Source == null || mArgs.Source.IsEmpty)
            {
                throw new InvalidOperationException("Input is not specified.");
            }

            // False means the output folder already exists and overwriting is off. Convert then
            // returns quietly without converting, and the finally block still cleans up.
            bool outputFolderInitialized = AssureOutputFolderInitialized();
            if (!outputFolderInitialized)
            {
                return;
            }

            TempFolder = CreateTempFolder();

            SetProgress(1, 50);
            SetStatus(1, "Opening PowerPoint File...");
            try
            {
                PptApplication pptApp = new PptApplication();
                // A failure to open is recorded on ExecContext.LastException and then rethrown
                // unchanged.
                Presentation = pptApp.OpenPresentation(mArgs.Source, true);
            }
            catch(Exception ex)
            {
                ExecContext.LastException = ex;
                throw;
            }

            OnPresentationOpened();
            ThrowOnAborted();

            if (IsInsertingToExistingMovie)
            {
                // Slides are converted into a deep copy, and the copy replaces the original in its
                // parent only after ConvertSlides completes. If conversion throws, the original
                // node is never modified.
                MimicMovie = mArgs.TargetMovie.CloneNode(true);
                ConvertSlides();
                mArgs.TargetMovie.ParentNode.ReplaceChild(MimicMovie, mArgs.TargetMovie);
                OutputFile = null; // There is no output file
            }
            else
            {
                // A new movie starts from a file bound to the shared temporary project. It
                // receives movie attributes and frames, and is saved into the output folder before
                // the file object is disposed.
                using (MimicMovieFile movieFile = new MimicMovieFile(MimicProject.SharedTemporaryProject))
                {
                    MimicMovie = movieFile.Root;
                    AddMovieAttributes();
                    ConvertSlides();
                    OutputFile = OutputFolder.AddFile(MovieName, "mimov");
                    movieFile.SaveAs(OutputFile);
                }
            }
        }
        finally
        {
            Clear();
        }
    }

    #endregion

    #region Private/Protected Methods

    private bool AssureOutputFolderInitialized()
    {
        SetStatus(1, "Preparing Output Folder...");

        if (IsInsertingToExistingMovie)
        {
            // In insert mode, output files such as frame bitmaps go beside the document that owns
            // the target movie, found from its BaseURI. No folder is created or checked here.
            OutputFolder = new Url(mArgs.TargetMovie.OwnerDocument.BaseURI).ToFolder();
        }
        else
        {
            IUrl targetFolder = mArgs.TargetFolder;
            if (targetFolder == null || targetFolder.IsEmpty)
            {
                targetFolder = mArgs.Source.ToFolder();
            }

            // The folder is not created here when it is absent. SaveCurrentSlide and
            // SaveCurrentSlideBackground create it on the first bitmap export.
            OutputFolder = targetFolder.AddFolder(MovieName + ".mimovf");
            if (OutputFolder.DoesDirectoryExist())
            {
                if (mArgs.Overwrite)
                {
                    // Overwrite empties the folder by deleting and recreating it, so stale bitmaps
                    // from an earlier run cannot collide with new names.
                    FileSystem.Shared.DeleteFolder(OutputFolder);
                    FileSystem.Shared.CreateDirectory(OutputFolder);
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void ConvertSlides()
    {
        XmlNode mimicFrameCollection = MimicMovie.AquireChild("Frames");
        int frameCollectionSize = mimicFrameCollection.ChildNodes.Count;
        // A new movie starts inserting at 0. In insert mode an out-of-range InsertIndex appends at
        // the end: with 5 existing frames, an index of 7 or -1 becomes 5, while 2 inserts the new
        // frames from position 2 on.
        int mimicFrameNodeIndex = !IsInsertingToExistingMovie ? 0 : 
            ((mArgs.InsertIndex < 0 || mArgs.InsertIndex > frameCollectionSize) ? frameCollectionSize : mArgs.InsertIndex);

        int total = mArgs.IncludeSlides.Count != 0 ? mArgs.IncludeSlides.Count : Presentation.SlideCount;
        int completedCount = 0;

        for (int i = 0; i < Presentation.SlideCount; i++)
        {
            // An empty IncludeSlides list means every slide. Otherwise its entries are compared
            // against the zero-based loop index.
            if (mArgs.IncludeSlides != null && mArgs.IncludeSlides.Count > 0 && !mArgs.IncludeSlides.Contains(i))
            {
                continue;
            }

            CurrentSlide = Presentation.WrapSlide(i);

            // Reports each slide at the midpoint of its share. With 4 slides, the third
            // (completedCount 2) reports 5 of 8.
            SetProgress(completedCount * 2 + 1, total * 2);
            SetStatus(1, "Converting Slide {0}...", CurrentSlide.SlideIndex);

            // In static mode each slide becomes a single frame whose bitmap is the full rendered
            // slide, with no Shapes element.
            if (mArgs.ConvertSlidesAsStaticImages)
            {
                XmlNode frame = XmlDocumentWrapper.CreateElement(mimicFrameCollection.OwnerDocument, "Frame", mimicFrameCollection.NamespaceURI);
                mimicFrameCollection.InsertChildAt(mimicFrameNodeIndex++, frame);
                AddFrameAttributes(frame, 0);
            }
            else
            {
                List<List<PptShape>> animationSequence = CreateCurrentSlideAnimationSequence();
                // A slide with no shapes still gets one empty step, so every converted slide
                // yields at least one frame.
                if (animationSequence.Count == 0)
                {
                    animationSequence.Add(new List<PptShape>());
                }
                // One frame per step. With steps [A,B], [C] and [D], frame 0 animates A and B;
                // frame 1 redraws A and B statically and animates C; frame 2 redraws A, B and C
                // and animates D.
                for (int j = 0; j < animationSequence.Count; j++)
                {
                    XmlNode frame = XmlDocumentWrapper.CreateElement(mimicFrameCollection.OwnerDocument, "Frame", mimicFrameCollection.NamespaceURI);
                    mimicFrameCollection.InsertChildAt(mimicFrameNodeIndex++, frame);
                    // Must precede the shapes, because it sets CurrentFrameTimeSpanMS, which
                    // AddAnimationAttributes divides by.
                    AddFrameAttributes(frame, animationSequence[j].Count);
                    XmlNode shapes = frame.AddChild("Shapes");
                    XmlNode shapesShapes = shapes.AddChild("Shapes");

                    // Shapes of the earlier animation steps are added first, in z-order and without animation.
                    List<PptShape> alreadyAnimatedShapes = new List<PptShape>(CurrentSlide.ShapeCount);
                    for (int k = j - 1; k >= 0; k--)
                    {
                        alreadyAnimatedShapes.AddRange(animationSequence[k]);
                    }
                    alreadyAnimatedShapes.Sort(CompareByZOrder);
                    foreach(PptShape alreadyAnimatedShape in alreadyAnimatedShapes)
                    {
                        AddShape(shapesShapes, alreadyAnimatedShape, false);
                        ThrowOnAborted();
                    }

                    // Now add the ones with animations for this time sequence
                    foreach (PptShape animatedShape in animationSequence[j])
                    {
                        AddShape(shapesShapes, animatedShape, true);
                        ThrowOnAborted();
                    }

                    // Notes are attached only to a slide's first frame, so step frames of the same
                    // slide do not repeat them.
                    if (j == 0)
                    {
                        for (int k = 0; k < CurrentSlide.NotesPageCount; k++)
                        {
                            PptSlide notesPage = CurrentSlide.WrapNotesPage(k);
                            // All notes pages share one Notes element, with one Frame per notes
                            // page.
                            XmlNode notes = frame.AquireChild("Notes");
                            XmlNode notesFrame = notes.AddChild("Frame");
                            XmlNode notesFrameShapes = notesFrame.AddChild("Shapes");
                            XmlNode notesFrameShapesShapes = notesFrameShapes.AddChild("Shapes");

                            List<PptShape> notesShapes = new List<PptShape>(notesPage.ShapeCount);
                            for (int l = 0; l < notesPage.ShapeCount; l++)
                            {
                                notesShapes.Add(notesPage.WrapShape(l));
                            }
                            notesShapes.Sort(CompareByZOrder);
                            foreach (PptShape notesShape in notesShapes)
                            {
                                AddShape(notesFrameShapesShapes, notesShape, true);
                                ThrowOnAborted();
                            }
                        }
                    }
                }
            }

            completedCount++;
            SetStatus(2, "{0} : {1}", CurrentSlide.Name, "Slide Conversion Complete.");
        }
    }

    /// <summary>
    /// Hook for subclasses, called once the presentation is open and before any slide is converted.
    /// </summary>
    protected virtual void OnPresentationOpened() { }

    /// <summary>
    /// Picks the first free name under the application temp path: "Temp", then "Temp1", "Temp2" and
    /// so on. It throws only if every numbered name is taken.
    /// </summary>
    private IUrl CreateTempFolder()
    {
        string tempFolderName = "Temp";
        string testName = tempFolderName;

        for (int i = 1; i < int.MaxValue; i++)
        {
            IUrl folder = Url.ApplicationTempPath.AddFolder(testName);
            if (!folder.DoesDirectoryExist())
            {
                FileSystem.Shared.CreateDirectory(folder);
                return folder;
            }

            testName = tempFolderName + i;
        }

        throw new PowerPointConverterKitException();
    }

    /// <summary>
    /// Exports the whole slide at the movie size. If "Frame3.bmp" exists, the next tries are
    /// "Frame31.bmp", "Frame32.bmp" and so on; the missing folder is created on first use.
    /// </summary>
    protected IUrl SaveCurrentSlide(string targetNameWithoutExtension)
    {
        IUrl target = OutputFolder.AddFile(targetNameWithoutExtension, "bmp");

        for (int i = 1; i < int.MaxValue; i++)
        {
            if (!target.DoesFileExist())
            {
                IUrl targetFolder = target.ToFolder();
                if (!targetFolder.DoesDirectoryExist())
                {
                    FileSystem.Shared.CreateDirectory(targetFolder);
                }

                CurrentSlide.Export(target, MovieWidth, MovieHeight);
                return target;
            }

            target = new Url(target.ToFolder(), targetNameWithoutExtension + Value.GetStringValue(i), target.Extension);
        }

        throw new PowerPointConverterKitException();
    }

    /// <summary>
    /// Same naming and folder rules as SaveCurrentSlide, but exports only the background. Several
    /// step frames of one slide each get their own file, for example "Frame3.bmp" and then
    /// "Frame31.bmp".
    /// </summary>
    protected virtual IUrl SaveCurrentSlideBackground(string targetNameWithoutExtension)
    {
        IUrl target = OutputFolder.AddFile(targetNameWithoutExtension, "bmp");

        for (int i = 1; i < int.MaxValue; i++)
        {
            if (!target.DoesFileExist())
            {
                IUrl targetFolder = target.ToFolder();
                if (!targetFolder.DoesDirectoryExist())
                {
                    FileSystem.Shared.CreateDirectory(targetFolder);
                }

                CurrentSlide.ExportBackground(target, MovieWidth, MovieHeight);
                return target;
            }

            target = new Url(target.ToFolder(), targetNameWithoutExtension + Value.GetStringValue(i), target.Extension);
        }

        throw new PowerPointConverterKitException();
    }

    /// <summary>
    /// The master's name, with spaces made underscores, serves as the frame name and as the bitmap
    /// base name. The bitmap is exported only the first time a master appears in a run.
    /// </summary>
    private string AssureCurrentMasterFrameAdded()
    {
        string masterFrameName = GetMimicMasterFrameName(CurrentSlide.MasterName);

        if (!AddedMasterFrames.Contains(masterFrameName))
        {
            XmlNode masterFrames = MimicMovie.AquireChild("MasterFrames");
            XmlNode masterFrame = masterFrames.AddChild("Frame");
            IUrl background = SaveCurrentSlideBackground(masterFrameName);
            masterFrame.SetAttributeString("Bitmap", background.Name);
            masterFrame.SetAttribute("Name", masterFrameName);
            AddedMasterFrames.Add(masterFrameName);
        }

        return masterFrameName;
    }

    private void AddFrameAttributes(XmlNode frame, int shapeCount)
    {
        // Only a new, shape-based movie uses shared master frames, and only for slides that follow
        // the master background. Inserts and static conversions always write a bitmap per frame.
        if (!IsInsertingToExistingMovie && !mArgs.ConvertSlidesAsStaticImages && CurrentSlide.FollowMasterBackground)
        {
            string masterFrameName = AssureCurrentMasterFrameAdded();
            frame.SetAttributeString("BottomMasterFrame", masterFrameName);
        }
        else
        {
            IUrl background;
            if (mArgs.ConvertSlidesAsStaticImages)
            {
                background = SaveCurrentSlide("Frame" + CurrentSlide.SlideIndex);
            }
            else
            {
                background = SaveCurrentSlideBackground("Frame" + CurrentSlide.SlideIndex);
            }
            frame.SetAttributeString("Bitmap", background.Name);
        }

        // Slides that advance on time use their own span. Otherwise the frame is marked as not
        // time-spanned and gets a span scaled to its shape count: 5 shapes give 10000, 20 give
        // 50000, 60 give 100000, and 120 give 120000.
        if (CurrentSlide.AdvanceOnTime)
        {
            CurrentFrameTimeSpanMS = CurrentSlide.AdvanceTimeMS;
        }
        else
        {
            frame.SetAttribute("TimeSpanned", false);
            CurrentFrameTimeSpanMS = 
                shapeCount > 100 ? shapeCount * 1000 :
                shapeCount > 50 ? 100000 :
                shapeCount > 10 ? 50000 :
                10000;
        }
        frame.SetAttribute("TimeSpan", CurrentFrameTimeSpanMS);

        string durationString = Value.GetStringValue(0.5 /* durationSeconds */);
        // Maps the slide's entry effect to a half-second slide or fade transition. Effects not
        // listed leave Transition unset.
        switch (CurrentSlide.EntryEffect)
        {
            case PptEffect.BlindsVertical:
            case PptEffect.DropDown:
                frame.SetAttribute("Transition", "Slide(Direction=TopToBottom;Duration=" + durationString + ")");
                break;
            case PptEffect.CheckerboardAcross:
            case PptEffect.RandomBars:
            case PptEffect.Zoom:
            case PptEffect.FlyLeft:
                frame.SetAttribute("Transition", "Slide(Direction=RightToLeft;Duration=" + durationString + ")");
                break;
            case PptEffect.CheckerboardDown:
            case PptEffect.RandomDots:
            case PptEffect.Sqaures:
            case PptEffect.PeekIn:
                frame.SetAttribute("Transition", "Slide(Direction=LeftToRight;Duration=" + durationString + ")");
                break;
            case PptEffect.Unravel:
            case PptEffect.FlyUp:
                frame.SetAttribute("Transition", "Slide(Direction=BottomToTop;Duration=" + durationString + ")");
                break;
            case PptEffect.Fade:
            case PptEffect.Dissolve:
            case PptEffect.BoxIn:
            case PptEffect.BoxOut:
            case PptEffect.Circle:
            case PptEffect.Diamond:
            case PptEffect.Expand:
                frame.SetAttribute("Transition", "Fade(Duration=" + durationString + ")");
                break;
         }
    }

    private void AddMovieAttributes()
    {
        // Output HTML5 by default
        MimicMovie.SetAttribute("OutputType", "html5");

        // Set the desired width and height, but ensure that we're using even numbers so that video conversions succeed and don't corrupt the output
        int movieWidth = MovieWidth;
        int movieHeight = MovieHeight;
        // Odd sizes are rounded up by one: a 1023×767 movie is written as 1024×768.
        if (MovieWidth % 2 != 0)
        {
            movieWidth++;
        }

        if (MovieHeight % 2 != 0)
        {
            movieHeight++;
        }

        MimicMovie.SetAttribute("Width", movieWidth);
        MimicMovie.SetAttribute("Height", movieHeight);
    }

    /// <summary>
    /// Groups the current slide's shapes into steps. Step 0 holds shapes without an animation plus
    /// on-time shapes; each other shape goes to the slide at its AnimationOrder. Empty steps are
    /// removed and the rest are sorted by z-order, so a slide with no shapes yields an empty list.
    /// </summary>
    private List<List<PptShape>> CreateCurrentSlideAnimationSequence()
    {
        // Lists are indexed by AnimationOrder, so gaps between orders create empty lists, which
        // the loop below removes.
        List<List<PptShape>> animationSequence = new List<List<PptShape>>();
        for (int i = 0; i < CurrentSlide.ShapeCount; i++)
        {
            PptShape shape = CurrentSlide.WrapShape(i);

            // Unanimated and on-time shapes all share step 0 and are shown together in the first
            // frame. On-time shapes are staggered inside it through their start times.
            if (!shape.HasAnimation || shape.AdvanceMode == PptAdvanceMode.OnTime)
            {
                if (animationSequence.Count == 0)
                {
                    animationSequence.Add(new List<PptShape>());
                }

                animationSequence[0].Add(shape);

                continue;
            }

            // Grows the list until the shape's AnimationOrder is a valid index. Order 3 on an
            // empty list adds lists 0 through 3.
            while (shape.AnimationOrder >= animationSequence.Count)
            {
                animationSequence.Add(new List<PptShape>());
            }

            animationSequence[shape.AnimationOrder].Add(shape);
        }

        // Walks backwards so RemoveAt does not shift indices still to be visited. After this, step
        // positions no longer equal AnimationOrder values.
        for (int i = animationSequence.Count - 1; i >= 0; i--)
        {
            if (animationSequence[i].Count == 0)
            {
                animationSequence.RemoveAt(i);
            }
            else
            {
                animationSequence[i].Sort(CompareByZOrder);
            }
        }

        return animationSequence;
    }

    /// <summary>
    /// Messages are shown only when their importance number is at or below the configured
    /// Verbosity. With Verbosity 1, slide progress at 1 is shown and per-shape messages at 2 are
    /// hidden.
    /// </summary>
    private void SetStatus(int importance, string message)
    {
        if (importance <= mArgs.Verbosity)
        {
            ExecContext.SetStatus(message);
        }
    }

    private void SetStatus(int importance, string format, params object[] args)
    {
        if (importance <= mArgs.Verbosity)
        {
            ExecContext.SetStatus(format, args);
        }
    }
    
    #endregion

    #region Static Methods

    /// <summary>
    /// Orders null shapes first, then ascending ZOrderPosition, so the back-most shapes are
    /// appended first.
    /// </summary>
    private static int CompareByZOrder(PptShape x, PptShape y)
    {
        if (x == null && y == null)
        {
            return 0;
        }
        
        if (x == null && y != null)
        {
            return -1;
        }
        
        if (x != null && y == null)
        {
            return 1;
        }

        return x.ZOrderPosition.CompareTo(y.ZOrderPosition);
    }

    private static string GetMimicMasterFrameName(string name)
    {
        // "Title Master" becomes "Title_Master". The same string names the master frame and its
        // bitmap file.
        return name.Replace(' ', '_');
    }

    #endregion
}
