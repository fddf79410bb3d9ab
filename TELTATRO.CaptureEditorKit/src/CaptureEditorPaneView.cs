/*
 * Finishes a mouse gesture in the capture editor pane. On button release it turns the current
 * drawing mode and the drag or click state into a new XML Shape element or a property change, and
 * submits it through the Run...Operation helpers. Tools drawn as a rectangle read their bounds
 * from mNewRectangle. Point-based tools (polygon, polyline, line, arrow, split arrow) add each
 * release point to mNewPoints until the gesture is complete. Outside a creation mode, the release
 * commits whatever drag was in progress: rubber-band selection, moving the selection, moving an
 * anchored tip, or dragging a knobbie that may connect to mHotTarget. Fields such as mMode,
 * mTempBag, mAnchorShape and mAnchorKnobbie are set outside this method, read here, and cleared
 * when a gesture completes.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

using TELTATRO.CommonDialogsKit;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using System.Xml.Xsl;
using TELTATRO.XmlTextApi;
using System.CodeDom;
using System.CodeDom.Compiler;

using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureControllerKit;

namespace TELTATRO.CaptureEditorKit
{
	public partial class CaptureEditorPaneView : PaneView
		, IShapeView
		, IDialogService
		, ISpellCheckable
		, IFindAndReplaceable
		, ICaptureEditorView
		, IEditorClosedEventSink
		, IResponder
		, IPasteboardOwner
		, IOperationOriginator
		, IDrawContextRenderable
		, IVariableSource
		, IConditionTagProvider
		, IGradientConsumerView
		, ITextureConsumerView
	{

		#region Mouse and Cursor Event Handling
		/// <summary>
		/// Branches are tested in a fixed order. An active rubber band wins over every mode, then
		/// each creation mode is tried, then the line modes that collect points, and last the
		/// generic commit of moves and knobbie drags. Most creation branches build a node, submit
		/// it with RunAddNodeOperation and then call CancelModes. The point-based branches either
		/// return early or keep collecting until they have enough points.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The pressed flag is cleared before any early return, so a read-only or disabled pane
			// does not keep a pressed state after the release.
			mMouseIsDown = false;

			// Screenshot mode only needs its cursor reset on release. This runs even when the pane
			// is read-only, because it comes before the ReadOnly check.
			if (mMode == MouseMode.Screenshot)
				SetCursor();

			// Read-only panes stop here, after the pressed flag and screenshot cursor are reset
			// but before any shape or selection state is touched.
			if (ReadOnly)
				return;

			// On every editable release the info label is hidden and the pending inline timer is
			// stopped, so neither outlives the press that started them.
			mInfoLabel.Hide();
			mPendingInlineTimer.Stop();

			// All geometry below is in shape coordinates rather than control pixels. This
			// converted point is the value the point-based modes store.
			Point point = PointToShape(e.Location);
			Point pointTemp = point;
			Settings.Grid.Griddify(ref pointTemp);
			// The last release point is recorded even when the pane is disabled, because the
			// Enabled check comes after it.
			mLastMouseUpPoint = point;

			if (!Enabled)
				return;

			// An active rubber band takes priority over mMode. Ending it only clears the flag,
			// repaints to remove the band and resets the cursor; nothing is created.
			if (mRubberbandSelecting)
			{
				mRubberbandSelecting = false;
				Invalidate();
				SetCursor();
			}
			else if (mMode == MouseMode.Trajectory)
			{
				// A trajectory is only committed when a shape is selected. With nothing selected,
				// the mode is simply cancelled below.
				if (SelectedShape != null)
				{
					CaptureEditor.UA.Format("Accept new animation trajectory?");

					// Declining the prompt cancels the modes and returns at once, so none of the
					// four animation properties are written.
					if (!CaptureEditor.UA.ConfirmYesNo())
					{
						CancelModes();
						return;
					}

					// The four property changes below are issued after StartOperation and before
					// TryRunWithUI is called on the returned operation named "Set Trajectory".
					Operation op = StartOperation("Set Trajectory");


					// Animation is set to "Move" first. Then the release point is written as the
					// end X and Y in decimal text, and the path is copied as a string from the
					// Coordinates attribute of mTrajectoryShape.
					RunSetShapePropertyOperation(SelectedShape, "Animation", "Move", null);
					RunSetShapePropertyOperation(SelectedShape, "AnimationEndX", point.X.ToString(), null);
					RunSetShapePropertyOperation(SelectedShape, "AnimationEndY", point.Y.ToString(), null);
					RunSetShapePropertyOperation(SelectedShape, "AnimationCoordinates", mTrajectoryShape.GetSourceAttributeString("Coordinates", null), null);

					op.TryRunWithUI();
				}

				// Reached both after a committed trajectory and when no shape was selected.
				CancelModes();
			}
			else if (mMode == MouseMode.Bubble)
			{
				// Each creation branch builds a detached Shape element in the document that owns
				// Shapes.XmlSource; it only enters the document through RunAddNodeOperation.
				// Padding is written as zero on all four sides, and the bounds come straight from
				// mNewRectangle.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Bubble");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);

				// The tip goes two thirds of the way across the bubble and 30 units below its
				// bottom edge; the double result is cut to an int. Example: X=100, Width=90, Y=50,
				// Height=40 gives TipX 100 + 60 = 160 and TipY 90 + 30 = 120.
				XmlNodeWrapper.SetAttribute(newNode, "TipX", (int)(mNewRectangle.X + (mNewRectangle.Width / 3.0 * 2.0)));
				XmlNodeWrapper.SetAttribute(newNode, "TipY", mNewRectangle.Bottom + 30);

				// Type defaults are applied after the explicit attributes. The node is then added
				// as one named operation before the modes are cancelled.
				BubbleShape.SetDefaults(newNode);
                RunAddNodeOperation(newNode, "New Bubble");
                CancelModes();
			}
			else if (mMode == MouseMode.Loop)
			{
				// Loop shapes get only the type and bounds, with no padding attributes, before
				// LoopShape defaults are applied.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Loop");
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				LoopShape.SetDefaults(newNode);
                RunAddNodeOperation(newNode, "New Loop Shape");
                CancelModes();
			}
			else if (mMode == MouseMode.Button)
			{
				// The button, input box and typing box branches differ only in the Type value and
				// the operation name; all three take ButtonShape defaults.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Button");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				ButtonShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Button");
                CancelModes();
			}
			else if (mMode == MouseMode.TextBox)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				// Stored with type InputBox, but its defaults still come from
				// ButtonShape.SetDefaults.
				XmlNodeWrapper.SetAttribute(newNode, "Type", "InputBox");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				ButtonShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Input Box");
                CancelModes();
			}
			else if (mMode == MouseMode.RolloverCaption)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "RolloverCaption");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				// The tip starts under the horizontal centre, using integer division, and 30 units
				// below the bottom edge. Example: X=100, Width=91 gives TipX 145.
				XmlNodeWrapper.SetAttribute(newNode, "TipX", mNewRectangle.X + mNewRectangle.Width / 2);
				XmlNodeWrapper.SetAttribute(newNode, "TipY", mNewRectangle.Bottom + 30);
				RolloverCaptionBubbleShape.SetDefaults(newNode);

				// When a shape is selected, the caption is tied to it by name through the Target
				// attribute, and ComputeInputBoxHintTip receives that shape. With no selection, no
				// Target is written and the centred tip above is left as is.
				if (SelectedShape != null)
				{
					XmlNodeWrapper.SetAttribute(newNode, "Target", SelectedShape.AquireName());
					ComputeInputBoxHintTip(newNode, mNewRectangle, SelectedShape);
				}

				RunAddNodeOperation(newNode, "New Input Rollover Caption");
				CancelModes();
			}
			else if (mMode == MouseMode.InputHint)
			{
				// The hint, failure and success caption branches share one layout: zero padding,
				// the dragged bounds, then ComputeInputBoxHintTip with no target shape. Unlike the
				// rollover caption, none of them writes a Target attribute.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "InputHintCaption");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);

				// Here the tip is computed before SetDefaults, while the rollover caption applies
				// its defaults first.
				ComputeInputBoxHintTip(newNode, mNewRectangle, null);

				InputHintCaptionBubbleShape.SetDefaults(newNode);
                RunAddNodeOperation(newNode, "New Input Hint Caption");
                CancelModes();
			}
            else if (mMode == MouseMode.InputFailure)
            {
                // Same build as the hint caption; only the Type, the defaults class and the
                // operation name differ.
                XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
                XmlNodeWrapper.SetAttribute(newNode, "Type", "InputFailureCaption");
                XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
                XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
                XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
                XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
                XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);

                ComputeInputBoxHintTip(newNode, mNewRectangle, null);

                InputFailureCaptionBubbleShape.SetDefaults(newNode);
                RunAddNodeOperation(newNode, "New Input Failure Caption");
                CancelModes();
            }
            else if (mMode == MouseMode.InputSuccess)
            {
                // Same build as the hint caption; only the Type, the defaults class and the
                // operation name differ.
                XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
                XmlNodeWrapper.SetAttribute(newNode, "Type", "InputSuccessCaption");
                XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
                XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
                XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
                XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
                XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
                XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);

                ComputeInputBoxHintTip(newNode, mNewRectangle, null);

                InputSuccessCaptionBubbleShape.SetDefaults(newNode);
                RunAddNodeOperation(newNode, "New Input Success Caption");
                CancelModes();
            }
			else if (mMode == MouseMode.TypingBox)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "TypingBox");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				ButtonShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Typing Box");
                CancelModes();
			}
			else if (mMode == MouseMode.Rectangle)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				// Rectangles take RectangleShape defaults after their bounds are set.
				RectangleShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Rectangle");
                CancelModes();
			}
			else if (mMode == MouseMode.Text)
			{
				// A text box is a plain Rectangle shape with a white background and placeholder
				// inner text, not a separate shape type.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "#ffffff");
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);

				// A drag larger than 10 units in either direction keeps its own size. A click or a
				// tiny drag falls back to 240 by 35. Example: 50 by 5 stays 50 by 5 because the
				// width exceeds 10, while 8 by 6 becomes 240 by 35.
				bool widthOrHeight = mNewRectangle.Width > 10
					|| mNewRectangle.Height > 10;

				if (widthOrHeight)
				{
					XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
					XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				}
				else
				{
					XmlNodeWrapper.SetAttribute(newNode, "Width", 240);
					XmlNodeWrapper.SetAttribute(newNode, "Height", 35);
				}

				RectangleShape.SetDefaults(newNode);
				// The placeholder is set after SetDefaults, so it replaces any inner text the
				// defaults may have written.
				newNode.InnerText = "Press F2 anytime to edit text";

				RunAddNodeOperation(newNode, "New Text Box");
                // CancelModes runs before the inline editor starts. The editor then opens on
                // Selection.PrimaryShape with the whole 29-character placeholder selected, from 0
                // to its length.
                CancelModes();

				// start an inline editor here.
				StartInline(Selection.PrimaryShape, 0, newNode.InnerText.Length);
			}
			else if (mMode == MouseMode.Blur)
			{
				// The effect regions (blur, blur inside, shade, gray scale, zoom) are transparent
				// Rectangle shapes, told apart only by an Enable...Effect flag written as the
				// string "true". None of these branches calls a SetDefaults method.
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "Transparent");
				XmlNodeWrapper.SetAttribute(newNode, "EnableBlurEffect", "true");

				RunAddNodeOperation(newNode, "New Blur Effect");
                CancelModes();
			}
			else if (mMode == MouseMode.BlurInside)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "Transparent");
				// Blur-inside regions also write LineWidth as "0".
				XmlNodeWrapper.SetAttribute(newNode, "EnableBlurInsideEffect", "true");
				XmlNodeWrapper.SetAttribute(newNode, "LineWidth", "0");

				RunAddNodeOperation(newNode, "New Blur-Inside Effect");
                CancelModes();
			}
			else if (mMode == MouseMode.Shade)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "Transparent");
				XmlNodeWrapper.SetAttribute(newNode, "EnableShadeEffect", "true");

				RunAddNodeOperation(newNode, "New Shade Effect");
                CancelModes();
			}
			else if (mMode == MouseMode.GrayScale)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "Transparent");
				XmlNodeWrapper.SetAttribute(newNode, "EnableGrayScaleEffect", "true");

				RunAddNodeOperation(newNode, "New Gray Scale Effect");
                CancelModes();
			}
			else if (mMode == MouseMode.Zoom)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Rectangle");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "Transparent");
				// The zoom region writes EnableBlurEffect as "false" explicitly, alongside
				// EnableZoomEffect.
				XmlNodeWrapper.SetAttribute(newNode, "EnableBlurEffect", "false");
				XmlNodeWrapper.SetAttribute(newNode, "EnableZoomEffect", "true");

				RunAddNodeOperation(newNode, "New Zoom Effect");
                CancelModes();
			}
			else if (mMode == MouseMode.Oval)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Oval");
				XmlNodeWrapper.SetAttribute(newNode, "PaddingLeft", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingBottom", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingRight", 0);
				XmlNodeWrapper.SetAttribute(newNode, "PaddingTop", 0);
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				// Ovals reuse RectangleShape.SetDefaults; only the Type differs from the rectangle
				// branch.
				RectangleShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Oval");
                CancelModes();
			}
			else if (mMode == MouseMode.Quadrilateral)
			{
                // These outline shapes are built by RunAddNewRectangleOperation from a type name
                // and a shape class. The Rhombus mode produces the ArrowBox type.
                RunAddNewRectangleOperation("Quadrilateral", typeof(QuadrilateralShape));
			}
			else if (mMode == MouseMode.Rhombus)
			{
				RunAddNewRectangleOperation("ArrowBox", typeof(ArrowBoxShape));
			}
			else if (mMode == MouseMode.Annotation)
			{
				RunAddNewRectangleOperation("Annotation", typeof(AnnotationShape));
			}
			else if (mMode == MouseMode.Cloud)
			{
				RunAddNewRectangleOperation("Cloud", typeof(CloudShape));
			}
			else if (mMode == MouseMode.Xagon)
			{
				RunAddNewRectangleOperation("Xagon", typeof(XagonShape));
			}
			else if (mMode == MouseMode.Triangle)
			{
				RunAddNewRectangleOperation("Triangle", typeof(TriangleShape));
			}
			else if (mMode == MouseMode.Star)
			{
				RunAddNewRectangleOperation("Star", typeof(StarShape));
			}
			else if (mMode == MouseMode.Cursor)
			{
				XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
				XmlNodeWrapper.SetAttribute(newNode, "Type", "Cursor");
				XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
				XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
				XmlNodeWrapper.SetAttribute(newNode, "Width", mNewRectangle.Width);
				XmlNodeWrapper.SetAttribute(newNode, "Height", mNewRectangle.Height);
				// Cursor shapes take the dragged bounds and CursorOvalShape defaults.
				CursorOvalShape.SetDefaults(newNode);

				RunAddNodeOperation(newNode, "New Cursor");
                CancelModes();
			}
            else if (mMode == MouseMode.Cursor_Animation)
            {
                XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
                // The Animation type is placed by X and Y only, with no Width or Height, and also
                // takes CursorOvalShape defaults.
                XmlNodeWrapper.SetAttribute(newNode, "Type", "Animation");
                XmlNodeWrapper.SetAttribute(newNode, "X", mNewRectangle.X);
                XmlNodeWrapper.SetAttribute(newNode, "Y", mNewRectangle.Y);
                CursorOvalShape.SetDefaults(newNode);

                RunAddNodeOperation(newNode, "New Animation");
                CancelModes();
            }
			else if (mMode == MouseMode.Polygon)
			{
				// Each release adds a vertex. Once at least two vertices exist, a release within 3
				// units of the previous vertex on both axes closes the polygon instead, and that
				// closing point is not added. Example: vertices (10,10), (50,10), (50,40) and a
				// release at (51,41) give dx=1 and dy=1, so the polygon is built from the three
				// stored vertices.
				if (mNewPoints.Count >= 2)
				{
					Point tmpPoint = mNewPoints[mNewPoints.Count - 1];
					int x = tmpPoint.X;
					int y = tmpPoint.Y;
					int dx = System.Math.Abs(point.X - x);
					int dy = System.Math.Abs(point.Y - y);

					if (dx < 3 && dy < 3)
					{
						XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
						StringBuilder builder = new StringBuilder();

						// Coordinates are written as one flat comma-separated list x1,y1,x2,y2,...
						// For example, (10,10) and (50,10) become "10,10,50,10". The polyline,
						// line and arrow branches build the same format.
						foreach (Point p in mNewPoints)
						{
							if (builder.Length > 0)
								builder.Append(",");

							builder.Append(p.X);
							builder.Append(",");
							builder.Append(p.Y);
						}

						string coordString = builder.ToString();

						XmlNodeWrapper.SetAttribute(newNode, "Type", "Polygon");
						XmlNodeWrapper.SetAttribute(newNode, "Coordinates", coordString);

                        // The point list and the mouse-down knobbie are reset before the add, so
                        // the next gesture starts empty. The return then skips the vertex code
                        // below.
                        mNewPoints = new List<Point>();
                        mMouseDownKnobbie = null;

						PolygonShape.SetDefaults(newNode);

                        RunAddNodeOperation(newNode, "New Polygon");
                        CancelModes();
						return;
					}
				}

				// When the polygon is not closed, the release becomes a new vertex and
				// mMovingKnobbie is set to it before repainting.
				mNewPoints.Add(point);
				mMovingKnobbie = point;
				Invalidate();
			}
			else if (InMultiLineSegmentMode)
			{
                // With no stored points, the distance is measured from (0,0). The first release
                // therefore only counts as near when it lands within 3 units of the origin.
                Point lastPoint = Point.Empty;
                int x = 0;
                int y = 0;
                if (mNewPoints.Count > 0)
                {
                    lastPoint = mNewPoints[mNewPoints.Count - 1];
                    x = lastPoint.X;
                    y = lastPoint.Y;
                }

                int dx = System.Math.Abs(point.X - x);
                int dy = System.Math.Abs(point.Y - y);


                // When PendingAutoConnectTarget returns a shape, the release point is added unless
                // it is within 3 units of the last stored point. The polyline then finishes on
                // this release as long as two points exist, with no closing click needed.
                Shape target = PendingAutoConnectTarget();
                if (target != null)
                {
                    if (dx >= 3 || dy >= 3)
                    {
                        mNewPoints.Add(point);
                    }
                }

                // Without a target, finishing needs at least two stored points and a release
                // within 3 units of the last one; that near release is not stored.
                if (mNewPoints.Count >= 2)
                {
                    if ((dx < 3 && dy < 3)
                        || target != null)
                    {
                        XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
                        StringBuilder builder = new StringBuilder();

                        foreach (Point p in mNewPoints)
                        {
                            if (builder.Length > 0)
                                builder.Append(",");

                            builder.Append(p.X);
                            builder.Append(",");
                            builder.Append(p.Y);
                        }

                        string coordString = builder.ToString();

                        XmlNodeWrapper.SetAttribute(newNode, "Type", "Polyline");
                        XmlNodeWrapper.SetAttribute(newNode, "Coordinates", coordString);
                        // InitNewLineShape and AutoConnectNewPolyline both act on the node before
                        // the PolylinePolygonShape defaults are applied and before the node enters
                        // the document.
                        InitNewLineShape(newNode);
                        AutoConnectNewPolyline(newNode);

                        // As in the polygon branch, the return stops the finishing release from
                        // also being added as a vertex.
                        mNewPoints = new List<Point>();
                        mMouseDownKnobbie = null;

                        
                        PolylinePolygonShape.SetDefaults(newNode);
                        RunAddNodeOperation(newNode, "New Polyline");
                        CancelModes();
                        return;
                    }
                }


                // A release that did not finish the polyline becomes another vertex, and
                // mMovingKnobbie is set to it before repainting.
                mNewPoints.Add(point);
                mMovingKnobbie = point;
                Invalidate();


			}
			else if (InSingleLineSegmentMode)
			{
				// Single-segment lines store each release first. As soon as two points are stored,
				// the line is built from them.
				mNewPoints.Add(point);
				mMovingKnobbie = point;
				Invalidate();

				if (mNewPoints.Count == 2)
				{
					Point tmpPoint = mNewPoints[mNewPoints.Count - 1];
					int x = tmpPoint.X;
					int y = tmpPoint.Y;
					int dx = System.Math.Abs(point.X - x);
					int dy = System.Math.Abs(point.Y - y);

					if (dx < 3 && dy < 3)
					{
						XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
						StringBuilder builder = new StringBuilder();

						foreach (Point p in mNewPoints)
						{
							if (builder.Length > 0)
								builder.Append(",");

							builder.Append(p.X);
							builder.Append(",");
							builder.Append(p.Y);
						}

						string coordString = builder.ToString();

						XmlNodeWrapper.SetAttribute(newNode, "Type", "Polyline");
						XmlNodeWrapper.SetAttribute(newNode, "Coordinates", coordString);
						// The single line goes through the same init, auto-connect and
						// PolylinePolygonShape defaults as the polyline, but is named "New Line".
						InitNewLineShape(newNode);
                        AutoConnectNewPolyline(newNode);

						mNewPoints = new List<Point>();
						mMouseDownKnobbie = null;

						PolylinePolygonShape.SetDefaults(newNode);
						RunAddNodeOperation(newNode, "New Line");
                        CancelModes();
					}
				}
			}
			else if (mMode == MouseMode.Arrow)
			{
				// Two releases give the arrow's start and end, in click order. Before the
				// coordinates and auto connection, the node gets a solid green background and zero
				// curve factors and head rotation. PolygonShape defaults are applied last.
				mNewPoints.Add(point);
				mMovingKnobbie = point;
				Invalidate();

				if (mNewPoints.Count == 2)
				{
					XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
					XmlNodeWrapper.SetAttribute(newNode, "BackgroundColor", "#22ff22");
					XmlNodeWrapper.SetAttribute(newNode, "BackgroundType", "Solid");
					XmlNodeWrapper.SetAttribute(newNode, "TopSideCurveFactor", "0");
					XmlNodeWrapper.SetAttribute(newNode, "BottomSideCurveFactor", "0");
					XmlNodeWrapper.SetAttribute(newNode, "HeadRotation", "0");

					var builder = new StringBuilder();

					foreach (Point p in mNewPoints)
					{
						if (builder.Length > 0)
							builder.Append(",");

						builder.Append(p.X);
						builder.Append(",");
						builder.Append(p.Y);
					}

					string coordString = builder.ToString();

					XmlNodeWrapper.SetAttribute(newNode, "Type", "Arrow");
					XmlNodeWrapper.SetAttribute(newNode, "Coordinates", coordString);

                    AutoConnectNewPolyline(newNode);

                    mNewPoints = new List<Point>();
                    mMouseDownKnobbie = null;

					PolygonShape.SetDefaults(newNode);
					RunAddNodeOperation(newNode, "New Arrow");
                    CancelModes();
				}
			}
			else if (mMode == MouseMode.SplitArrow)
			{
				mNewPoints.Add(point);
				mMovingKnobbie = point;
				Invalidate();

				// Three releases are stored, in order, as Tail, Body and Head child elements, each
				// with its own X and Y. AutoConnectNewSplitArrow sees the finished children before
				// the add.
				if (mNewPoints.Count == 3)
				{
					XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
					XmlNodeWrapper.SetAttribute(newNode, "Type", "SplitArrow");

					// add the child nodes tail, body, head
					XmlNode tail = XmlNodeWrapper.AddChild(newNode, "Tail");
					XmlNodeWrapper.SetAttribute(tail, "X", mNewPoints[0].X);
					XmlNodeWrapper.SetAttribute(tail, "Y", mNewPoints[0].Y);

					XmlNode body = XmlNodeWrapper.AddChild(newNode, "Body");
					XmlNodeWrapper.SetAttribute(body, "X", mNewPoints[1].X);
					XmlNodeWrapper.SetAttribute(body, "Y", mNewPoints[1].Y);

					XmlNode head = XmlNodeWrapper.AddChild(newNode, "Head");
					XmlNodeWrapper.SetAttribute(head, "X", mNewPoints[2].X);
					XmlNodeWrapper.SetAttribute(head, "Y", mNewPoints[2].Y);

                    AutoConnectNewSplitArrow(newNode);

                    mNewPoints = new List<Point>();
                    mMouseDownKnobbie = null;

					RunAddNodeOperation(newNode, "New Split Arrow");
                    CancelModes();
				}
			}
			else
			{
				// Generic commit, checked in order: an anchored tip drag, then a selection move,
				// then a knobbie drag. Only the first that matches is committed.
				if (mMovingAnchoredTip)
				{
					mMovingAnchoredTip = false;

					// mTempBag holds the values applied to mAnchorShape as one "Move" operation.
					RunSetShapePropertyOperation(mAnchorShape, mTempBag, "Move");
				}
				else if (mMoving)
				{
					mMoving = false;
					// The move is committed as one operation from the offset stored in
					// mMovingTranslation.
					RunMoveSelectionOperation(mMovingTranslation.X, mMovingTranslation.Y, "Move");
				}
				else if (mAnchorKnobbie != null)
				{
					string operation = "Move";
					string insertOperation = "Insert";
                    string connectOperation = "Connect";

					// Dropping a knobbie on a different shape connects the two, using the anchor
					// knobbie and mLastKnobbie. The drag state is then cleared and the method
					// returns, skipping the base handler. Dropping onto the anchor's own shape is
					// handled as an ordinary drop.
					if (mHotTarget != null && mHotTarget != mAnchorShape)
					{
                        RunConnectShapesOperation(mAnchorShape, mAnchorKnobbie, mHotTarget, mLastKnobbie, connectOperation);

						mHotTarget = null;
						mAnchorKnobbie = null;
						mAnchorShape = null;
						return;
					}
					else
					{
						// The hot target is cleared on this path too, so it does not carry into
						// the next drag.
						mHotTarget = null;

						// Text-content insertion replaces the anchor shape's inner XML with that
						// of mTempShape and returns early, so mTempBag is not applied.
						if (mAnchorKnobbie.Handle == KnobbieHandle.TextContentInsertion)
						{
							RunSetShapeInnerXmlOperation(mAnchorShape, mTempShape.XmlSource.InnerXml, insertOperation);

							mAnchorKnobbie = null;
							mAnchorShape = null;
							return;
						}
						else if (mAnchorKnobbie.IsConnectorTip)
						{
							// A connector tip dropped on no other shape is connected with mTempBag
							// and null targets before the property update below.
							mAnchorShape.Connect(mTempBag, null, mAnchorKnobbie, null, null);
						}

						// Text insertion uses the same property update as a move, but under the
						// name "Insert".
						if (mAnchorKnobbie.Handle == KnobbieHandle.TextInsertion)
							operation = insertOperation;

						RunSetShapePropertyOperation(mAnchorShape, mTempBag, operation);

						// Anchor state is cleared only after the update has been submitted.
						mAnchorKnobbie = null;
						mAnchorShape = null;
					}
				}

				// The base handler only sees releases of buttons other than the left, and only
				// from this generic branch. Every creation mode and each early return bypass it.
				if (e.Button != MouseButtons.Left)
					base.OnMouseUp(e);
			}
		}
		#endregion
	}
}
