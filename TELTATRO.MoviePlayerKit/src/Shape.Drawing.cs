using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MoviePlayerKit
{
	public enum CellState { Normal, Hover, Pressed }

	public partial class Shape
	{
		#region Drawing

		public Style Style
		{
			get
			{
				if (mStyle == null)
					mStyle = CreateStyle();
				return mStyle;
			}
		}

		/// <summary>Paints the shape in a view: skipped when hidden, unless the view shows invisible elements.</summary>
		public virtual void OnPaint(ShapePaintEventArgs se)
		{
			if ((Hidden || ConditionallyHidden) && !se.ShowInvisibleElements)
				return;
			string state = se.HotShape == this && se.Selection == null ? "Hover" : "";
			Paint(se.InnerContext.InnerGraphics, se.Image, state, se.ImagePosition);
			if (se.DrawTrajectories && TrajectoryCurve != null && se.Selection != null && se.Selection.Contains(this))
				TrajectoryCurve.Draw(se.InnerContext.InnerGraphics, false);
			if (se.DrawActionIndicators && ShapeState != ShapeState.Normal)
				PaintStateIndicator(se.InnerContext.InnerGraphics);
			// The shape a dragged connector tip would join.
			if (se.HotTarget == this)
				using (Pen pen = new Pen(SystemColors.Highlight, 3))
					se.InnerContext.InnerGraphics.DrawPath(pen, GraphicsPath);
			// Condition indicators: a square in each of the shape's condition tags' colours above its top left.
			IConditionTagProvider tags = se.ConditionTagProvider as IConditionTagProvider;
			StringList conditions = tags == null ? null : GetConditions();
			for (int i = 0; conditions != null && i < conditions.Count; i++)
				using (Brush b = new SolidBrush(tags.GetConditionTagBackgroundColor(conditions[i])))
					se.InnerContext.InnerGraphics.FillRectangle(b, GetPathBounds().Left + i * 8, GetPathBounds().Top - 8, 8, 8);
		}

		/// <summary>The selection frame and the knobbies of a selected shape.</summary>
		public virtual void OnPaintSelected(ShapePaintEventArgs se)
		{
			if (se.Selection == null || !se.Selection.Contains(this))
				return;
			Graphics g = se.InnerContext.InnerGraphics;
			using (Pen pen = new Pen(SystemColors.Highlight, 1))
			{
				pen.DashStyle = DashStyle.Dot;
				g.DrawPath(pen, GraphicsPath);
			}
			for (int i = 0; i < mKnobbies.Count; i++)
				mKnobbies[i].Draw(g, i == mSelectedKnobbie || mKnobbies[i] == se.HotKnobbie);
			foreach (Knobbie k in mInsertKnobbies)
				k.Draw(g, k == se.HotKnobbie);
		}

		void PaintStateIndicator(Graphics g)
		{
			RectangleF r = GetPathBounds();
			Color c = ShapeState == ShapeState.Error ? Color.Red : Color.Orange;
			using (Brush b = new SolidBrush(c))
				g.FillEllipse(b, r.Right - 6, r.Top - 6, 12, 12);
		}

		/// <summary>Draws the shape on a context; the image is the picture under the shapes, for effects.</summary>
		public void Draw(DrawContext dc, Image image)
		{
			if (Hidden)
				return;
			Paint(dc.InnerGraphics, image, "", Point.Empty);
		}

		/// <summary>Shadow, effects on the picture under the shape, fill, outline, then text.</summary>
		protected internal virtual void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			GraphicsPath path = GraphicsPath;
			if (path.PointCount == 0)
				return;
			Style st = Style;
			PaintShadow(g, path);
			if (image != null && FillsPath)
				PaintEffects(g, image);
			if (FillsPath && st.PaintsBackground)
			{
				using (Brush b = st.CreateBrush(path.GetBounds(), state))
					g.FillPath(b, path);
			}
			if (FillsPath && st.EnableInnerShadow)
				PaintInnerShadow(g, path);
			if (FillsPath && st.EnableLightEffect)
				PaintLight(g, path);
			if (st.LineWidth > 0)
			{
				using (Pen pen = st.CreatePen(state))
				using (GraphicsPath line = CreateLinePath())
					g.DrawPath(pen, line ?? path);
			}
			PaintText(g, state);
		}

		/// <summary>The path the line is drawn along where a kind draws it along part of its outline only; null: the outline.</summary>
		protected virtual GraphicsPath CreateLinePath()
		{
			return null;
		}

		/// <summary>The drop shadow when EnableShadow is on: the outline filled (an open line drawn) in the shadow colour, moved by ShadowDX/DY.</summary>
		protected void PaintShadow(Graphics g, GraphicsPath path)
		{
			Style st = Style;
			if (!st.EnableShadow)
				return;
			GraphicsState gs = g.Save();
			g.TranslateTransform(st.ShadowDX, st.ShadowDY);
			Color sc = Color.FromArgb((int)(255 * (1 - Math.Min(Math.Max(st.ShadowTransparency, 0), 1))), st.ShadowColor);
			using (Brush b = new SolidBrush(sc))
			{
				if (FillsPath)
					g.FillPath(b, path);
				else
					using (Pen p = new Pen(b, Math.Max(st.LineWidth, 1)))
						g.DrawPath(p, path);
			}
			g.Restore(gs);
		}

		/// <summary>
		/// The inner shadow: the outline moved by InnerShadowDX/DY leaves a band inside the shape in
		/// the shadow colour, fading over InnerShadowWidth into the moved outline.
		/// </summary>
		void PaintInnerShadow(Graphics g, GraphicsPath path)
		{
			Style st = Style;
			RectangleF r = path.GetBounds();
			float dx = st.GetLength("InnerShadowDX", r.Width, 4), dy = st.GetLength("InnerShadowDY", r.Height, 4);
			float w = Math.Max(st.GetLength("InnerShadowWidth", Math.Min(r.Width, r.Height), 4), 0);
			int a = (int)(255 * (1 - Math.Min(Math.Max(st.InnerShadowTransparency, 0), 1)));
			GraphicsState gs = g.Save();
			g.SetClip(path, CombineMode.Intersect);
			using (GraphicsPath lit = (GraphicsPath)path.Clone())
			using (Matrix m = new Matrix())
			using (Region dark = new Region(RectangleF.Inflate(r, Math.Abs(dx) + 1, Math.Abs(dy) + 1)))
			{
				m.Translate(dx, dy);
				lit.Transform(m);
				dark.Exclude(lit);
				using (Brush b = new SolidBrush(Color.FromArgb(a, st.InnerShadowColor)))
					g.FillRegion(b, dark);
				// The fade: strokes along the moved outline inside it, the narrower ones adding up near the edge.
				g.SetClip(lit, CombineMode.Intersect);
				int steps = Math.Min((int)Math.Ceiling(w), 8);
				for (int i = 1; i <= steps; i++)
					using (Pen p = new Pen(Color.FromArgb(a / (steps + 1), st.InnerShadowColor), 2 * w * i / steps))
						g.DrawPath(p, lit);
			}
			g.Restore(gs);
		}

		/// <summary>A light on the fill: LightEffectColor at LightEffectCenterX/Y (percent of the box), fading out over half the box's longer side.</summary>
		void PaintLight(Graphics g, GraphicsPath path)
		{
			Style st = Style;
			RectangleF r = path.GetBounds();
			PointF c = new PointF(r.X + st.GetLength("LightEffectCenterX", r.Width, 0, Unit.Percentage), r.Y + st.GetLength("LightEffectCenterY", r.Height, 0, Unit.Percentage));
			float rad = Math.Max(Math.Max(r.Width, r.Height) / 2, 1), f = Math.Min(Math.Max(st.LightEffectFactor, 0), 1);
			int a = (int)(255 * (1 - Math.Min(Math.Max(st.LightEffectTransparency, 0), 1)));
			GraphicsState gs = g.Save();
			g.SetClip(path, CombineMode.Intersect);
			using (GraphicsPath light = new GraphicsPath())
			{
				light.AddEllipse(c.X - rad, c.Y - rad, rad * 2, rad * 2);
				using (PathGradientBrush b = new PathGradientBrush(light))
				{
					b.CenterPoint = c;
					b.CenterColor = Color.FromArgb(a, st.LightEffectColor);
					b.SurroundColors = new[] { Color.FromArgb(0, st.LightEffectColor) };
					b.FocusScales = new PointF(f, f);
					g.FillPath(b, light);
				}
			}
			g.Restore(gs);
		}

		/// <summary>
		/// The picture inside the outline: magnified (zoom), blurred (blur inside), or plain where
		/// the effect (blur, shade, gray scale) is on the picture outside the shape.
		/// </summary>
		protected void PaintEffects(Graphics g, Image image)
		{
			Style st = Style;
			bool outside = st.EnableBlurEffect || st.EnableShadeEffect || st.EnableGrayScaleEffect;
			if (!outside && !st.EnableBlurInsideEffect && !st.EnableZoomEffect)
				return;
			RectangleF r = GetPathBounds();
			if (r.Width < 1 || r.Height < 1)
				return;
			GraphicsState gs = g.Save();
			g.SetClip(GraphicsPath, CombineMode.Intersect);
			if (st.EnableZoomEffect)
			{
				float f = Math.Max(st.ZoomEffectFactor, 1);
				float w = r.Width / f, h = r.Height / f;
				PointF o = ZoomEffectOffset;
				RectangleF src = new RectangleF(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
				if (!o.IsEmpty)
				{
					g.Restore(gs);
					PaintMovedZoom(g, image, r, src, o);
					return;
				}
				g.DrawImage(image, r, src, GraphicsUnit.Pixel);
			}
			else if (st.EnableBlurInsideEffect)
			{
				using (Bitmap part = ImageEffects.Crop(image, Rectangle.Round(r)))
				using (Bitmap fx = ImageEffects.Blur(part, Math.Max(st.ImageBlurFactor, 1)))
					g.DrawImage(fx, Rectangle.Round(r));
			}
			else
				g.DrawImage(image, r, r, GraphicsUnit.Pixel);
			g.Restore(gs);
		}

		PointF ZoomEffectOffset
		{
			get
			{
				RectangleF r = GetPathBounds();
				return new PointF(Style.ZoomEffectMoveXFactor * r.Width, Style.ZoomEffectMoveYFactor * r.Height);
			}
		}

		/// <summary>
		/// The magnified picture shown away from its area, moved by o: framed, and joined to the area
		/// by the two outer lines between their corners, in ZoomEffectLineColor/Width.
		/// </summary>
		void PaintMovedZoom(Graphics g, Image image, RectangleF r, RectangleF src, PointF o)
		{
			Style st = Style;
			using (GraphicsPath view = (GraphicsPath)GraphicsPath.Clone())
			using (Matrix m = new Matrix())
			using (Pen pen = new Pen(st.Alpha(st.ZoomEffectLineColor), st.ZoomEffectLineWidth))
			{
				m.Translate(o.X, o.Y);
				view.Transform(m);
				float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
				PointF[] k = { new PointF(r.Left, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom) };
				int hi = 0, lo = 0;
				float[] side = new float[4];
				for (int i = 0; i < 4; i++)
				{
					// Across the move; ties go to the corner nearer the view.
					side[i] = o.X * (k[i].Y - cy) - o.Y * (k[i].X - cx) + 0.001f * (o.X * (k[i].X - cx) + o.Y * (k[i].Y - cy));
					if (side[i] > side[hi]) hi = i;
					if (side[i] < side[lo]) lo = i;
				}
				if (st.ZoomEffectLineWidth > 0)
					foreach (int i in new[] { hi, lo })
						g.DrawLine(pen, k[i], new PointF(k[i].X + o.X, k[i].Y + o.Y));
				GraphicsState gs = g.Save();
				g.SetClip(view, CombineMode.Intersect);
				g.DrawImage(image, new RectangleF(r.X + o.X, r.Y + o.Y, r.Width, r.Height), src, GraphicsUnit.Pixel);
				g.Restore(gs);
				if (st.ZoomEffectLineWidth > 0)
					g.DrawPath(pen, view);
			}
		}

		/// <summary>The text, with variables resolved, in the text bounds, rotated with the shape.</summary>
		protected virtual void PaintText(Graphics g, string state)
		{
			string text = DisplayText;
			if (string.IsNullOrEmpty(text) || !SupportsText)
				return;
			Style st = Style;
			GraphicsState gs = g.Save();
			RectangleF r = DefiningRectangle;
			if (Rotation != 0)
			{
				g.TranslateTransform(r.X + r.Width / 2, r.Y + r.Height / 2);
				g.RotateTransform(Rotation);
				g.TranslateTransform(-(r.X + r.Width / 2), -(r.Y + r.Height / 2));
			}
			Color color = state == "Hover" ? st.HoverColor : state == "Pressed" ? st.PressedColor : st.Color;
			Font font = state == "Hover" || state == "Pressed" ? CreateStateFont(state == "Hover" ? CellState.Hover : CellState.Pressed) : st.Font;
			using (Brush b = new SolidBrush(color))
			using (StringFormat sf = st.CreateStringFormat())
			{
				if (state != "Hover" && state != "Pressed" && RtfHasLocalFormatting)
					DrawRuns(g, TextBounds, b);
				else
					g.DrawString(text, font, b, TextBounds, sf);
			}
			if (font != st.Font)
				font.Dispose();
			g.Restore(gs);
		}

		/// <summary>
		/// Rich text that formats inside: each run in its own weight, slant, underline and size,
		/// wrapped word by word in r, its lines aligned as the style says.
		/// </summary>
		void DrawRuns(Graphics g, RectangleF r, Brush b)
		{
			Style st = Style;
			List<Font> fonts = new List<Font>();
			List<string> words = new List<string>();
			List<int> wordFont = new List<int>(), wordLine = new List<int>();
			List<float> wordX = new List<float>(), widths = new List<float> { 0 }, heights = new List<float> { 0 };
			using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				foreach (RtfParser.Run run in RtfParser.Parse(Rtf))
				{
					string text = mShapes != null && mShapes.VariableFormatter != null && run.Text.Contains(VariableFormatter.Start) ? mShapes.VariableFormatter.Format(run.Text) : run.Text;
					Font f = Style.CreateFont(st.FontFamily, run.Size > 0 ? run.Size : Style.ToSize(st.FontSize), run.Bold ? "Bold" : "Normal", run.Italic ? "Italic" : "Normal", run.Underline);
					fonts.Add(f);
					foreach (string w in System.Text.RegularExpressions.Regex.Split(text, "(?<=[ \n])"))
					{
						if (w.Length == 0)
							continue;
						string t = w.TrimEnd('\n');
						float width = g.MeasureString(t, f, PointF.Empty, sf).Width;
						int line = widths.Count - 1;
						if (widths[line] > 0 && widths[line] + width > r.Width)
						{
							widths.Add(0);
							heights.Add(0);
							line++;
						}
						words.Add(t);
						wordFont.Add(fonts.Count - 1);
						wordLine.Add(line);
						wordX.Add(widths[line]);
						widths[line] += width;
						heights[line] = Math.Max(heights[line], f.GetHeight(g));
						if (w.EndsWith("\n"))
						{
							widths.Add(0);
							heights.Add(0);
						}
					}
				}
				float total = 0;
				foreach (float h in heights)
					total += h;
				float[] top = new float[heights.Count];
				top[0] = r.Y + (st.VerticalAlign == StringAlignment.Near ? 0 : st.VerticalAlign == StringAlignment.Center ? (r.Height - total) / 2 : r.Height - total);
				for (int l = 1; l < top.Length; l++)
					top[l] = top[l - 1] + heights[l - 1];
				for (int i = 0; i < words.Count; i++)
				{
					int l = wordLine[i];
					float free = r.Width - widths[l];
					float x = r.X + wordX[i] + (st.TextAlign == StringAlignment.Near ? 0 : st.TextAlign == StringAlignment.Center ? free / 2 : free);
					Font f = fonts[wordFont[i]];
					g.DrawString(words[i], f, b, x, top[l] + heights[l] - f.GetHeight(g), sf);
				}
			}
			foreach (Font f in fonts)
				f.Dispose();
		}

		/// <summary>The plain text with the collection's variables filled in.</summary>
		public string DisplayText
		{
			get
			{
				string text = Text;
				if (!string.IsNullOrEmpty(text) && mShapes != null && mShapes.VariableFormatter != null && text.Contains(VariableFormatter.Start))
					text = mShapes.VariableFormatter.Format(text);
				return text;
			}
		}

		/// <summary>The background shape of a canvas paints the page background in a rectangle.</summary>
		public void PaintCanvas(DrawContext dc, Rectangle r)
		{
			Style.DrawBackground(dc, r, 0);
		}

		/// <summary>The shape alone on a transparent bitmap of its display rectangle.</summary>
		public Bitmap CreateAsBitmap()
		{
			Rectangle r = GetDisplayRect();
			Bitmap bm = new Bitmap(Math.Max(r.Width, 1), Math.Max(r.Height, 1), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.TranslateTransform(-r.X, -r.Y);
				Paint(g, null, "", Point.Empty);
			}
			return bm;
		}

		/// <summary>A 32×32 preview for menus.</summary>
		public Bitmap AquirePreviewBitmap()
		{
			using (Bitmap full = CreateAsBitmap())
			{
				Bitmap bm = new Bitmap(32, 32);
				using (Graphics g = Graphics.FromImage(bm))
				{
					float f = Math.Min(32f / full.Width, 32f / full.Height);
					g.DrawImage(full, (32 - full.Width * f) / 2, (32 - full.Height * f) / 2, full.Width * f, full.Height * f);
				}
				return bm;
			}
		}

		/// <summary>The shape's image as a texture sample (the picture of an image shape, else the drawn shape).</summary>
		public virtual Bitmap AsTextureBitmap
		{
			get { return CreateAsBitmap(); }
		}

		/// <summary>The text alone on a bitmap of the text bounds, in the state's font and colour.</summary>
		public Bitmap CreateTextBitmap(Color background, CellState state, bool enableAutoScale, TextRenderingHint hint)
		{
			RectangleF tb = TextBounds;
			Bitmap bm = new Bitmap(Math.Max((int)Math.Ceiling(tb.Width), 1), Math.Max((int)Math.Ceiling(tb.Height), 1));
			Style st = Style;
			using (Graphics g = Graphics.FromImage(bm))
			using (StringFormat sf = st.CreateStringFormat())
			{
				g.Clear(background);
				g.TextRenderingHint = hint;
				Font font = st.Font;
				bool own = false;
				if (state != CellState.Normal)
				{
					font = CreateStateFont(state);
					own = true;
				}
				Color c = state == CellState.Hover ? st.HoverColor : state == CellState.Pressed ? st.PressedColor : st.Color;
				using (Brush b = new SolidBrush(c))
				{
					if (!own && RtfHasLocalFormatting)
						DrawRuns(g, new RectangleF(0, 0, bm.Width, bm.Height), b);
					else
						g.DrawString(DisplayText ?? "", font, b, new RectangleF(0, 0, bm.Width, bm.Height), sf);
				}
				if (own)
					font.Dispose();
			}
			return bm;
		}

		/// <summary>The font of the Hover or Pressed look: its size, weight, style and underline.</summary>
		Font CreateStateFont(CellState state)
		{
			Style st = Style;
			bool hover = state == CellState.Hover;
			return Style.CreateFont(st.FontFamily, Style.ToSize(hover ? st.HoverFontSize : st.PressedFontSize), hover ? st.HoverFontWeight : st.PressedFontWeight,
				hover ? st.HoverFontStyle : st.PressedFontStyle, hover ? st.HoverUnderline : st.PressedUnderline);
		}

		/// <summary>Rich text rendered through XAML needs WPF, which this build does not run: null, so callers use GDI+.</summary>
		public Bitmap TryCreateXamlRenderedTextBitmap(CellState state)
		{
			return null;
		}

		#endregion

		#region Timing and animation

		/// <summary>The frame's length in milliseconds, from TimeSpan (ms) on the frame (or movie) above the shape, or on the frame node that a background shape stands on.</summary>
		public int FrameTimeLength
		{
			get
			{
				for (XmlNode n = mSource; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
				{
					string s = GetAttr(n, "TimeSpan", null);
					if (s != null)
						return (int)Math.Round(Value.GetDoubleValue(s, 10000));
				}
				return 10000;
			}
		}

		/// <summary>StartTime and EndTime are fractions of the frame length.</summary>
		public float StartTimePercent
		{
			get
			{
				float f = GetFloat(mSource, "StartTime", 0);
				return float.IsNaN(f) ? 0 : Math.Min(Math.Max(f, 0), 1);
			}
		}

		public float EndTimePercent
		{
			get { return Math.Min(Math.Max(GetFloat(mSource, "EndTime", 1), StartTimePercent), 1); }
		}

		public int ComputedStartTime { get { return (int)Math.Round(FrameTimeLength * StartTimePercent); } }
		public int ComputedEndTime { get { return (int)Math.Round(FrameTimeLength * EndTimePercent); } }
		public bool TimeSpanned { get { return GetSourceAttributeBool("TimeSpanned", true); } }

		/// <summary>Milliseconds a shape with its own duration (a success or failure caption) shows.</summary>
		public int ShapeTimeSpan
		{
			get { return (int)Math.Round(GetSourceAttributeDouble("ShapeTimeSpan", 3000)); }
		}

		Animation mAnimation, mInAnimation, mOutAnimation;

		/// <summary>Reads the Animation, InAnimation and OutAnimation function calls and the trajectory.</summary>
		public void LoadAnimation()
		{
			mAnimation = Animation.Create(GetAttr(mSource, "Animation", null));
			mInAnimation = Animation.Create(GetAttr(mSource, "InAnimation", null));
			mOutAnimation = Animation.Create(GetAttr(mSource, "OutAnimation", null));
			mTrajectory = null;
		}

		public Animation Animation { get { if (mAnimation == null) LoadAnimation(); return mAnimation; } }
		public Animation InAnimation { get { if (mInAnimation == null) mInAnimation = Animation.Create(GetAttr(mSource, "InAnimation", null)); return mInAnimation; } }
		public Animation OutAnimation { get { if (mOutAnimation == null) mOutAnimation = Animation.Create(GetAttr(mSource, "OutAnimation", null)); return mOutAnimation; } }

		/// <summary>The path a moving shape follows: from its place to AnimationEndX/Y, through AnimationCoordinates.</summary>
		public BezierCurve TrajectoryCurve
		{
			get
			{
				if (mTrajectory == null)
				{
					string endX = GetAttr(mSource, "AnimationEndX", null);
					if (endX == null)
						return null;
					RectangleF r = DefiningRectangle;
					List<PointF> pts = new List<PointF>();
					pts.Add(new PointF(r.X, r.Y));
					float[] c = ParseFloats(GetAttr(mSource, "AnimationCoordinates", null));
					for (int i = 0; i + 1 < c.Length; i += 2)
						pts.Add(new PointF(c[i], c[i + 1]));
					pts.Add(new PointF(GetFloat(mSource, "AnimationEndX", r.X), GetFloat(mSource, "AnimationEndY", r.Y)));
					mTrajectory = new BezierCurve(pts);
				}
				return mTrajectory;
			}
		}

		public bool ContinuesFromLastFrame { get { return GetSourceAttributeBool("ContinueFromLastFrame", false); } }
		public bool ContinuesToNextFrame { get { return ShapeToContinueTo != null; } }

		/// <summary>The cursor of the previous frame this cursor continues from.</summary>
		public Shape ShapeToContinueFrom
		{
			get { return ContinuesFromLastFrame ? FindInNeighbourFrame(false) : null; }
		}

		/// <summary>The cursor of the next frame that continues from this one.</summary>
		public Shape ShapeToContinueTo
		{
			get
			{
				Shape s = FindInNeighbourFrame(true);
				return s != null && s.ContinuesFromLastFrame ? s : null;
			}
		}

		Shape FindInNeighbourFrame(bool next)
		{
			// shape -> layer <Shapes> -> frame <Shapes> -> frame element -> sibling frame
			XmlNode frame = mSource == null || mSource.ParentNode == null || mSource.ParentNode.ParentNode == null ? null : mSource.ParentNode.ParentNode.ParentNode;
			if (frame == null)
				return null;
			XmlNode other = next ? frame.NextSibling : frame.PreviousSibling;
			while (other != null && other.Name != frame.Name)
				other = next ? other.NextSibling : other.PreviousSibling;
			if (other == null)
				return null;
			string type = GetAttr(mSource, "Type", null);
			foreach (XmlNode n in other.SelectNodes("Shapes/Shapes/Shape"))
			{
				if (GetAttr(n, "Type", null) == type)
					return CreateShape(n);
			}
			return null;
		}

		/// <summary>The rollover captions whose Target is this shape.</summary>
		public IList<Shape> GetRolloverShapes()
		{
			return CollectTargeting("RolloverCaption");
		}

		protected IList<Shape> CollectTargeting(string type)
		{
			List<Shape> list = new List<Shape>();
			string name = GetAttr(mSource, "Name", null);
			if (string.IsNullOrEmpty(name) || mShapes == null)
				return list;
			foreach (Shape s in mShapes)
			{
				if (GetAttr(s.XmlSource, "Type", null) == type && GetAttr(s.XmlSource, "Target", null) == name)
					list.Add(s);
			}
			return list;
		}

		/// <summary>
		/// Effects that only this drawing shows, which the compilers' vector outputs can't: those on
		/// the picture under the shape, the inner shadow and the light (kinds add theirs); the frame is prerendered.
		/// </summary>
		public virtual bool NeedsPrecompile()
		{
			Style st = Style;
			return st.EnableBlurEffect || st.EnableBlurInsideEffect || st.EnableShadeEffect || st.EnableGrayScaleEffect || st.EnableZoomEffect
				|| st.EnableInnerShadow || st.EnableLightEffect;
		}

		public bool NeedsPrecompiledFrame()
		{
			return NeedsPrecompile() && !TimeSpanned;
		}

		public bool HasSoundEnabled { get { return GetStylePropertyBool("EnableSoundEffect", false); } }

		public string SoundSource { get { return GetStyleProperty("SoundEffect", null); } }

		#endregion

		#region Vector output (MXML, XAML)

		/// <summary>The outline as path data, relative to the location (M, L, C, Z).</summary>
		public string GetPathData(PointF origin)
		{
			StringBuilder sb = new StringBuilder();
			GraphicsPath path = GraphicsPath;
			if (path.PointCount == 0)
				return "";
			PointF[] pts = path.PathPoints;
			byte[] types = path.PathTypes;
			for (int i = 0; i < pts.Length; i++)
			{
				int t = types[i] & 0x7;
				string xy = Fmt(Math.Round(pts[i].X - origin.X, 2)) + "," + Fmt(Math.Round(pts[i].Y - origin.Y, 2));
				if (t == 0)
					sb.Append("M " + xy + " ");
				else if (t == 3 && i + 2 < pts.Length)
				{
					sb.Append("C " + xy + " " + Fmt(Math.Round(pts[i + 1].X - origin.X, 2)) + "," + Fmt(Math.Round(pts[i + 1].Y - origin.Y, 2)) + " "
						+ Fmt(Math.Round(pts[i + 2].X - origin.X, 2)) + "," + Fmt(Math.Round(pts[i + 2].Y - origin.Y, 2)) + " ");
					i += 2;
				}
				else
					sb.Append("L " + xy + " ");
				if ((types[i] & 0x80) != 0)
					sb.Append("Z ");
			}
			return sb.ToString().Trim();
		}

		/// <summary>A spark Path in the group with the outline's data.</summary>
		public XmlNode AddMxmlPath(XmlNode group, PointF location)
		{
			XmlElement path = group.OwnerDocument.CreateElement("s", "Path", "library://ns.adobe.com/flex/spark");
			path.SetAttribute("data", GetPathData(location));
			group.AppendChild(path);
			return path;
		}

		/// <summary>A XAML Path in the canvas with the outline's data.</summary>
		public XamlXmlNodeWrapper AddXamlPath(XamlXmlNodeWrapper canvas, PointF location)
		{
			XamlXmlNodeWrapper path = canvas.AddChild("Path");
			((XmlElement)path.Node).SetAttribute("Data", GetPathData(location));
			return path;
		}

		/// <summary>A second XAML Path on top, for the line drawn over effects.</summary>
		public XamlXmlNodeWrapper AddXamlOverlayPath(XamlXmlNodeWrapper canvas, PointF location)
		{
			return AddXamlPath(canvas, location);
		}

		/// <summary>Rich text goes to XAML as text runs of a TextBlock; null when the shape has no rich text.</summary>
		public XamlXmlNodeWrapper TryAddRtfToXaml(XamlXmlNodeWrapper canvas)
		{
			if (!HasRtf)
				return null;
			XamlXmlNodeWrapper block = canvas.AddChild("TextBlock");
			XmlElement el = (XmlElement)block.Node;
			el.SetAttribute("TextWrapping", "Wrap");
			foreach (RtfParser.Run run in RtfParser.Parse(Rtf))
			{
				XmlElement r = el.OwnerDocument.CreateElement("Run", el.NamespaceURI);
				r.SetAttribute("Text", run.Text);
				if (run.Bold) r.SetAttribute("FontWeight", "Bold");
				if (run.Italic) r.SetAttribute("FontStyle", "Italic");
				if (run.Underline) r.SetAttribute("TextDecorations", "Underline");
				if (run.Size > 0) r.SetAttribute("FontSize", Fmt(run.Size * 96 / 72.0));
				el.AppendChild(r);
			}
			return block;
		}

		/// <summary>Plain text as a XAML TextBlock in the state's font (empty for an empty input box, which the viewer types into).</summary>
		public XamlXmlNodeWrapper TryAddTextToXaml(XamlXmlNodeWrapper canvas, CellState state)
		{
			string text = DisplayText ?? "";
			if (text.Length == 0 && !(this is InputBoxShape))
				return null;
			Style st = Style;
			XamlXmlNodeWrapper block = canvas.AddChild("TextBlock");
			XmlElement el = (XmlElement)block.Node;
			el.SetAttribute("Text", text);
			el.SetAttribute("TextWrapping", "Wrap");
			el.SetAttribute("FontFamily", st.FontFamily);
			el.SetAttribute("FontSize", Fmt(Style.ToSize(state == CellState.Hover ? st.HoverFontSize : state == CellState.Pressed ? st.PressedFontSize : st.FontSize) * 96 / 72.0));
			el.SetAttribute("FontWeight", state == CellState.Hover ? st.HoverFontWeight : state == CellState.Pressed ? st.PressedFontWeight : st.FontWeight);
			el.SetAttribute("FontStyle", state == CellState.Hover ? st.HoverFontStyle : state == CellState.Pressed ? st.PressedFontStyle : st.FontStyle);
			Color c = state == CellState.Hover ? st.HoverColor : state == CellState.Pressed ? st.PressedColor : st.Color;
			el.SetAttribute("Foreground", "#" + c.A.ToString("X2") + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2"));
			el.SetAttribute("TextAlignment", st.TextAlign == StringAlignment.Near ? "Left" : st.TextAlign == StringAlignment.Far ? "Right" : "Center");
			return block;
		}

		#endregion
	}
}
