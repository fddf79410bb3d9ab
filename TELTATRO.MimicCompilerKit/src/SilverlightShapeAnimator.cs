/*
 * Generates Silverlight XAML animation nodes for one shape inside a frame: the shape's own move or
 * shake animation, a click pulse for moving cursors, and its In and Out appearance effects
 * (discrete switch, fade, or a four-corner clip reveal). Animate is the entry point and acts only
 * on time-spanned shapes, choosing a path by shape type. Each storyboard is either one of the
 * shape canvas's own resources (caption bubbles, paused cursors) or the frame's storyboard, whose
 * timeline is the whole frame. In/Out keyframes are first built into detached elements and
 * appended to the chosen storyboard only if they received keyframes. The steps share state through
 * the fields below, so storyboards must be chosen before the clip is built, and the clip before
 * the detached nodes are created.
 */
using System;
using System.Drawing;
using System.Text;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
	/// <summary>
	/// Holds per-shape state that Animate fills in as it runs; calling Animate a second time adds a
	/// second set of nodes to the same canvas and storyboards.
	/// </summary>
	internal sealed class SilverlightShapeAnimator
	{
		/// <summary>
		/// Only stores the four references; no XAML is created until Animate runs.
		/// </summary>
		public SilverlightShapeAnimator(
			XamlXmlNodeWrapper frameCanvas,
			XamlXmlNodeWrapper frameAnimationStoryboard,
			XamlXmlNodeWrapper shapeCanvas,
			Shape sourceShape)
		{
			this.mSourceShape = sourceShape;
			this.mShapeCanvas = shapeCanvas;

			this.mFrameCanvas = frameCanvas;
			this.mFrameAnimationStoryboard = frameAnimationStoryboard;
		}

		public void Animate()
		{
			// Shapes that are not time-spanned get no animation nodes at all.
			if (this.SourceShape.TimeSpanned)
			{
				// Typing boxes get only the begin-typing marker, never a shape animation or In/Out
				// effects.
				if (this.SourceShape is TypingBoxShape)
				{
					this.GenerateTypingAnimation();
				}
				else
				{
					// LoadAnimation is called before both generators that read Animation,
					// InAnimation and OutAnimation.
					this.SourceShape.LoadAnimation();
					this.GenerateShapeAnimation();
					this.GenerateInOutEffects();
				}
			}
		}

		#region Private Implementation
		/// <summary>
		/// Adds a marker storyboard to the frame storyboard, but only when the shape has a
		/// non-empty TypedText attribute.
		/// </summary>
		private void GenerateTypingAnimation()
		{
			String typedText = this.SourceShape.GetSourceAttributeString("TypedText", "");
			if (!String.IsNullOrEmpty(typedText))
            {
                XamlXmlNodeWrapper begin = this.FrameAnimationStoryboard.AddChild("Storyboard");
                begin.Name = this.ShapeCanvas.Name + "_BeginTyping";
                // With zero duration the marker completes at its begin time, so
                // FMimicOnTypingBegin fires at the shape's computed start in the frame.
                begin.BeginTimeMS = this.SourceShape.ComputedStartTime;
                begin.DurationMS = 0;
				begin.Completed = "FMimicOnTypingBegin";
            }
		}

		/// <summary>
		/// Cursors and typing boxes are excluded by IgnoreInOutEffects. The three steps must keep
		/// this order: the animations need the storyboards, and the detached clip animations need
		/// the clip nodes and the ShapeCanvasIsClipped flag.
		/// </summary>
		private void GenerateInOutEffects()
		{
			if (!this.IgnoreInOutEffects)
			{
				this.GenerateInOutEffectsStoryboards();
				this.GenerateShapeCanvasClip();
				this.GenerateInOutAnimations();
			}
		}

		/// <summary>
		/// When the shape has no Animation, ShapeAnimationStoryboard stays unset and neither branch
		/// below runs, because both test the Animation's type.
		/// </summary>
		private void GenerateShapeAnimation()
		{
			this.GenerateShapeAnimationStoryboard();
			if (this.AnimationIsMoveAnimation)
			{
				this.GenerateMoveAnimation();
				// The click pulse is only added for cursors that also move.
				if (this.SourceShape is CursorOvalShape) { this.GenerateCursorClickEffectAnimation(); }
			}
			else if (this.SourceShape.Animation is ShakeAnimation)
			{
				this.GenerateShakeAnimation();
			}
		}

		/// <summary>
		/// Rollover and input-hint bubbles get separate In and Out storyboards in the canvas
		/// resources, other caption bubbles get one combined storyboard there, and every other
		/// shape writes its effects straight into the frame storyboard.
		/// </summary>
		private void GenerateInOutEffectsStoryboards()
		{
			if (this.ShapeIsCaptionBubble)
			{
				if (this.ShapeIsRolloverCaptionBubble)
				{
					this.InEffectStoryboard = this.ShapeCanvas.Resources.AddChild("Storyboard");
                    this.InEffectStoryboard.Name = SilverlightCompiler.GetSilverlightInEffectName(this.ShapeCanvas.Name);
                    this.OutEffectStoryboard = this.ShapeCanvas.Resources.AddChild("Storyboard");
                    this.OutEffectStoryboard.Name = SilverlightCompiler.GetSilverlightOutEffectName(this.ShapeCanvas.Name);
				}
				else
				{
					this.InOutEffectStoryboard = this.ShapeCanvas.Resources.AddChild("Storyboard");
					this.InOutEffectStoryboard.Name = SilverlightCompiler.GetSilverlightInOutEffectName(this.ShapeCanvas.Name);
                    // Only the input-success bubble's combined storyboard reports completion,
                    // through FMimicOnSuccessMessageCompleted.
                    if (this.SourceShape is InputSuccessCaptionBubbleShape)
					{
						this.InOutEffectStoryboard.Completed = "FMimicOnSuccessMessageCompleted";
					}
				}
			}
			else
			{
				// Sharing the frame storyboard means these effect keyframes use absolute times on
				// the frame's timeline.
				this.InOutEffectStoryboard = this.FrameAnimationStoryboard;
			}
		}

		/// <summary>
		/// Caption bubbles and paused cursors get a storyboard in the canvas resources; other
		/// shapes with an EndAction get a child storyboard inside the frame storyboard; the rest
		/// reuse the frame storyboard itself. A name is assigned only when a separate storyboard is
		/// created.
		/// </summary>
		private void GenerateShapeAnimationStoryboard()
		{
			if (this.SourceShape.Animation != null)
			{
				if (this.ShapeIsCaptionBubble || this.ShapeIsPausedCursor || this.ShapeHasEndAction)
				{
					if (this.ShapeIsCaptionBubble || this.ShapeIsPausedCursor)
					{
						this.ShapeAnimationStoryboard = this.ShapeCanvas.Resources.AddChild("Storyboard");
					}
					else if (this.ShapeHasEndAction)
					{
						this.ShapeAnimationStoryboard = this.FrameAnimationStoryboard.AddChild("Storyboard");
					}
					// A caption bubble or paused cursor that also has an EndAction keeps its
					// resource storyboard and gains the Completed handler as well.
					if (this.ShapeHasEndAction)
					{
						this.ShapeAnimationStoryboard.Completed = "FMimicOnShapeAnimationCompleted";
					}
                    this.ShapeAnimationStoryboard.Name = SilverlightCompiler.GetSilverlightAnimationName(this.ShapeCanvas.Name);
				}
				else
				{
					this.ShapeAnimationStoryboard = this.FrameAnimationStoryboard;
				}
			}
		}

		/// <summary>
		/// Builds a clip only when an In or Out effect is a reveal: a PathFigure starting at the NW
		/// corner plus NE, SE and SW line segments, initially covering the full canvas. Example: a
		/// 200 by 100 canvas gives (0,0), (200,0), (200,100), (0,100).
		/// </summary>
		private void GenerateShapeCanvasClip()
		{
			if (this.SourceShape.InAnimation is RevealAnimation ||
				this.SourceShape.OutAnimation is RevealAnimation)
			{
				this.ClipPathFigure = this.ShapeCanvas.AddChild("Canvas.Clip").AddChild("PathGeometry").AddChild("PathFigure");
				// Names derived from the canvas name let the clip animations target these nodes
				// with StoryboardTargetName.
				this.ClipPathFigure.Name = this.ShapeCanvas.Name + "_NWClip";
				this.ClipPathFigure.SetStartPoint(0, 0);
				XamlXmlNodeWrapper figureSegments = this.ClipPathFigure.AddChild("PathFigure.Segments");
				this.NEClip = figureSegments.AddChild("LineSegment");
				this.NEClip.Name = this.ShapeCanvas.Name + "_NEClip";
				this.NEClip.SetPoint(this.ShapeWidth, 0);
				this.SEClip = figureSegments.AddChild("LineSegment");
				this.SEClip.Name = this.ShapeCanvas.Name + "_SEClip";
				this.SEClip.SetPoint(this.ShapeWidth, this.ShapeHeight);
				this.SWClip = figureSegments.AddChild("LineSegment");
				this.SWClip.Name = this.ShapeCanvas.Name + "_SWClip";
				this.SWClip.SetPoint(0, this.ShapeHeight);
				// This flag gates creating and appending the four clip animations later.
				this.ShapeCanvasIsClipped = true;

			}
		}

		/// <summary>
		/// In keyframes are built first. Rollover bubbles flush them into the In storyboard and
		/// start fresh nodes, so their Out keyframes go to the Out storyboard. For every other
		/// shape, In and Out keyframes accumulate in the same nodes and are appended together to
		/// the combined storyboard.
		/// </summary>
		private void GenerateInOutAnimations()
		{
			// Fresh detached nodes are required because the effect generators only add keyframes
			// and never clear them.
			this.GenerateNewOrphanAnimationNodes();

			// In animation
			if (this.SourceShape.InAnimation is RevealAnimation)
			{
				this.GenerateOrphanRevealAnimation(true);
			}
			else if (this.SourceShape.InAnimation is FadeAnimation)
			{
				this.GenerateOrphanFadeAnimation(true);
			}
			else
			{
				// Any In animation that is neither reveal nor fade, including none, falls back to
				// a discrete opacity switch.
				this.GenerateOrphanDiscreteAnimation(true);
			}

			if (this.ShapeIsRolloverCaptionBubble)
			{
				this.AppendOrphanAnimationNodes(this.InEffectStoryboard);
				this.GenerateNewOrphanAnimationNodes();
			}

			// Out animation
			if (this.SourceShape.OutAnimation is RevealAnimation)
			{
				this.GenerateOrphanRevealAnimation(false);
			}
			else if (this.SourceShape.OutAnimation is FadeAnimation)
			{
				this.GenerateOrphanFadeAnimation(false);
			}
			else
			{
				this.GenerateOrphanDiscreteAnimation(false);
			}

			if (this.ShapeIsRolloverCaptionBubble)
			{
				this.AppendOrphanAnimationNodes(this.OutEffectStoryboard);
			}
			else
			{
				this.AppendOrphanAnimationNodes(this.InOutEffectStoryboard);
			}
		}

		/// <summary>
		/// Starts the click effect CursorClickEffectDuration before the cursor's end. A paused
		/// cursor's storyboard starts at its own time zero, so it uses ShapeTimespan; otherwise the
		/// absolute end in the frame is used. Example: FrameTimeLength 5000, EndTimePercent 0.8,
		/// duration 400 gives 4000 - 400 = 3600.
		/// </summary>
		private void GenerateCursorClickEffectAnimation()
		{
			int clickEffectBeginTime;
			if (this.ShapeIsPausedCursor)
			{
				clickEffectBeginTime = this.ShapeTimespan - this.CursorClickEffectDuration;
			}
			else
			{
				clickEffectBeginTime = (int)Math.Round(this.SourceShape.FrameTimeLength * this.SourceShape.EndTimePercent) - this.CursorClickEffectDuration;
			}

			// The zero-duration FMimicOnCursorClick marker is added only when the
			// EnableSoundEffect style property is true, which is also its default.
			if (this.SourceShape.GetStylePropertyBool("EnableSoundEffect", true))
			{
				XamlXmlNodeWrapper begin = this.ShapeAnimationStoryboard.AddChild("Storyboard");
				begin.Name = this.ShapeCanvas.Name + "_BeginCursorClick";
				begin.BeginTimeMS = clickEffectBeginTime;
				begin.DurationMS = 0;
				begin.Completed = "FMimicOnCursorClick";
			}

			// Pulses the ellipse's opacity from 1 minus Transparency up to 1 and back. Half the
			// duration each way with AutoReverse makes the whole pulse last
			// CursorClickEffectDuration, for example 200 ms up and 200 ms down.
			XamlXmlNodeWrapper opacity = this.ShapeAnimationStoryboard.AddChild("DoubleAnimation");
			opacity.StoryboardTargetName = SilverlightCompiler.GetSilverlightEllipseName(this.ShapeCanvas.Name);
			opacity.StoryboardTargetProperty = "Opacity";
			opacity.SetFromTo((double)(1 - this.SourceShape.Style.Transparency), 1);
			opacity.DurationMS = this.CursorClickEffectDuration / 2;
			opacity.AutoReverse = true;
			opacity.BeginTimeMS = clickEffectBeginTime;

		}

		/// <summary>
		/// A paused cursor's storyboard runs on its own, so its move starts at 0. Cursors shorten
		/// the move by the click duration so motion ends as the click begins. Example:
		/// ShapeTimespan 2000 gives a 1600 ms move, and the click starts at 1600.
		/// </summary>
		private void GenerateMoveAnimation()
		{
			int begin = this.SourceShape.ComputedStartTime;
			int length = this.ShapeTimespan;
			if (this.SourceShape is CursorOvalShape)
			{
				if (this.ShapeIsPausedCursor)
				{
					begin = 0;
				}
				length -= this.CursorClickEffectDuration;
			}

			// An axis is animated only when the trajectory moves along it; this also keeps
			// GetTrajectoryKeySpline from dividing by a zero span.
			if (this.SourceShape.TrajectoryCurve.Start.X != this.SourceShape.TrajectoryCurve.End.X)
			{
				XamlXmlNodeWrapper animation = this.ShapeAnimationStoryboard.AddChild("DoubleAnimationUsingKeyFrames");
				animation.StoryboardTargetName = this.ShapeCanvas.Name;
				animation.StoryboardTargetProperty = "(Canvas.Left)";
				// Caption bubbles run their movement in their own storyboard, so no frame-relative
				// BeginTime is set for them.
				if (!this.ShapeIsCaptionBubble)
				{
					animation.BeginTimeMS = begin;
				}
				animation.DurationMS = length;
				// A single spline keyframe at the end of the duration carries the whole move, and
				// its KeySpline shapes the easing along this axis.
				XamlXmlNodeWrapper xframe = animation.AddChild("SplineDoubleKeyFrame");
				xframe.SetValue(this.ShapeXTrajectoryEndValue);
				xframe.KeySpline = this.ShapeXTrajectoryKeySpline;
				xframe.KeyTimeMS = length;
			}
			if (this.SourceShape.TrajectoryCurve.Start.Y != this.SourceShape.TrajectoryCurve.End.Y)
			{
				XamlXmlNodeWrapper animation = this.ShapeAnimationStoryboard.AddChild("DoubleAnimationUsingKeyFrames");
				animation.StoryboardTargetName = this.ShapeCanvas.Name;
				animation.StoryboardTargetProperty = "(Canvas.Top)";
				if (!this.ShapeIsCaptionBubble)
				{
					animation.BeginTimeMS = begin;
				}
				animation.DurationMS = length;
				XamlXmlNodeWrapper yframe = animation.AddChild("SplineDoubleKeyFrame");
				yframe.SetValue(this.ShapeYTrajectoryEndValue);
				yframe.KeySpline = this.ShapeYTrajectoryKeySpline;
				yframe.KeyTimeMS = length;
			}
		}

		/// <summary>
		/// Only reached when Animation is a ShakeAnimation, so the cast result is non-null. Each
		/// non-zero axis oscillates between the current canvas position and that position plus the
		/// delta, auto-reversing and repeating forever.
		/// </summary>
		private void GenerateShakeAnimation()
		{
			ShakeAnimation sa = this.SourceShape.Animation as ShakeAnimation;
			if (sa.DeltaX != 0)
			{
				XamlXmlNodeWrapper animation = this.ShapeAnimationStoryboard.AddChild("DoubleAnimation");
				animation.StoryboardTargetName = this.ShapeCanvas.Name;
				animation.StoryboardTargetProperty = "(Canvas.Left)";
				animation.SetFrom(this.ShapeCanvas.CanvasLeft);
				animation.SetTo(this.ShapeCanvas.CanvasLeft + sa.DeltaX);
				animation.DurationMS = sa.DurationMS;
				animation.AutoReverse = true;
				animation.RepeatForever = true;
			}
			if (sa.DeltaY != 0)
			{
				XamlXmlNodeWrapper animation = this.ShapeAnimationStoryboard.AddChild("DoubleAnimation");
				animation.StoryboardTargetName = this.ShapeCanvas.Name;
				animation.StoryboardTargetProperty = "(Canvas.Top)";
				animation.SetFrom(this.ShapeCanvas.CanvasTop);
				animation.SetTo(this.ShapeCanvas.CanvasTop + sa.DeltaY);
				animation.DurationMS = sa.DurationMS;
				animation.AutoReverse = true;
				animation.RepeatForever = true;
			}
		}

		private void GenerateNewOrphanAnimationNodes()
		{
			// Created in the frame canvas's document and namespace but not attached to any parent,
			// so they become part of the XAML only when AppendOrphanAnimationNodes adds them.
			this.OpacityAnimation = new XamlXmlNodeWrapper(
				XmlDocumentWrapper.CreateElement(this.FrameCanvas.Node.OwnerDocument, "DoubleAnimationUsingKeyFrames",
				this.FrameCanvas.Node.NamespaceURI));
			this.OpacityAnimation.StoryboardTargetName = this.ShapeCanvas.Name;
			this.OpacityAnimation.StoryboardTargetProperty = "Opacity";

			// Without a clip the four clip animation fields are not assigned here, which is why
			// AppendOrphanAnimationNodes checks the same flag.
			if (this.ShapeCanvasIsClipped)
			{
				this.NWClipAnimation = new XamlXmlNodeWrapper(
					XmlDocumentWrapper.CreateElement(this.FrameCanvas.Node.OwnerDocument, "PointAnimationUsingKeyFrames",
					this.FrameCanvas.Node.NamespaceURI));
				// The NW corner is the PathFigure's StartPoint, while the other three corners are
				// LineSegment Point values.
				this.NWClipAnimation.StoryboardTargetName = this.ClipPathFigure.Name;
				this.NWClipAnimation.StoryboardTargetProperty = "StartPoint";

				this.NEClipAnimation = new XamlXmlNodeWrapper(
					XmlDocumentWrapper.CreateElement(this.FrameCanvas.Node.OwnerDocument, "PointAnimationUsingKeyFrames",
					this.FrameCanvas.Node.NamespaceURI));
				this.NEClipAnimation.StoryboardTargetName = this.NEClip.Name;
				this.NEClipAnimation.StoryboardTargetProperty = "Point";

				this.SEClipAnimation = new XamlXmlNodeWrapper(
					XmlDocumentWrapper.CreateElement(this.FrameCanvas.Node.OwnerDocument, "PointAnimationUsingKeyFrames",
					this.FrameCanvas.Node.NamespaceURI));
				this.SEClipAnimation.StoryboardTargetName = this.SEClip.Name;
				this.SEClipAnimation.StoryboardTargetProperty = "Point";

				this.SWClipAnimation = new XamlXmlNodeWrapper(
					XmlDocumentWrapper.CreateElement(this.FrameCanvas.Node.OwnerDocument, "PointAnimationUsingKeyFrames",
					this.FrameCanvas.Node.NamespaceURI));
				this.SWClipAnimation.StoryboardTargetName = this.SWClip.Name;
				this.SWClipAnimation.StoryboardTargetProperty = "Point";
			}
		}

		/// <summary>
		/// The In step hides the canvas and switches it on at ComputedStartTime unless the shape
		/// starts with the frame; the Out step switches it off at ComputedEndTime unless it lasts
		/// the whole frame. When neither adds a keyframe, the opacity node stays empty and is not
		/// appended.
		/// </summary>
		private void GenerateOrphanDiscreteAnimation(bool isInAnimation)
		{
			if (isInAnimation && !this.ShapeStartsWithFrame)
			{
				this.ShapeCanvas.Opacity = 0;
				XamlXmlNodeWrapper xframe = this.OpacityAnimation.AddChild("DiscreteDoubleKeyFrame");
				xframe.SetValue(1);
				xframe.KeyTimeMS = this.SourceShape.ComputedStartTime;
			}
			else if (!isInAnimation && !this.ShapeEndsWithFrame)
            {
				XamlXmlNodeWrapper xframe = this.OpacityAnimation.AddChild("DiscreteDoubleKeyFrame");
				xframe.SetValue(0);
				xframe.KeyTimeMS = this.SourceShape.ComputedEndTime;
			}
		}

		/// <summary>
		/// In: opacity starts at 0 and rises linearly to 1 from InEffectBeginTime to
		/// InEffectEndTime, for example 1000 to 1500 ms for a 500 ms fade. Out: falls from 1 to 0
		/// between the Out begin and end times.
		/// </summary>
		private void GenerateOrphanFadeAnimation(bool isInAnimation)
		{
			if (isInAnimation)
			{
				this.ShapeCanvas.Opacity = 0;
				XamlXmlNodeWrapper xframe = this.OpacityAnimation.AddChild("LinearDoubleKeyFrame");
				xframe.KeyTimeMS = this.InEffectBeginTime;
				xframe.SetValue(0);
				xframe = this.OpacityAnimation.AddChild("LinearDoubleKeyFrame");
				xframe.KeyTimeMS = this.InEffectEndTime;
				xframe.SetValue(1);
			}
			else
			{
				XamlXmlNodeWrapper xframe = this.OpacityAnimation.AddChild("LinearDoubleKeyFrame");
				xframe.KeyTimeMS = this.OutEffectBeginTime;
				xframe.SetValue(1);
				xframe = this.OpacityAnimation.AddChild("LinearDoubleKeyFrame");
				xframe.KeyTimeMS = this.OutEffectEndTime;
				xframe.SetValue(0);
			}
		}

		/// <summary>
		/// Each reveal direction moves exactly two corners, those on the edge that sweeps. The
		/// corner methods ignore any direction they do not handle, and a direction string matching
		/// none of the four yields no clip keyframes.
		/// </summary>
		private void GenerateOrphanRevealAnimation(bool isInAnimation)
		{
			this.GenerateOrphanRevealAnimationNW(isInAnimation);
			this.GenerateOrphanRevealAnimationNE(isInAnimation);
			this.GenerateOrphanRevealAnimationSE(isInAnimation);
			this.GenerateOrphanRevealAnimationSW(isInAnimation);
		}

		/// <summary>
		/// For an In effect the corner's static value is first moved to its collapsed position, so
		/// the canvas starts hidden. Example: RightToLeft on a 200 by 100 canvas places NW at
		/// (200,0), matching SW at (200,100), and NW then slides to (0,0).
		/// </summary>
		private void GenerateOrphanRevealAnimationNW(bool isInAnimation)
		{
			XamlXmlNodeWrapper xframe;
			if (isInAnimation)
			{
				if (this.InEffectDirection == this.RightToLeft)
				{
					this.ClipPathFigure.SetStartPoint(this.ShapeWidth, 0);
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(0, 0));
				}
				else if (this.InEffectDirection == this.BottomToTop)
				{
					this.ClipPathFigure.SetStartPoint(0, this.ShapeHeight);
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(0, 0));
				}
			}
			else
			{
				if (this.OutEffectDirection == this.LeftToRight)
				{
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(0, 0));
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
				}
				else if(this.OutEffectDirection == this.TopToBottom)
				{
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(0, 0));
					xframe = this.NWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
				}
			}
		}

		/// <summary>
		/// NE moves for In LeftToRight and BottomToTop, and for Out RightToLeft and TopToBottom.
		/// </summary>
		private void GenerateOrphanRevealAnimationNE(bool isInAnimation)
		{
			XamlXmlNodeWrapper xframe;
			if (isInAnimation)
			{
				if (this.InEffectDirection == this.LeftToRight)
				{
					this.NEClip.SetPoint(0, 0);
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(0, 0));
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
				}
				else if (this.InEffectDirection == this.BottomToTop)
				{
					this.NEClip.SetPoint(this.ShapeWidth, this.ShapeHeight);
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
				}
			}
			else
			{
				if (this.OutEffectDirection == this.RightToLeft)
				{
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(0, 0));
				}
				else if (this.OutEffectDirection == this.TopToBottom)
				{
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
					xframe = this.NEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
				}
			}
		}

		/// <summary>
		/// SE moves for In LeftToRight and TopToBottom, and for Out RightToLeft and BottomToTop.
		/// </summary>
		private void GenerateOrphanRevealAnimationSE(bool isInAnimation)
		{
			XamlXmlNodeWrapper xframe;
			if (isInAnimation)
			{
				if (this.InEffectDirection == this.LeftToRight)
				{
					this.SEClip.SetPoint(0, this.ShapeHeight);
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
				}
				else if (this.InEffectDirection == this.TopToBottom)
				{
					this.SEClip.SetPoint(this.ShapeWidth, 0);
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
				}
			}
			else
			{
				if (this.OutEffectDirection == this.RightToLeft)
				{
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
				}
				else if (this.OutEffectDirection == this.BottomToTop)
				{
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
					xframe = this.SEClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, 0));
				}
			}
		}

		/// <summary>
		/// SW moves for In RightToLeft and TopToBottom, and for Out LeftToRight and BottomToTop.
		/// </summary>
		private void GenerateOrphanRevealAnimationSW(bool isInAnimation)
		{
			XamlXmlNodeWrapper xframe;
			if (isInAnimation)
			{
				if (this.InEffectDirection == this.RightToLeft)
				{
					this.SWClip.SetPoint(this.ShapeWidth, this.ShapeHeight);
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
				}
				else if (this.InEffectDirection == this.TopToBottom)
				{
					this.SWClip.SetPoint(0, 0);
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectBeginTime;
					xframe.SetValue(new Point(0, 0));
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.InEffectEndTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
				}
			}
			else
			{
				if (this.OutEffectDirection == this.LeftToRight)
				{
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(this.ShapeWidth, this.ShapeHeight));
				}
				else if (this.OutEffectDirection == this.BottomToTop)
				{
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectBeginTime;
					xframe.SetValue(new Point(0, this.ShapeHeight));
					xframe = this.SWClipAnimation.AddChild("LinearPointKeyFrame");
					xframe.KeyTimeMS = this.OutEffectEndTime;
					xframe.SetValue(new Point(0, 0));
				}
			}
		}

		/// <summary>
		/// Appends only the nodes that received keyframes, in the order opacity, NW, NE, SE, SW;
		/// empty nodes stay detached.
		/// </summary>
		private void AppendOrphanAnimationNodes(XamlXmlNodeWrapper storyboard)
		{
			if (this.OpacityAnimation.Node.HasChildNodes)
			{
				storyboard.AppendChild(this.OpacityAnimation);
			}
			if (this.ShapeCanvasIsClipped)
			{
				if (this.NWClipAnimation.Node.HasChildNodes)
				{
					storyboard.AppendChild(this.NWClipAnimation);
				}
				if (this.NEClipAnimation.Node.HasChildNodes)
				{
					storyboard.AppendChild(this.NEClipAnimation);
				}
				if (this.SEClipAnimation.Node.HasChildNodes)
				{
					storyboard.AppendChild(this.SEClipAnimation);
				}
				if (this.SWClipAnimation.Node.HasChildNodes)
				{
					storyboard.AppendChild(this.SWClipAnimation);
				}
			}
		}

		/// <summary>
		/// Turns one axis of the cubic trajectory into a KeySpline string whose control x values
		/// are fixed at one third and two thirds. Example: start 100, control points 130 and 190,
		/// end 250 shift to 30, 90, 150 and scale to 0.2 and 0.6, giving 0.333...,0.2 0.666...,0.6.
		/// A falling axis, such as start 100, control 80, end 40, is mirrored first, so the control
		/// becomes 20 of 60.
		/// </summary>
		private static String GetTrajectoryKeySpline(double start, double control1, double control2, double end)
		{
			// Normalize: shift everything back to the 0.0 origin and invert if end is < start
			if (start != 0)
			{
				// Shift
				control1 -= start;
				control2 -= start;
				end -= start;
				start = 0;
			}
			if (end < 0)
			{
				// Invert
				control1 = -control1;
				control2 = -control2;
				end = -end;
			}

			// Normalize: shrink everything such that end == 1.0
			if (end != 1)
			{
				// Shrink
				control1 /= end;
				control2 /= end;
				end = 1;
			}
			// Let the times be equally spaced across the spline
			// Generate the keyspline parameter
			StringBuilder sb = new StringBuilder();
			sb.Append( Value.GetStringValue(0.3333333333333333) );
			sb.Append(',');
			sb.Append( Value.GetStringValue(control1) );
			sb.Append(' ');
			sb.Append( Value.GetStringValue(0.6666666666666666) );
			sb.Append(',');
			sb.Append( Value.GetStringValue(control2) );
			return sb.ToString();
		}
		#endregion

		#region Properties
		private Shape SourceShape
		{
			get { return this.mSourceShape; }
		}

		private XamlXmlNodeWrapper ShapeCanvas
		{
			get { return this.mShapeCanvas; }
		}

		private XamlXmlNodeWrapper FrameCanvas
		{
			get { return this.mFrameCanvas; }
		}

		private XamlXmlNodeWrapper FrameAnimationStoryboard
		{
			get { return this.mFrameAnimationStoryboard; }
		}

		private XamlXmlNodeWrapper ShapeAnimationStoryboard
		{
			get { return this.mShapeAnimationStoryboard; }
			set { this.mShapeAnimationStoryboard = value; }
		}

		private XamlXmlNodeWrapper InOutEffectStoryboard
		{
			get { return this.mInOutEffectStoryboard; }
			set { this.mInOutEffectStoryboard = value; }
		}

		private XamlXmlNodeWrapper InEffectStoryboard
		{
			get { return this.mInEffectStoryboard; }
			set { this.mInEffectStoryboard = value; }
		}

		private XamlXmlNodeWrapper OutEffectStoryboard
		{
			get { return this.mOutEffectStoryboard; }
			set { this.mOutEffectStoryboard = value; }
		}

		private XamlXmlNodeWrapper ClipPathFigure
		{
			get { return this.mShapeClipPathFigure; }
			set { this.mShapeClipPathFigure = value; }
		}

		private XamlXmlNodeWrapper NEClip
		{
			get { return this.mShapeNEClip; }
			set { this.mShapeNEClip = value; }
		}

		private XamlXmlNodeWrapper SEClip
		{
			get { return this.mShapeSEClip; }
			set { this.mShapeSEClip = value; }
		}

		private XamlXmlNodeWrapper SWClip
		{
			get { return this.mShapeSWClip; }
			set { this.mShapeSWClip = value; }
		}

		private XamlXmlNodeWrapper NWClipAnimation
		{
			get { return this.mNWClipAnimation; }
			set { this.mNWClipAnimation = value; }
		}
		
		private XamlXmlNodeWrapper NEClipAnimation
		{
			get { return this.mNEClipAnimation; }
			set { this.mNEClipAnimation = value; }
		}

		private XamlXmlNodeWrapper SEClipAnimation
		{
			get { return this.mSEClipAnimation; }
			set { this.mSEClipAnimation = value; }
		}

		private XamlXmlNodeWrapper SWClipAnimation
		{
			get { return this.mSWClipAnimation; }
			set { this.mSWClipAnimation = value; }
		}

		private XamlXmlNodeWrapper OpacityAnimation
		{
			get { return this.mOpacityAnimation; }
			set { this.mOpacityAnimation = value; }
		}

		private bool ShapeCanvasIsClipped
		{
			get { return this.mShapeCanvasIsClipped; }
			set { this.mShapeCanvasIsClipped = value; }
		}

		/// <summary>
		/// 400 ms unless the shape's timespan is shorter, then half of it by integer division, for
		/// example 301 gives 150.
		/// </summary>
		private int CursorClickEffectDuration
		{
			get 
			{
				int ret = 400;
				if (ret > this.ShapeTimespan) { ret = this.ShapeTimespan/2; }
				return ret;
			}
		}

		/// <summary>
		/// Example: FrameTimeLength 5000 with start and end percents 0.2 and 0.8 gives 3000.
		/// Math.Round rounds midpoints to even by default.
		/// </summary>
		private int ShapeTimespan
		{
			get { return (int)Math.Round(this.SourceShape.FrameTimeLength * (this.SourceShape.EndTimePercent - this.SourceShape.StartTimePercent)); }
		}

		/// <summary>
		/// Requiring a non-null TrajectoryCurve lets the move generators read its points without
		/// further checks.
		/// </summary>
		private bool AnimationIsMoveAnimation
		{
			 get { return this.SourceShape.TrajectoryCurve != null && this.SourceShape.Animation is MoveAnimation; }
		}

		/// <summary>
		/// Input-hint bubbles are handled like rollover bubbles, with separate In and Out
		/// storyboards.
		/// </summary>
		private bool ShapeIsRolloverCaptionBubble
		{
			get { return this.SourceShape is RolloverCaptionBubbleShape || this.SourceShape is InputHintCaptionBubbleShape; }
		}

		private bool ShapeIsCaptionBubble
		{
			get
			{
				return this.ShapeIsRolloverCaptionBubble ||
					this.SourceShape is InputFailureCaptionBubbleShape ||
					this.SourceShape is InputSuccessCaptionBubbleShape;
			}
		}

		/// <summary>
		/// A cursor counts as paused when CollectShapesWithAction on its Shapes finds at least one
		/// entry with the StartCursor action.
		/// </summary>
		private bool ShapeIsPausedCursor
		{
			 get
			 {
				 return this.SourceShape is CursorOvalShape && this.SourceShape.Shapes.CollectShapesWithAction("StartCursor").Count > 0; 
			 }
		}

		private bool ShapeHasEndAction
		{
			get
			{
				return this.SourceShape.GetSourceAttributeString("EndAction", "") != "";
			}
		}

		private bool IgnoreInOutEffects
		{
			get { return this.SourceShape is CursorOvalShape || this.SourceShape is TypingBoxShape; }
		}

		/// <summary>
		/// Caption bubbles never count as starting with the frame, so a discrete In effect always
		/// adds a keyframe for them.
		/// </summary>
		private bool ShapeStartsWithFrame
		{
			get
			{
				if(this.ShapeIsCaptionBubble) { return false; }
				return this.SourceShape.ComputedStartTime == 0;
			}
		}

		/// <summary>
		/// Compares the computed duration, not the end time, with the frame length. Example: frame
		/// 5000 with computed start 0 and end 5000 is true, so no discrete Out keyframe is added.
		/// </summary>
		private bool ShapeEndsWithFrame
		{
			get
			{
				if (this.ShapeIsCaptionBubble) { return false; }
				return this.SourceShape.FrameTimeLength <= this.SourceShape.ComputedEndTime - this.SourceShape.ComputedStartTime;
			}
		}

		/// <summary>
		/// Throws when there is no In animation; it is only read inside the reveal branches, where
		/// InAnimation is a RevealAnimation.
		/// </summary>
		private String InEffectDirection
		{
			get 
			{
				if (this.SourceShape.InAnimation == null) { throw new InvalidOperationException(); }
				return this.SourceShape.InAnimation.Direction;
			}
		}

		private String OutEffectDirection
		{
			get
			{
				if (this.SourceShape.OutAnimation == null) { throw new InvalidOperationException(); }
				return this.SourceShape.OutAnimation.Direction;
			}
		}

		private int InEffectBeginTime
		{
			get
			{
				if (this.SourceShape.InAnimation == null) { throw new InvalidOperationException(); }
				// A caption bubble's storyboard is started on its own, so its In effect begins at
				// the storyboard origin.
				if (this.ShapeIsCaptionBubble) { return 0; }
				// Other shapes begin the In effect at the shape's start time within the frame.
				// Example: 5000 ms times 0.2 gives 1000.
				return (int)Math.Round(this.SourceShape.FrameTimeLength * this.SourceShape.StartTimePercent);
			}
		}

		/// <summary>
		/// Example: In begin 1000 plus a 500 ms effect gives 1500.
		/// </summary>
		private int InEffectEndTime
		{
			get
			{
				if (this.SourceShape.InAnimation == null) { throw new InvalidOperationException(); }
				return this.InEffectBeginTime + this.SourceShape.InAnimation.DurationMS;
			}
		}

		/// <summary>
		/// Clamped so the effect never starts before time 0. Example: end 4000 and duration 500
		/// give 3500, while end 300 and duration 500 give 0.
		/// </summary>
		private int OutEffectBeginTime
		{
			get
			{
				if (this.SourceShape.OutAnimation == null) { throw new InvalidOperationException(); }
				return Math.Max(0, this.OutEffectEndTime - this.SourceShape.OutAnimation.DurationMS);
			}
		}

		/// <summary>
		/// Rollover bubbles run Out in their own storyboard starting at 0, so it ends after its
		/// duration. Other bubbles end at their ShapeTimeSpan on their own storyboard, and every
		/// other shape at its absolute end in the frame.
		/// </summary>
		private int OutEffectEndTime
		{
			get
			{
				if (this.SourceShape.OutAnimation == null) { throw new InvalidOperationException(); }
				if (this.ShapeIsRolloverCaptionBubble)
				{
					return this.SourceShape.OutAnimation.DurationMS;
				}
				else if (this.ShapeIsCaptionBubble)
				{
					return this.SourceShape.ShapeTimeSpan;
				}
				else
				{
					return (int)Math.Round(this.SourceShape.FrameTimeLength * this.SourceShape.EndTimePercent);
				}
			}
		}

		/// <summary>
		/// Target Canvas.Left is the current left plus the trajectory's x travel. Example: left 50,
		/// start.X 10, end.X 110 gives 150.
		/// </summary>
		private double ShapeXTrajectoryEndValue
		{
			get
			{
				if(!(this.SourceShape.Animation is MoveAnimation)) { throw new InvalidOperationException(); }
				Point pstart = this.SourceShape.TrajectoryCurve.Start;
				Point pend = this.SourceShape.TrajectoryCurve.End;
				return this.ShapeCanvas.CanvasLeft + pend.X - pstart.X;
			}
		}

		/// <summary>
		/// Same as the X value, using the canvas top and the trajectory's y travel.
		/// </summary>
		private double ShapeYTrajectoryEndValue
		{
			get
			{
				if (!(this.SourceShape.Animation is MoveAnimation)) { throw new InvalidOperationException(); }
				Point pstart = this.SourceShape.TrajectoryCurve.Start;
				Point pend = this.SourceShape.TrajectoryCurve.End;
				return this.ShapeCanvas.CanvasTop + pend.Y - pstart.Y;
			}
		}

		/// <summary>
		/// Passes the x coordinates of the trajectory's start, both control points and end to
		/// GetTrajectoryKeySpline.
		/// </summary>
		private String ShapeXTrajectoryKeySpline
		{
			get
			{
				if (!(this.SourceShape.Animation is MoveAnimation)) { throw new InvalidOperationException(); }
				Point pstart = this.SourceShape.TrajectoryCurve.Start;
				return GetTrajectoryKeySpline(
					pstart.X,
					this.SourceShape.TrajectoryCurve.ControlPoint1.X,
					this.SourceShape.TrajectoryCurve.ControlPoint2.X,
					this.SourceShape.TrajectoryCurve.End.X);
			}
		}

		private String ShapeYTrajectoryKeySpline
		{
			get
			{
				if (!(this.SourceShape.Animation is MoveAnimation)) { throw new InvalidOperationException(); }
				Point pstart = this.SourceShape.TrajectoryCurve.Start;
				return GetTrajectoryKeySpline(
					pstart.Y,
					this.SourceShape.TrajectoryCurve.ControlPoint1.Y,
					this.SourceShape.TrajectoryCurve.ControlPoint2.Y,
					this.SourceShape.TrajectoryCurve.End.Y);
			}
		}

		private int ShapeX
		{
			get { return (int)Math.Round(this.ShapeCanvas.CanvasLeft); }
		}

		private int ShapeY
		{
			get { return (int)Math.Round(this.ShapeCanvas.CanvasTop); }
		}

		/// <summary>
		/// Width and height are rounded to whole units before being used for the clip geometry and
		/// reveal keyframes.
		/// </summary>
		private int ShapeWidth
		{
			get { return (int)Math.Round(this.ShapeCanvas.Width); }
		}

		private int ShapeHeight
		{
			get { return (int)Math.Round(this.ShapeCanvas.Height); }
		}

		/// <summary>
		/// The four direction names are compared with the effect's Direction using string ==, which
		/// is an exact, case-sensitive match.
		/// </summary>
		private String LeftToRight
		{
			get { return "LeftToRight"; }
		}

		private String RightToLeft
		{
			get { return "RightToLeft"; }
		}

		private String TopToBottom
		{
			get { return "TopToBottom"; }
		}

		private String BottomToTop
		{
			get { return "BottomToTop"; }
		}
		#endregion

		#region Private state
		private Shape mSourceShape;

		private XamlXmlNodeWrapper mFrameCanvas;		// Containing Canvas
		private XamlXmlNodeWrapper mFrameAnimationStoryboard;	// Containing storyboard for the containing Canvas

		private XamlXmlNodeWrapper mShapeCanvas;		// The Canvas for the shape
		private XamlXmlNodeWrapper mShapeAnimationStoryboard;	// The movement animation storyboard for the shape
		private XamlXmlNodeWrapper mInOutEffectStoryboard;	// The shape in/out effects storyboard for the shape
		private XamlXmlNodeWrapper mInEffectStoryboard;	// The shape in effect storyboard for the shape
		private XamlXmlNodeWrapper mOutEffectStoryboard;	// The shape out effect storyboard for the shape
		/// <summary>
		/// Set only by GenerateShapeCanvasClip; it gates both creating and appending the four clip
		/// animations.
		/// </summary>
		private bool mShapeCanvasIsClipped;
		/// <summary>
		/// The PathFigure whose StartPoint is the clip's NW corner.
		/// </summary>
		private XamlXmlNodeWrapper mShapeClipPathFigure;
		private XamlXmlNodeWrapper mShapeNEClip;
		private XamlXmlNodeWrapper mShapeSEClip;
		private XamlXmlNodeWrapper mShapeSWClip;

		/// <summary>
		/// Detached keyframe holders; they are recreated for each set of In/Out keyframes and
		/// attached by AppendOrphanAnimationNodes.
		/// </summary>
		private XamlXmlNodeWrapper mOpacityAnimation;
		private XamlXmlNodeWrapper mNWClipAnimation;
		private XamlXmlNodeWrapper mNEClipAnimation;
		private XamlXmlNodeWrapper mSEClipAnimation;
		private XamlXmlNodeWrapper mSWClipAnimation;

		#endregion
	}
}
