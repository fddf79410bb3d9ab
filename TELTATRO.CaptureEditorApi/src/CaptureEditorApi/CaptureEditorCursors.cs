/*
 * Gives each drawing or navigation mode of the capture editor a mouse cursor, loaded from a .cur
 * file under resources:Cursors/CaptureEditor on first request and reused after. Every public
 * property calls the one private Load with a file name and a fallback system cursor. Load keeps
 * every result in a shared static dictionary, so the first read of a property decides its cursor
 * for the rest of the process.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// The mouse cursors of the capture editor's modes, read once from
	/// resources:Cursors/CaptureEditor/&lt;name&gt;.cur. A cursor file that is not installed gives
	/// the nearest system cursor (a cross for the drawing modes).
	/// </summary>
	public static class CaptureEditorCursors
	{
		/// <summary>
		/// Cache keyed by the name passed to Load. It holds fallbacks as well as loaded files, so a
		/// cursor file that was missing on the first request is not looked for again.
		/// </summary>
		static readonly Dictionary<string, Cursor> smCursors = new Dictionary<string, Cursor>();

		/// <summary>
		/// Returns the cached cursor for name, or builds one from the .cur file when it exists,
		/// else uses fallback, and caches either. For example, if Hand.cur is absent, the first
		/// HandCursor read caches Cursors.Hand and later reads return it without touching the file
		/// system.
		/// </summary>
		static Cursor Load(string name, Cursor fallback)
		{
			Cursor c;
			// A hit returns the same Cursor instance, so all callers share one object.
			if (smCursors.TryGetValue(name, out c))
				return c;
			IUrl url = new Url("resources:Cursors/CaptureEditor/" + name + ".cur");
			// The Cursor constructor reads the file at this path; the existence check sends a
			// missing file to fallback instead.
			c = url.DoesFileExist() ? new Cursor(url.ToFileSystemPath()) : fallback;
			smCursors[name] = c;
			return c;
		}

		/// <summary>
		/// Cursors.Hand matches the mode; the grab cursor below falls back to the four-way SizeAll
		/// arrow.
		/// </summary>
		public static Cursor HandCursor { get { return Load("Hand", Cursors.Hand); } }
		public static Cursor HandGrabCursor { get { return Load("HandGrab", Cursors.SizeAll); } }
		/// <summary>
		/// From here on every creation and trajectory cursor falls back to the plain cross, so
		/// without installed files these modes look alike.
		/// </summary>
		public static Cursor SetTrajectoryCursor { get { return Load("SetTrajectory", Cursors.Cross); } }
		public static Cursor NewAnimationCursor { get { return Load("NewAnimation", Cursors.Cross); } }
		public static Cursor NewAnnotationCursor { get { return Load("NewAnnotation", Cursors.Cross); } }
		public static Cursor NewArrowBoxCursor { get { return Load("NewArrowBox", Cursors.Cross); } }
		public static Cursor NewArrowCursor { get { return Load("NewArrow", Cursors.Cross); } }
		public static Cursor NewBubbleCursor { get { return Load("NewBubble", Cursors.Cross); } }
		public static Cursor NewButtonCursor { get { return Load("NewButton", Cursors.Cross); } }
		public static Cursor NewCloudCursor { get { return Load("NewCloud", Cursors.Cross); } }
		public static Cursor NewInputBoxCursor { get { return Load("NewInputBox", Cursors.Cross); } }
		public static Cursor NewInputFailureCaptionCursor { get { return Load("NewInputFailureCaption", Cursors.Cross); } }
		public static Cursor NewInputHintCaptionCursor { get { return Load("NewInputHintCaption", Cursors.Cross); } }
		public static Cursor NewInputSuccessCaptionCursor { get { return Load("NewInputSuccessCaption", Cursors.Cross); } }
		public static Cursor NewLineCursor { get { return Load("NewLine", Cursors.Cross); } }
		public static Cursor NewLoopCursor { get { return Load("NewLoop", Cursors.Cross); } }
		public static Cursor NewOvalCursor { get { return Load("NewOval", Cursors.Cross); } }
		public static Cursor NewPolygonCursor { get { return Load("NewPolygon", Cursors.Cross); } }
		public static Cursor NewPolylineCursor { get { return Load("NewPolyline", Cursors.Cross); } }
		public static Cursor NewPolylineCurvedCursor { get { return Load("NewPolylineCurved", Cursors.Cross); } }
		public static Cursor NewPolylineRightAngleCursor { get { return Load("NewPolylineRightAngle", Cursors.Cross); } }
		public static Cursor NewPolylineSpiralCursor { get { return Load("NewPolylineSpiral", Cursors.Cross); } }
		public static Cursor NewPolylineWaveCursor { get { return Load("NewPolylineWave", Cursors.Cross); } }
		public static Cursor NewPolylineWithDashPatternCursor { get { return Load("NewPolylineWithDashPattern", Cursors.Cross); } }
		public static Cursor NewPolylineWithSymbolsCursor { get { return Load("NewPolylineWithSymbols", Cursors.Cross); } }
		public static Cursor NewPolylineZigZagCursor { get { return Load("NewPolylineZigZag", Cursors.Cross); } }
		public static Cursor NewQuadrilateralCursor { get { return Load("NewQuadrilateral", Cursors.Cross); } }
		public static Cursor NewRectangleCursor { get { return Load("NewRectangle", Cursors.Cross); } }
		public static Cursor NewRolloverCaptionCursor { get { return Load("NewRolloverCaption", Cursors.Cross); } }
		public static Cursor NewSplitArrowCursor { get { return Load("NewSplitArrow", Cursors.Cross); } }
		public static Cursor NewStarCursor { get { return Load("NewStar", Cursors.Cross); } }
		public static Cursor NewTriangleCursor { get { return Load("NewTriangle", Cursors.Cross); } }
		public static Cursor NewTypingBoxCursor { get { return Load("NewTypingBox", Cursors.Cross); } }
		public static Cursor NewXagonCursor { get { return Load("NewXagon", Cursors.Cross); } }
	}
}
