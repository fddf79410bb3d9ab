using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>
	/// The shapes of one layer, a &lt;Shapes&gt; element, in document order (first drawn first).
	/// It keeps the variable formatter and condition applier its shapes are shown with.
	/// </summary>
	public class ShapeCollection : IEnumerable<Shape>, IPropertyHolder, IDisposable
	{
		readonly List<Shape> mList = new List<Shape>();
		readonly Control mView;
		XmlNode mSource;
		VariableFormatter mFormatter;

		public ShapeCollection(Control view)
		{
			mView = view;
		}

		public ShapeCollection(VariableFormatter formatter, XmlNode source, bool load)
		{
			mFormatter = formatter;
			mSource = source;
			if (load)
				Load(source);
		}

		public ShapeCollection(VariableFormatter formatter, Rectangle container, XmlNode source, bool load) : this(formatter, source, load)
		{
			ContainerRectangle = container;
		}

		public Control View { get { return mView ?? (LayerCollection == null ? null : LayerCollection.View); } }
		public XmlNode XmlSource { get { return mSource; } set { mSource = value; } }
		public Rectangle ContainerRectangle { get; set; }
		public bool EditMode { get; set; }
		public ConditionApplyer ConditionApplyer { get; set; }
		/// <summary>The layers of the view this (temporary) collection's shapes stand over.</summary>
		public LayerCollection OriginalLayers { get; set; }
		public LayerCollection LayerCollection { get; set; }

		public VariableFormatter VariableFormatter
		{
			get
			{
				if (mFormatter == null)
					mFormatter = new VariableFormatter();
				return mFormatter;
			}
			set { mFormatter = value; }
		}

		public bool IsResourceLayer { get { return Value.GetBooleanValue(Shape.GetAttr(mSource, "IsResourceLayer", null), false); } }
		public bool IsHidden { get { return Value.GetBooleanValue(Shape.GetAttr(mSource, "Hidden", null), false); } }

		public int LayerIndex { get { return LayerCollection == null ? -1 : LayerCollection.IndexOf(this); } }

		public ShapeCollection NextLayer
		{
			get
			{
				int i = LayerIndex;
				return i < 0 || i + 1 >= LayerCollection.Count ? null : LayerCollection[i + 1];
			}
		}

		public ShapeCollection PreviousLayer
		{
			get
			{
				int i = LayerIndex;
				return i <= 0 ? null : LayerCollection[i - 1];
			}
		}

		#region List

		public int Count { get { return mList.Count; } }
		public Shape this[int index] { get { return mList[index]; } }
		public int IndexOf(Shape shape) { return mList.IndexOf(shape); }
		public IEnumerator<Shape> GetEnumerator() { return mList.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return mList.GetEnumerator(); }

		/// <summary>Builds a shape for every &lt;Shape&gt; child of the node (the node becomes the source).</summary>
		public void Load(XmlNode source)
		{
			Clear();
			mSource = source;
			if (source == null)
				return;
			foreach (XmlNode n in source.ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element && n.Name == "Shape")
				{
					Shape s = Shape.AllocShape(n);
					s.Owner = this;
					s.Init();
					mList.Add(s);
				}
			}
			Route();
		}

		internal void AddOwned(Shape shape)
		{
			mList.Add(shape);
		}

		public void Add(Shape shape)
		{
			shape.Owner = this;
			mList.Add(shape);
			if (!shape.Disposed)
				shape.Reinit();
		}

		public void Prepend(Shape shape)
		{
			shape.Owner = this;
			mList.Insert(0, shape);
			shape.Reinit();
		}

		public void Insert(int index, Shape shape)
		{
			shape.Owner = this;
			mList.Insert(Math.Min(Math.Max(index, 0), mList.Count), shape);
			shape.Reinit();
		}

		/// <summary>Adds a shape whose node the caller has already put next to (or in) the target's node: its place follows the XML.</summary>
		public void Insert(Shape target, InsertWhere where, Shape shape)
		{
			Insert(XmlIndexOf(shape.XmlSource), shape);
		}

		/// <summary>Inserts when the shape's node is a child of this collection's node; false otherwise (it went into a group).</summary>
		public bool TryInsert(Shape target, InsertWhere where, Shape shape)
		{
			if (shape.XmlSource.ParentNode != mSource)
				return false;
			Insert(target, where, shape);
			return true;
		}

		int XmlIndexOf(XmlNode node)
		{
			int i = 0;
			for (XmlNode n = node.PreviousSibling; n != null; n = n.PreviousSibling)
			{
				if (FindSource(n) != null)
					i++;
			}
			return i;
		}

		public void Remove(Shape shape)
		{
			if (mList.Remove(shape) && shape.Owner == this)
				shape.Owner = null;
		}

		public void Remove(XmlNode node)
		{
			Shape s = FindSource(node);
			if (s != null)
				Remove(s);
		}

		public void Clear()
		{
			foreach (Shape s in mList)
				s.Dispose();
			mList.Clear();
		}

		public Shape FindSource(XmlNode node)
		{
			foreach (Shape s in mList)
			{
				if (s.XmlSource == node)
					return s;
			}
			return null;
		}

		public Shape GetNode(XmlNode node)
		{
			return FindSource(node);
		}

		/// <summary>The topmost visible shape under the point.</summary>
		public Shape GetNodeAt(Point p)
		{
			for (int i = mList.Count - 1; i >= 0; i--)
			{
				Shape s = mList[i];
				if (!s.Hidden && !s.HiddenInEditor && s.IsSelectable && s.Contains(p))
					return s;
			}
			return null;
		}

		public void Route()
		{
			foreach (Shape s in mList)
				s.Route();
		}

		public void Dispose()
		{
			Clear();
		}

		#endregion

		#region Collect

		public IList<InputBoxShape> CollectInputBoxShapes()
		{
			List<InputBoxShape> list = new List<InputBoxShape>();
			foreach (Shape s in mList)
			{
				if (s is InputBoxShape)
					list.Add((InputBoxShape)s);
			}
			return list;
		}

		public IList<CursorOvalShape> CollectCursorShapes()
		{
			List<CursorOvalShape> list = new List<CursorOvalShape>();
			foreach (Shape s in mList)
			{
				if (s is CursorOvalShape)
					list.Add((CursorOvalShape)s);
			}
			return list;
		}

		/// <summary>The shapes with an action attribute (StartAction, ClickAction …) set to the action.</summary>
		public IList<Shape> CollectShapesWithAction(string action)
		{
			List<Shape> list = new List<Shape>();
			foreach (Shape s in mList)
			{
				foreach (XmlAttribute a in s.XmlSource.Attributes)
				{
					if (a.Name.EndsWith("Action") && a.Value == action)
					{
						list.Add(s);
						break;
					}
				}
			}
			return list;
		}

		#endregion

		#region Edits for output

		/// <summary>Group children become shapes of the layer, at absolute positions.</summary>
		public void FlattenShapes()
		{
			bool changed = false;
			foreach (Shape s in new List<Shape>(mList))
			{
				GroupShape g = s as GroupShape;
				if (g == null)
					continue;
				Point origin = new Point((int)Shape.GetFloat(g.XmlSource, "X", 0), (int)Shape.GetFloat(g.XmlSource, "Y", 0));
				List<XmlNode> children = new List<XmlNode>();
				foreach (XmlNode n in g.XmlSource.ChildNodes)
				{
					if (n.Name == "Shape")
						children.Add(n);
				}
				foreach (XmlNode n in children)
				{
					Shape.RelativizePosition(n, origin, Point.Empty);
					mSource.InsertBefore(n, g.XmlSource);
				}
				mSource.RemoveChild(g.XmlSource);
				changed = true;
			}
			if (changed)
				Load(mSource);
		}

		/// <summary>Shapes anchored to the right or bottom (Right/Bottom distances) get X/Y in the container.</summary>
		public void AbsolutizeShapesPositions()
		{
			foreach (Shape s in mList)
			{
				XmlNode n = s.XmlSource;
				RectangleF r = s.DefiningRectangle;
				string right = Shape.GetAttr(n, "Right", null), bottom = Shape.GetAttr(n, "Bottom", null);
				if (right != null)
				{
					Shape.SetAttr(n, "X", Shape.Fmt(ContainerRectangle.Width - Shape.GetFloat(n, "Right", 0) - r.Width));
					Shape.SetAttr(n, "Right", null);
				}
				if (bottom != null)
				{
					Shape.SetAttr(n, "Y", Shape.Fmt(ContainerRectangle.Height - Shape.GetFloat(n, "Bottom", 0) - r.Height));
					Shape.SetAttr(n, "Bottom", null);
				}
				if (right != null || bottom != null)
					s.Reinit();
			}
		}

		/// <summary>When the frame gets a new length and shapes keep their times, their fractions are rescaled (one change per shape).</summary>
		public void AddShapeTimeSpansChanges(Operation op, double newSeconds, bool keepTimes)
		{
			if (!keepTimes || newSeconds <= 0)
				return;
			foreach (Shape s in mList)
			{
				double old = s.FrameTimeLength / 1000.0;
				PropertyBag bag = new PropertyBag();
				bag["attribute", "StartTime"] = Shape.Fmt(Math.Min(s.StartTimePercent * old / newSeconds, 1));
				bag["attribute", "EndTime"] = Shape.Fmt(Math.Min(s.EndTimePercent * old / newSeconds, 1));
				op.AddChange(new PropertyChange(s, bag));
			}
		}

		#endregion

		#region Drawing

		/// <summary>The graphics settings shapes are drawn with.</summary>
		public static void InitGraphics(DrawContext dc)
		{
			Graphics g = dc.InnerGraphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
		}

		bool IsShown(Shape s, ShapePaintEventArgs se)
		{
			if (se.ShowInvisibleElements)
				return !s.HiddenInEditor || s == se.HotShape;
			return !s.Hidden && !s.ConditionallyHidden;
		}

		public void Draw(ShapePaintEventArgs se)
		{
			if (IsHidden && !se.BitmapDrawing && se.Selection != null)
				return;
			foreach (Shape s in mList)
			{
				if (IsShown(s, se))
					s.OnPaint(se);
			}
		}

		/// <summary>Draws the layer on a frame of the given size over its picture.</summary>
		public void Draw(DrawContext dc, SizeF size, Image image)
		{
			InitGraphics(dc);
			ShapePaintEventArgs se = new ShapePaintEventArgs(dc);
			se.Image = image;
			se.BitmapDrawing = true;
			Draw(se);
		}

		/// <summary>The picture with the shapes that need it (effects on the picture) drawn in: a bitmap of w×h.</summary>
		public Bitmap CreatePreCachedEffectsBitmap(ImageShape background, int width, int height)
		{
			Bitmap bm = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
			using (Graphics g = Graphics.FromImage(bm))
			{
				InitGraphics(new DrawContext(g));
				Image img = background.ProcessedImage;
				foreach (Shape s in mList)
				{
					if (s.Hidden || s.ConditionallyHidden)
						continue;
					background.EnableBlurEffect |= s.Style.EnableBlurEffect;
					background.EnableShadeEffect |= s.Style.EnableShadeEffect;
					background.EnableGrayScaleEffect |= s.Style.EnableGrayScaleEffect;
				}
				Image shown = background.EffectsAppliedImage ?? img;
				if (shown != null)
					g.DrawImage(shown, new Rectangle(0, 0, width, height));
				foreach (Shape s in mList)
				{
					if (!s.Hidden && !s.ConditionallyHidden && s.NeedsPrecompile())
						s.Paint(g, img, "", Point.Empty);
				}
			}
			return bm;
		}

		#endregion

		#region IPropertyHolder (the layer's own attributes)

		public void SetProperty(PropertyPath path, object value)
		{
			// zIndex is the layer's place among the layers (the layers pane's depth commands).
			if (path.Last == "zIndex" && LayerCollection != null)
				LayerCollection.Move(this, (int)Value.GetFloatValue(value, 0f));
			else
				Shape.SetAttr(mSource, path.Last, value == null ? null : Value.GetStringValue(value));
		}

		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			if (path.Last == "zIndex" && LayerCollection != null)
				return LayerIndex;
			return Shape.GetAttr(mSource, path.Last, null) ?? defaultValue;
		}

		#endregion
	}

	/// <summary>A frame (or master frame) whose layer the capture editor shows above or below its own shapes.</summary>
	public interface ICaptureEditorPaneViewLayer
	{
		bool Visible { get; }
		ShapeCollection ShapesCollection { get; }
		Shape BackgroundShape { get; }
		ImageShape ImageShape { get; }
		XmlNode Root { get; }
		bool TryAddShapeTimeSpansChanges(Operation op, PropertyBag bag);
	}

	/// <summary>The layers of a capture, one ShapeCollection per &lt;Shapes&gt; element of the overlay, first drawn first.</summary>
	public class LayerCollection : List<ShapeCollection>, IDisposable
	{
		readonly Control mView;
		int mCurrent;
		ConditionApplyer mApplyer;
		VariableFormatter mFormatter = new VariableFormatter();

		public LayerCollection(Control view)
		{
			mView = view;
		}

		public Control View { get { return mView; } }
		public XmlNode XmlSource { get; private set; }
		public bool EditMode { get; set; }
		/// <summary>The view's grid (the capture editor's own type); the layers only keep it.</summary>
		public object Grid { get; set; }

		public VariableFormatter VariableFormatter
		{
			get { return mFormatter; }
			set
			{
				mFormatter = value;
				foreach (ShapeCollection sc in this)
					sc.VariableFormatter = value;
			}
		}

		public ConditionApplyer ConditionApplyer
		{
			get { return mApplyer; }
			set
			{
				mApplyer = value;
				foreach (ShapeCollection sc in this)
					sc.ConditionApplyer = value;
			}
		}

		public new void Add(ShapeCollection sc)
		{
			Adopt(sc);
			base.Add(sc);
		}

		void Adopt(ShapeCollection sc)
		{
			sc.LayerCollection = this;
			sc.VariableFormatter = mFormatter;
			sc.ConditionApplyer = mApplyer;
			sc.EditMode = EditMode;
		}

		/// <summary>One collection per &lt;Shapes&gt; child of the overlay (one is made when there is none); the first non-resource layer is current.</summary>
		public void Load(XmlNode overlay)
		{
			foreach (ShapeCollection sc in this)
				sc.Dispose();
			Clear();
			XmlSource = overlay;
			foreach (XmlNode n in overlay.ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element && n.Name == "Shapes")
					Add(NewLayer(n));
			}
			if (Count == 0)
				Add(NewLayer(overlay.AppendChild(overlay.OwnerDocument.CreateElement("Shapes"))));
			mCurrent = 0;
			for (int i = 0; i < Count; i++)
			{
				if (!this[i].IsResourceLayer)
				{
					mCurrent = i;
					break;
				}
			}
		}

		ShapeCollection NewLayer(XmlNode node)
		{
			ShapeCollection sc = new ShapeCollection(mView);
			sc.LayerCollection = this;
			sc.VariableFormatter = mFormatter;
			sc.Load(node);
			return sc;
		}

		/// <summary>Puts the layer (and its element among the overlay's) at the index; the current layer stays current.</summary>
		public void Move(ShapeCollection sc, int index)
		{
			ShapeCollection current = CurrentShapes;
			Remove(sc);
			index = Math.Max(0, Math.Min(index, Count));
			XmlNode node = sc.XmlSource, parent = node.ParentNode;
			if (parent != null)
			{
				parent.RemoveChild(node);
				if (index < Count)
					parent.InsertBefore(node, this[index].XmlSource);
				else if (Count > 0)
					parent.InsertAfter(node, this[Count - 1].XmlSource);
				else
					parent.AppendChild(node);
			}
			Insert(index, sc);
			CurrentShapes = current;
		}

		/// <summary>Adds a layer for the node at the index (-1: on top) and makes it current.</summary>
		public ShapeCollection InsertAt(int index, XmlNode node)
		{
			ShapeCollection sc = NewLayer(node);
			Adopt(sc);
			if (index < 0 || index > Count)
				index = Count;
			Insert(index, sc);
			mCurrent = index;
			return sc;
		}

		public ShapeCollection CurrentShapes
		{
			get { return Count == 0 ? null : this[Math.Min(mCurrent, Count - 1)]; }
			set
			{
				int i = IndexOf(value);
				if (i >= 0)
					mCurrent = i;
			}
		}

		public IEnumerable<ShapeCollection> ResourceLayers
		{
			get
			{
				foreach (ShapeCollection sc in this)
				{
					if (sc.IsResourceLayer)
						yield return sc;
				}
			}
		}

		/// <summary>The first resource layer, made when there is none.</summary>
		public ShapeCollection CurrentResourceCollection
		{
			get
			{
				foreach (ShapeCollection sc in ResourceLayers)
					return sc;
				if (XmlSource == null)
					return null;
				XmlElement el = XmlSource.OwnerDocument.CreateElement("Shapes");
				el.SetAttribute("IsResourceLayer", "True");
				XmlSource.PrependChild(el);
				ShapeCollection res = NewLayer(el);
				Insert(0, res);
				mCurrent++;
				return res;
			}
		}

		public IEnumerable<Shape> AllShapes
		{
			get
			{
				foreach (ShapeCollection sc in this)
					foreach (Shape s in sc)
						yield return s;
			}
		}

		bool Any(Func<Style, bool> f)
		{
			foreach (Shape s in AllShapes)
			{
				if (!s.Hidden && f(s.Style))
					return true;
			}
			return false;
		}

		// Blur, shade and gray scale act on the picture outside their shapes: the whole picture gets
		// the effect and the shapes show the plain picture inside them.
		public bool AnyBlurImageEffectEnabled { get { return Any(st => st.EnableBlurEffect); } }
		public bool AnyShadeImageEffectEnabled { get { return Any(st => st.EnableShadeEffect); } }
		public bool AnyGrayScaleImageEffectEnabled { get { return Any(st => st.EnableGrayScaleEffect); } }

		public void Draw(ShapePaintEventArgs se)
		{
			foreach (ShapeCollection sc in this)
			{
				if (!sc.IsResourceLayer)
					sc.Draw(se);
			}
		}

		public void DrawBehindCurrent(ShapePaintEventArgs se)
		{
			for (int i = 0; i < Math.Min(mCurrent, Count); i++)
			{
				if (!this[i].IsResourceLayer)
					this[i].Draw(se);
			}
		}

		public void DrawOnTopOfCurrent(ShapePaintEventArgs se)
		{
			for (int i = mCurrent + 1; i < Count; i++)
			{
				if (!this[i].IsResourceLayer)
					this[i].Draw(se);
			}
		}

		public void Dispose()
		{
			foreach (ShapeCollection sc in this)
				sc.Dispose();
			Clear();
		}
	}

	/// <summary>What a view hands its shapes when they paint: the context and the view's state (selection, hot shape, picture).</summary>
	public class ShapePaintEventArgs : EventArgs
	{
		public ShapePaintEventArgs(DrawContext dc)
		{
			InnerContext = dc;
			ImageScaleX = 1;
			ImageScaleY = 1;
		}

		public ShapePaintEventArgs(DrawContext dc, Control view) : this(dc)
		{
			View = view;
		}

		public ShapePaintEventArgs(PaintEventArgs e, Control view) : this(new DrawContext(e.Graphics), view)
		{
		}

		public DrawContext InnerContext { get; private set; }
		public Control View { get; private set; }
		public Selection Selection { get; set; }
		public Selection DraggedSelection { get; set; }
		public Selection CutSelection { get; set; }
		public Shape HotShape { get; set; }
		public Shape TempShape { get; set; }
		public Shape HotTarget { get; set; }
		public Knobbie HotKnobbie { get; set; }
		public IList<Shape> RolloverShapes { get; set; }
		public Image Image { get; set; }
		public Bitmap EffectsAppliedImage { get; set; }
		public Point ImagePosition { get; set; }
		public float ImageScaleX { get; set; }
		public float ImageScaleY { get; set; }
		public float ImageTransparency { get; set; }
		public Point MovingTranslation { get; set; }
		public bool BitmapDrawing { get; set; }
		public bool PaintBorder { get; set; }
		public bool DrawTrajectories { get; set; }
		public bool DrawActionIndicators { get; set; }
		public bool ShowInvisibleElements { get; set; }
		public bool ShowAnimationElements { get; set; }
		/// <summary>Gives condition tags their colours for the condition indicators (the view's provider).</summary>
		public object ConditionTagProvider { get; set; }
	}
}
