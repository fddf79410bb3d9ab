/*
 * Renders the capture editor canvas in two ways and handles zoom, centering and rotation. The
 * OnPaint override paints the on-screen view: the page and background first, then image layers,
 * shapes, selection handles and live feedback for the shape being drawn, all under the current
 * scroll offset and zoom. DrawInto paints the same content without any editing aids, and
 * CreateBitmap uses it to produce a bitmap. The zoom helpers step the scale in fixed increments
 * and keep the view centred on a point stored in shape coordinates. The centering and rotation
 * command handlers gather one property change per selected shape and run them together as a single
 * Operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Media;
using TELTATRO.CommonDialogsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.ControlsKit.Panel.ShapePropertiesToolbar;
using TELTATRO.SpellCheckKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;
using TELTATRO.CssKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlConditionsKit.Dialog;

using TextBox = System.Windows.Controls.TextBox;
using ErrorProvider = System.Windows.Forms.ErrorProvider;
using TELTATRO.XmlConditionsKit.TypeConverters;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.AppKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.GradientEditorKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.ControlsKit;
using TELTATRO.XmlConditionsKit.TypeConverters.Render;
using TELTATRO.XmlConditionsKit.Render.Setters;

namespace TELTATRO.CaptureEditorKit
{
public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink,
IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView
        {

        /// <summary>
        /// Starts from the image rectangle and unions in the covered rectangle of each shape that
        /// is not conditionally hidden. If the image rectangle is empty, the first shape's
        /// rectangle replaces it. Example: an image at 0,0,100,100 and a shape covering 90,90,20,20
        /// give 0,0,110,110.
        /// </summary>
        protected virtual RectangleF ComputeCoveredRectangle(RectangleF imageRectangle)
        {
            RectangleF coveredRectangle = imageRectangle;

            foreach (Shape shape in AllShapes)
            {
                if(!shape.ConditionallyHidden)
                { 
                    RectangleF shapeRect = shape.ComputeCoveredRectangle(imageRectangle);
                    if (coveredRectangle.IsEmpty)
                    {
                        coveredRectangle = shapeRect;
                    }
                    else
                    {
                        coveredRectangle = RectangleF.Union(shapeRect, coveredRectangle);
                    }
                }
            }

            return coveredRectangle;
        }

        /// <summary>
        /// Sizes the bitmap to mDrawingSize and sets Printing so the page-break guides in
        /// PaintBackground are left out. A zero width or height makes the Bitmap constructor throw
        /// before the try block. If drawing fails, the bitmap is disposed and the exception is
        /// rethrown, so the caller owns the result only when the call succeeds.
        /// </summary>
        public Bitmap CreateBitmap()
        {
            int w = mDrawingSize.Width;
            int h = mDrawingSize.Height;
            Bitmap result = new Bitmap(w, h);

            try
            {
                using (Graphics g = Graphics.FromImage(result))
                {
                    DrawContext dc = new DrawContext(g);
                    dc.Printing = true;
                    this.DrawInto(dc);
                }

                return result;
            }
            catch
            {
                result.Dispose();
                result = null;
                throw;
            }
        }
        /// <summary>
        /// Paints the finished composition with no zoom, selection or editing feedback. The order
        /// is background, image shapes, bottom layer shapes, main collections, top layer shapes,
        /// then the trial mark, so each later step draws over the earlier ones.
        /// </summary>
        public void DrawInto(DrawContext g)
        {
			ShapeCollection.InitGraphics(g);

			PaintBackground(g);
			// The background above is painted before this translation and so stays at the drawing
			// origin. Shapes are then shifted by the image position minus the offset; for example,
			// position (20,10) and offset (5,5) shift them by (15,5).
			g.TranslateTransform(mImagePosition.X - mImageOffset.X, mImagePosition.Y - mImageOffset.Y);

			ShapePaintEventArgs se = new ShapePaintEventArgs(g, this);

			{
				se.BitmapDrawing = true;
				se.ImagePosition = mImagePosition;

				if (mImageShape != null)
				{
					// ProcessImage(true) runs before ProcessedImage is read, and the matching
					// ProcessImage(false) runs at the end of the method. The effect flags are
					// copied from the collections before the image shapes are painted, so the
					// image reflects whether any shape turns on blur, shade or grayscale.
					mImageShape.ProcessImage(true);
					se.Image = mImageShape.ProcessedImage;
					mImageShape.EnableBlurEffect = mCollections.AnyBlurImageEffectEnabled;
					mImageShape.EnableShadeEffect = mCollections.AnyShadeImageEffectEnabled;
					mImageShape.EnableGrayScaleEffect = mCollections.AnyGrayScaleImageEffectEnabled;
				}

				PaintImageShapes(se);
			}

			// EffectsAppliedImage is read only after the image shapes have been painted and is
			// passed on to the shape collections drawn next.
			if (mImageShape != null)
				se.EffectsAppliedImage = mImageShape.EffectsAppliedImage;

			if (BottomLayer != null && BottomLayer.Visible)
				BottomLayer.ShapesCollection.Draw(se);

			mCollections.Draw(se);

			if (TopLayer != null && TopLayer.Visible)
				TopLayer.ShapesCollection.Draw(se);

			// Drawn after all content so the trial mark stays on top.
			if (GlobalVariables.InTrial)
				ImageShape.MarkTrial(g, DrawingSize);


			if (mImageShape != null)
				mImageShape.ProcessImage(false);
		}

		/// <summary>
		/// Paints the interactive view. It translates by DisplayRectangle to apply scrolling,
		/// scales by mScale, then draws the page. If the mode is None it stops there. Otherwise it
		/// draws image shapes, grid, shapes, selection handles and the feedback for the current
		/// tool.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
            
            DrawContext dc = new DrawContext(g);
			ShapeCollection.InitGraphics(dc);

			dc.TranslateTransform(DisplayRectangle.X, DisplayRectangle.Y);
			
			dc.ScaleTransform(mScale, mScale);
			// Nearest-neighbour interpolation with half-pixel offset keeps magnified image pixels
			// as sharp blocks aligned to the pixel grid.
			dc.InnerGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			dc.InnerGraphics.PixelOffsetMode = PixelOffsetMode.Half;

			// Save and Restore confine the image-offset translation to the white page, background
			// and border. Shapes are then positioned by mImagePosition alone.
			IDrawContextState ds = dc.Save();

			dc.TranslateTransform(mImageOffset.X, mImageOffset.Y);
			dc.FillRectangle(Brushes.White, new Rectangle(Point.Empty, mDrawingSize));

			PaintBackground(dc);
			PaintBorder(dc);
			dc.Restore(ds);

			if(mMode == MouseMode.None)
			{
				return;
			}

			// The centre is recorded on every paint so a later SetScale can bring the same
			// shape-space point back to the middle of the view.
			UpdateCenterPoint();

			dc.TranslateTransform(mImagePosition.X, mImagePosition.Y);
            
            IEnumerable<Shape> shapesToPaint = VisibleShapes;

            // In Preview mode only mModeShapes go through the shape loop; the selected shape is
            // painted separately further down.
            if (mMode == MouseMode.Preview)
            {
                shapesToPaint = mModeShapes;
            }

            ShapePaintEventArgs se = new ShapePaintEventArgs(e, this);
            se.Selection = mSelection;
            se.DraggedSelection = mDraggedSelection;
            se.CutSelection = mCutSelection;
            se.HotShape = mHotShape;
            se.TempShape = mTempShape;
            se.HotKnobbie = this.HotKnobbie;

            if (mImageShape != null)
            {
                se.Image = mImageShape.ProcessedImage;
            }
            se.ImagePosition = mImagePosition;
            // Trajectories are hidden while shapes are being moved.
            se.DrawTrajectories = mSettings.DrawTrajectories && !mMoving;
            se.DrawActionIndicators = mSettings.DrawWarningIndicators;

            se.ShowInvisibleElements = true;
            se.ShowAnimationElements = true;

            if (SupportsConnectors)
            {
                // && binds tighter than ||, so this is true when the anchor knobbie is a connector
                // tip or when InLineLikeMode holds. The hot target is then shown with mLastKnobbie
                // replacing the hot knobbie set above.
                if (mAnchorKnobbie != null && mAnchorKnobbie.IsConnectorTip || InLineLikeMode)
                {
                    if (mHotTarget != null)
                    {
                        se.HotTarget = mHotTarget;
                        se.HotKnobbie = mLastKnobbie;
                    }
                }
            }

            if (SelectedShape != null)
            {
                se.RolloverShapes = SelectedShape.GetRolloverShapes();
            }

            // Half transparency dims the image so trajectory or preview content stands out against
            // it.
            if (mMode == MouseMode.Trajectory || mMode == MouseMode.Preview)
            {
                se.ImageTransparency = 0.5f;
            }

            if(Settings.DrawConditionIndicators)
            {
                se.ConditionTagProvider = GetConditionTagProvider();
            }

            if (mImageShape != null)
            {
                mImageShape.EnableBlurEffect = mCollections.AnyBlurImageEffectEnabled;
                mImageShape.EnableShadeEffect = mCollections.AnyShadeImageEffectEnabled;
                mImageShape.EnableGrayScaleEffect = mCollections.AnyGrayScaleImageEffectEnabled;
            }

            PaintImageShapes(se);

			// The grid is drawn after the image shapes but before any shape, so shapes overlap it.
			if (!dc.Printing && mSettings.Grid.Show)
				mSettings.Grid.Draw(dc, new Rectangle(Point.Empty, mDrawingSize));

            if (mImageShape != null)
            {
                se.EffectsAppliedImage = mImageShape.EffectsAppliedImage;
            }


            if (mMode == MouseMode.Trajectory)
            {
                if (SelectedShape != null)
                {
                    // The curve is rebuilt from the trajectory points on every paint, so it always
                    // matches the current points.
                    mTrajectoryCurve = new BezierCurve(mTrajectoryShape.Points);

                    mTrajectoryCurve.TryDrawCode(se, SelectedShape, false, true);
                }
            }
            else
            {
                // The overlay hook is called with the image offset applied; the translation is
                // undone right after so shapes keep their position.
                dc.TranslateTransform(mImageOffset.X, mImageOffset.Y);
                PaintBackgroundOverlay(dc);
                dc.TranslateTransform(-mImageOffset.X, -mImageOffset.Y);
            }

            // In Preview mode the selected shape is painted along with its selection handles even
            // though it is not in mModeShapes.
            if (mMode == MouseMode.Preview && SelectedShape != null)
            {
                SelectedShape.OnPaint(se);
                SelectedShape.OnPaintSelected(se);
            }

            bool returnEarly = false;

            // Collection content behind the current shapes is drawn before the shape loop; content
            // on top is drawn after the selection pass.
            mCollections.DrawBehindCurrent(se);

            foreach (Shape shape in shapesToPaint)
            {

                // The anchor shape is skipped in both cases because mTempShape is drawn in its
                // place after the selection pass.
                if (mMovingAnchoredTip && shape == mAnchorShape)
                {
                    continue;
                }

                if (mAnchorKnobbie != null && shape == mAnchorShape)
                {
                    continue;
                }

                if (mMode == MouseMode.Trajectory)
                {
                    // The check does not depend on the loop's shape, so in Trajectory mode it
                    // skips either every shape or none.
                    if(!mTrajectoryCurve.ShouldDrawSelectedShape())
                    {
                        continue;
                    }
                }

                if (mSettings.ShowShapes || shape == mHotShape)
                {
                    if (mMoving && mSelection.Contains(shape))
                    {
                        // A selected shape being dragged is drawn shifted by mMovingTranslation,
                        // for example (3,-2). The transform and se.MovingTranslation are both
                        // reset afterwards so the next shape is not offset.
                        dc.TranslateTransform(mMovingTranslation.X, mMovingTranslation.Y);
                        se.MovingTranslation = mMovingTranslation;
                        shape.OnPaint(se);
                        dc.TranslateTransform(-mMovingTranslation.X, -mMovingTranslation.Y);
                        se.MovingTranslation = Point.Empty;
                    }
                    else
                    {
                        shape.OnPaint(se);
                    }
				}
            }

            // Selection handles are drawn in a second pass so they sit above every shape; Preview
            // mode has none.
            if (mMode != MouseMode.Preview)
            {
                foreach (Shape shape in mSelection)
                {
                    if (mAnchorKnobbie != null && shape == mAnchorShape)
                    {
                        continue;
                    }

                    if (mMovingAnchoredTip && shape == mAnchorShape)
                    {
                        continue;
                    }

                    if (mMode == MouseMode.Trajectory)
                    {
                        if (!mTrajectoryCurve.ShouldDrawSelectedShape())
                        {
                            continue;
                        }
                    }
                    
                    if (mSettings.ShowShapes || shape == mHotShape)
                    {
                        if (mMoving)
                        {
                            dc.TranslateTransform(mMovingTranslation.X, mMovingTranslation.Y);
                            shape.OnPaintSelected(se);
                            dc.TranslateTransform(-mMovingTranslation.X, -mMovingTranslation.Y);
                        }
                        else
                        {
                            shape.OnPaintSelected(se);
                        }
                    }
                }

            	// This branch calls mTempShape without a null check, so it depends on mTempShape
            	// being set whenever mMovingAnchoredTip is true. returnEarly stops all creation
            	// feedback below after the on-top collection content is drawn.
            	if (mMovingAnchoredTip)
            	{
            		mTempShape.OnPaint(se);
            		mTempShape.OnPaintSelected(se);

					returnEarly = true;
            	}
            	else if(mAnchorKnobbie != null && mTempShape != null)
            	{
            		mTempShape.OnPaint(se);
            		mTempShape.OnPaintSelected(se);
            	}
            }

            mCollections.DrawOnTopOfCurrent(se);

			if(returnEarly)
				return;
			

			// Only the first branch whose mode matches runs. If that branch finds mNewRectangle
			// empty, no other branch is tried, including the rubber band. Most branches outline
			// the rectangle being dragged in orange-red and return.
			if(InNewRectangleMode && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Image && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Rectangle && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Polygon && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
            else if (mMode == MouseMode.Button && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Clock && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Line && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Checkbox && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Radiobutton && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Arrow && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.EditBox && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.QuestionText && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.QuestionImage && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Copy && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Paste && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.EraseExcludingTransparentPixels && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.FillIncludingTransparentPixels && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					// The fill mode first fills the area white to preview it, then outlines it.
					dc.FillRectangle(Brushes.White, mNewRectangle);
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
            else if (mMode == MouseMode.GenerateAppearanceEvents && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Animation && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					// The animation tool draws its indicator at the rectangle's top-left corner
					// instead of an outline.
					AnimationShape.DrawIndicator(dc, mNewRectangle.X, mNewRectangle.Y);
					return;
				}
			}
			else if(mMode == MouseMode.AppearanceEventTargetShape && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.ActionTargetShape && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.ActionGoalShape && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Action && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.TimeLimit && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.CaptureController && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawRectangle(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}
			else if(mMode == MouseMode.Ellipse && mMouseIsDown)
			{
				if(!mNewRectangle.IsEmpty)
				{
					dc.DrawEllipse(System.Drawing.Pens.OrangeRed, mNewRectangle);
					return;
				}
			}

			else if((mMode == MouseMode.Polyline || mMode == MouseMode.NewPolygon || mMode == MouseMode.NewArrow || mMode == MouseMode.NewSplitArrow) && mNewPoints.Count > 0)
			{
				// The current mouse point is appended for a moment so the trailing segment follows
				// the cursor, then removed so mNewPoints keeps only placed points. Because Count
				// is above zero, at least two points are drawn. Example: placed A,B with the
				// cursor at C draws A-B-C and leaves A,B.
				mNewPoints.Add(mMovingKnobbie);
				dc.DrawLines(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(mMode == MouseMode.BSpline && mNewPoints.Count > 0)
			{
				mNewPoints.Add(mMovingKnobbie);
				// Same append-and-remove as above, but drawn as a smooth curve through the points.
				dc.DrawCurve(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(InSingleLineSegmentMode && mNewPoints.Count > 0)
			{
				mNewPoints.Add(mMovingKnobbie);
				dc.DrawLines(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(InMultiLineSegmentMode && mNewPoints.Count > 0)
			{
				mNewPoints.Add(mMovingKnobbie);
				dc.DrawLines(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(mMode == MouseMode.Freehand && mNewPoints.Count > 0)
			{
				mNewPoints.Add(mMovingKnobbie);
				dc.DrawLines(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(mMode == MouseMode.Scribble && mNewPoints.Count > 0)
			{
				mNewPoints.Add(mMovingKnobbie);
				dc.DrawLines(System.Drawing.Pens.OrangeRed, mNewPoints.ToArray());
				mNewPoints.RemoveAt(mNewPoints.Count - 1);
				return;
			}
			else if(mRubberbandSelecting && !mNewRectangle.IsEmpty)
			{
				// The rubber band uses a light blue fill and a black outline, both at alpha 50 so
				// the shapes underneath stay visible. The pen and brush are disposed after
				// drawing.
				Color c1 = Color.FromArgb(50, Color.LightBlue);
				Color c2 = Color.FromArgb(50, Color.Black);

				using(Pen p = new Pen(c2))
				using(SolidBrush b = new SolidBrush(c1))
				{
					dc.FillRectangle(b, mNewRectangle);
					dc.DrawRectangle(p, mNewRectangle);
				}
			}
		}

		/// <summary>
		/// Paints at the origin over the full drawing size. The gray trajectory backdrop is drawn
		/// first so the background shape's canvas can paint over it.
		/// </summary>
		protected virtual void PaintBackground(DrawContext g)
		{
			Rectangle r;
			r = new Rectangle();
			r.Size = mDrawingSize;

			if(mMode == MouseMode.Trajectory)
			{
				using(Brush b1 = new SolidBrush(Color.DarkGray))
					g.FillRectangle(b1, r);
			}

			if(VisibleBackgroundShape != null)
				VisibleBackgroundShape.PaintCanvas(g, r);


			// Page-break guides appear only on screen, for one branding value, when the setting is
			// on and a CaptureEditor exists.
			if(!g.Printing && Branding.Name == Brand.Avritix && Settings.DrawPageBreaks && this.CaptureEditor != null)
			{
				Rectangle rr = this.CaptureEditor.GetInnerPrintPage();
				int dx = rr.Width;
				int dy = rr.Height;

				using(Pen penBreak = new Pen(Brushes.DarkGray, 1))
				{
					penBreak.DashStyle = DashStyle.Dash;

					// Dashed lines are drawn at each multiple of the page size strictly inside the
					// drawing. Example: an 800x1000 page on a 1700x2500 drawing gives horizontal
					// lines at 1000 and 2000 and vertical lines at 800 and 1600. The loops advance
					// by the page size, so they rely on a positive page width and height.
					while(dy < DrawingSize.Height)
					{
						g.DrawLine(penBreak, 0, dy, DrawingSize.Width, dy);
						dy += rr.Height;
					}

					while(dx < DrawingSize.Width)
					{
						g.DrawLine(penBreak, dx, 0, dx, DrawingSize.Height);
						dx += rr.Width;
					}
				}
			}
		}   

		protected virtual void PaintBorder(DrawContext g)
		{
			// old builds just have it in the image in the info
			if(Branding.Name == Brand.AccessOne)
				return;

			// The computed border is drawn in black over the whole drawing rectangle.
			if(VisibleComputedBorder != null)
				VisibleComputedBorder.Draw(g, new Rectangle(Point.Empty, mDrawingSize), Color.Black);
		}

        private void PaintImageShapes(ShapePaintEventArgs se)
        {
            // Layers are painted bottom, main, then top, and a layer is painted only when it
            // exists and is visible.
            if ((BottomLayer != null) && BottomLayer.Visible)
            {
                PaintImageShape(BottomLayer.ImageShape, se);
            }

            PaintImageShape(mImageShape, se);

            if ((TopLayer != null) && TopLayer.Visible)
            {
                PaintImageShape(TopLayer.ImageShape, se);
            }
        }

		/// <summary>
		/// Returns without drawing when the image shape, its image or the image's pixel format is
		/// missing.
		/// </summary>
		private void PaintImageShape(ImageShape imageShape, ShapePaintEventArgs se)
		{
			if(imageShape == null)
				return;

			if(imageShape.Image == null)
				return;

			if(imageShape.Image.PixelFormat == PixelFormat.Undefined)
				return;


			// The scale factors map the image's pixel size onto mImageSize. Example: a 400x300
			// image with mImageSize 800x600 gives fx = fy = 2.
			float fx = (float)mImageSize.Width / (float)imageShape.Image.Width;
			float fy = (float)mImageSize.Height / (float)imageShape.Image.Height;

			// We use this for mouse coordinates.  When you drag a point the mouse coordinates are in the view, scaled coordinates but the content is original size
			if(ImageShape == imageShape) 
			{
				se.ImageScaleX = fx;
				se.ImageScaleY = fy;
			}

			var pb = se.PaintBorder;

			// The previous PaintBorder value is saved above and restored at the end, so only this
			// image shape sees the changed value. It is true only for one branding value, and only
			// when this shape's computed border is the visible border.
			se.PaintBorder = Branding.Name == Brand.AccessOne && imageShape.Style.ComputedBorder == VisibleComputedBorder;


			// This is an exact float comparison, so only factors of exactly 1 skip the scale
			// transform. Otherwise the transform is wrapped in Save and Restore so it does not
			// leak into later drawing.
			if(fx == 1f && fy == 1f)
			{
				imageShape.OnPaint(se);
			}
			else
			{
				DrawContext g = se.InnerContext;
				IDrawContextState ds = g.Save();
				g.ScaleTransform(fx, fy);

				imageShape.OnPaint(se);
				g.Restore(ds);
			}

			se.PaintBorder = pb;
		}


		/// <summary>
		/// This is an empty hook that a subclass can override. OnPaint calls it outside Trajectory
		/// mode with the image offset applied.
		/// </summary>
		protected virtual void PaintBackgroundOverlay(DrawContext g)
		{
		}


		private void ZoomIn()
		{
			// The scale is held in thousandths. Below 1 it rises to the next multiple of 125; at 1
			// or above, to the next multiple of 1000. It always moves, even when already aligned:
			// 500 becomes 625, 700 becomes 750, and 1000 becomes 2000.
			int percent = (int)(mScale * 1000);

			if(mScale < 1)
			{
				percent += 125 - (percent % 125);
			}
			else
			{
				percent += 1000 - (percent % 1000);
			}

			SetScale(percent / 1000f);
		}

		private void ZoomOut()
		{
			// At 1 or below, an aligned value drops by 125 and an unaligned one drops to the
			// multiple below it. Above 1, whole thousands are used. Examples: 1000 becomes 875,
			// 2500 becomes 2000, and 3000 becomes 2000. A result of 0 is raised to MinScale by
			// SetScale.
			int percent = (int)(mScale * 1000);

			if(mScale <= 1)
			{
				if(percent % 125 == 0)
				{
					percent -= 125;
				}
				else
				{
					percent -= (percent % 125);
				}
			}
			else
			{
				if(percent % 1000 == 0)
				{
					percent -= 1000;
				}
				else
				{
					percent -= (percent % 1000);
				}
			}

			SetScale(percent / 1000f);
		}

		private void SetScale(float newScale)
		{
			// The scale is clamped to the range from MinScale to MaxScale. Nothing happens if the
			// clamped value equals the current scale.
			newScale = Math.Max(newScale, MinScale);
			newScale = Math.Min(newScale, MaxScale);

			if(mScale != newScale)
			{
				mScale = newScale;
				mScaleMode = ScaleMode.Custom;
				// The scale mode switches to Custom, and the drawing size is recomputed before the
				// view is recentred and repainted.
				ComputeDrawingSize(true);
				AdjustCenterPoint();
				Invalidate();
			}
		}

		private void UpdateCenterPoint()
		{
			// center point gets stored in shape coordinates to keep it stable 
			// during view zooming/resizing
			mCenter = PointToShape(ClientRectangleCenter);
		}

		// we got a new scale, draw shape copy corresponding to mCenter at center
		// of client rectangle
		private void AdjustCenterPoint()
		{
			// The stored centre is mapped back to client coordinates, and its distance from the
			// client centre is the scroll needed. The AutoScrollPosition getter returns negative
			// offsets while the setter takes positive ones, so subtracting the current value adds
			// the existing scroll. Example: scrolled 100, centre now at 450 with client centre 300
			// gives dx 150 and a new position of 250.
			Point newCenterPoint = FromShapePoint(mCenter);
			Point clientRectangleCenter = ClientRectangleCenter;
			int dx = newCenterPoint.X - clientRectangleCenter.X;
			int dy = newCenterPoint.Y - clientRectangleCenter.Y;

			AutoScrollPosition = new Point(dx - AutoScrollPosition.X, dy - AutoScrollPosition.Y);
		}

		protected bool OnEditRectangleCenteredOnCanvasCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				// During the update pass the handler only reports whether the command is enabled,
				// and returns.
				cc.Enabled = mMode == MouseMode.Selection && Selection.CanSetAppearance && Selection.CanChangeRectangle && Selection.Count > 0;
				return true;
			}

            Size size = DrawingSize;
			Operation oper = this.StartOperation(cc.Command.OperationName);
          

			foreach(Shape shape in Selection)
			{
				RectangleF r = shape.DefiningRectangle;

				if(r.IsEmpty)
					continue;

				// Each shape with a non-empty defining rectangle is moved so its rectangle is
				// centred on the drawing, with the result truncated to int. Example: an 800x600
				// drawing and a 200x100 shape give X 300 and Y 250. All changes run under the one
				// Operation started before the loop.
				int x = (int)(size.Width / 2.0 - shape.DefiningRectangle.Width / 2.0);
				int y = (int)(size.Height / 2.0 - shape.DefiningRectangle.Height / 2.0);

				RunSetShapePropertyOperation(shape, "X", x, null);
				RunSetShapePropertyOperation(shape, "Y", y, null);

			}

			oper.Run();
											
			return true;
		}

		protected bool OnEditRectangleHorizontallyCenteredOnCanvasCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mMode == MouseMode.Selection && Selection.CanSetAppearance && Selection.CanChangeRectangle && Selection.Count > 0;
				return true;
			}

			Size size = DrawingSize;
			Operation oper = this.StartOperation(cc.Command.OperationName);

			foreach(Shape shape in Selection)
			{
				RectangleF r = shape.DefiningRectangle;

				if(r.IsEmpty)
					continue;

				// Same rule as above, but only X is changed.
				int x = (int)(size.Width / 2.0 - shape.DefiningRectangle.Width / 2.0);

				RunSetShapePropertyOperation(shape, "X", x, null);
			}

			oper.Run();
											
			return true;
		}


		protected bool OnEditRectangleVerticallyCenteredOnCanvasCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mMode == MouseMode.Selection && Selection.CanSetAppearance && Selection.CanChangeRectangle && Selection.Count > 0;
				return true;
			}

			Size size = DrawingSize;
			Operation oper = this.StartOperation(cc.Command.OperationName);

			foreach(Shape shape in Selection)
			{
				RectangleF r = shape.DefiningRectangle;

				if(r.IsEmpty)
					continue;

				// Same rule as above, but only Y is changed.
				int y = (int)(size.Height / 2.0 - shape.DefiningRectangle.Height / 2.0);

				RunSetShapePropertyOperation(shape, "Y", y, null);
			}

			oper.Run();
											
			return true;
		}




		protected bool OnFormatRotate1ClockwiseCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mSelection.CanRotate;
				return true;
			}

			// Positive degree deltas turn clockwise. The counterclockwise handlers below pass the
			// same amounts negated.
			RunRotateOperation(1, cc.Command.OperationName);

			return true;
        }
        
        protected bool OnFormatRotate45ClockwiseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSelection.CanRotate;
                return true;
            }

            RunRotateOperation(45, cc.Command.OperationName);

            return true;
        }

		protected bool OnFormatRotate90ClockwiseCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mSelection.CanRotate;
				return true;
			}

			RunRotateOperation(90, cc.Command.OperationName);

			return true;
		}

		protected bool OnFormatRotate1CounterClockwiseCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mSelection.CanRotate;
				return true;
			}

			RunRotateOperation(-1, cc.Command.OperationName);
	
			return true;
		}

        protected bool OnFormatRotate45CounterClockwiseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSelection.CanRotate;
                return true;
            }

            RunRotateOperation(-45, cc.Command.OperationName);

            return true;
        }

		protected bool OnFormatRotate90CounterClockwiseCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mSelection.CanRotate;
				return true;
			}

			RunRotateOperation(-90, cc.Command.OperationName);

			return true;
		}

		protected bool OnFormatRotateResetCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled = mSelection.CanRotate;
				return true;
			}

			// Reset passes null as the new Rotate value for the whole selection.
			RunShapeSelectionOperation("Rotate", null, cc.Command.OperationName);

			return true;
		}

		protected void RunRotateOperation(int da, string pretty)
		{
			Operation oper = this.StartOperation(pretty);

			foreach(Shape shape in Selection)
			{
				PropertyBag dct = new PropertyBag();

				// The current Rotate attribute is read as 0 when absent, and the delta is added.
				// The C# remainder keeps the dividend's sign, so results stay between -359 and
				// 359. Examples: 350+45 gives 35, 10-45 stays -35, and -350-90 gives -80.
				int rotation = shape.LookupAttributeInt("Rotate", 0);
				int newRotation = rotation + da;
				newRotation %= 360;

				PropertyPath p = new PropertyPath("attribute", "Rotate");
				dct[p] = newRotation;

				// One PropertyChange per selected shape is added to the Operation, and all of them
				// run together in the single oper.Run call.
				PropertyChange change = new PropertyChange(shape, dct);
				oper.AddChange(change);
			}

			oper.Run();

		}
    }
}
