using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>The fill kinds; SolidColor, Vertical, Horizontal, Diagonal (and the …2 reverse kinds) are other names of the kinds they alias.</summary>
	public enum BackgroundType
	{
		None, Solid, TopToBottom, BottomToTop, LeftToRight, RightToLeft, TopLeftToBottomRight, BottomLeftToTopRight,
		HorizontalLRtoRL, HorizontalRLtoLR, VerticalBTtoTB, VerticalTBtoBT, RadialLRtoUL, RadialULtoLR, Path, Hatch, Texture, SystemTexture,
		Linear,	// a linear gradient along GradientAngle (the gradient editor's type)
		SolidColor = Solid, Vertical = TopToBottom, Vertical2 = BottomToTop, Horizontal = LeftToRight, Horizontal2 = RightToLeft,
		Diagonal = TopLeftToBottomRight, Diagonal2 = BottomLeftToTopRight
	}

	/// <summary>
	/// The look of a shape, read from its attributes: line, fill, text, shadow, image effects, and
	/// the frame border. Hover and Pressed variants are the same attributes with that prefix.
	/// </summary>
	public class Style
	{
		readonly Shape mShape;
		Font mFont;

		public Style(Shape shape)
		{
			mShape = shape;
		}

		XmlNode Source { get { return mShape.XmlSource; } }

		string Get(string name) { return Shape.GetAttr(Source, name, null); }
		float GetF(string name, float def) { return Shape.GetFloat(Source, name, def); }
		int GetI(string name, int def) { return (int)Math.Round(Shape.GetFloat(Source, name, def)); }
		bool GetB(string name, bool def) { return Value.GetBooleanValue(Get(name), def); }
		Color GetC(string name, Color def) { return ParseColor(Get(name), def); }
		string State(string prefix, string name) { return Get(prefix + name) != null ? prefix + name : name; }

		/// <summary>A length as the dialogs' length controls write it ("4pt", "10%", "6" in the plain unit): pixels, or a percentage of whole.</summary>
		internal float GetLength(string name, float whole, float def, Unit plain = Unit.Pixel)
		{
			Value v = new Value(Get(name), plain);
			if (v.Unit == Unit.None)
				return def;
			return v.IsPercent ? whole * v.NumberValue / 100 : v.GetPixelValue();
		}

		/// <summary>A place along a side, as a fraction of whole: "30%" or a length ("12px") as the shape pages' length controls write it, or a plain fraction ("0.3").</summary>
		internal float GetFraction(string name, float whole, float def)
		{
			Value v = new Value(Get(name));
			if (v.Unit == Unit.None)
				return def;
			if (v.Unit == Unit.Number)
				return v.NumberValue;
			if (v.IsPercent)
				return v.NumberValue / 100;
			return whole > 0 ? v.GetPixelValue() / whole : def;
		}

		public static Color ParseColor(string s, Color def)
		{
			if (string.IsNullOrEmpty(s))
				return def;
			try
			{
				if (s.Equals("transparent", StringComparison.OrdinalIgnoreCase))
					return Color.Transparent;
				return ColorTranslator.FromHtml(s);
			}
			catch (Exception)
			{
				return def;
			}
		}

		public static BackgroundType ParseBackgroundType(string s, BackgroundType def)
		{
			BackgroundType t;
			switch (s)
			{
				case null: case "": return def;
				case "GradientNS": return BackgroundType.TopToBottom;
				case "GradientSN": return BackgroundType.BottomToTop;
				case "GradientWE": return BackgroundType.LeftToRight;
				case "GradientEW": return BackgroundType.RightToLeft;
				case "GradientNWSE": return BackgroundType.TopLeftToBottomRight;
				case "GradientSWNE": return BackgroundType.BottomLeftToTopRight;
			}
			return Enum.TryParse(s, true, out t) ? t : def;
		}

		#region Line

		public int LineWidth { get { return GetI("LineWidth", 1); } }
		public Color LineColor { get { return GetC("LineColor", Color.Black); } }
		public int HoverLineWidth { get { return GetI(State("Hover", "LineWidth"), LineWidth); } }
		public Color HoverLineColor { get { return GetC(State("Hover", "LineColor"), LineColor); } }
		public int PressedLineWidth { get { return GetI(State("Pressed", "LineWidth"), LineWidth); } }
		public Color PressedLineColor { get { return GetC(State("Pressed", "LineColor"), LineColor); } }
		public int CornerRadius { get { return GetI("CornerRadius", 0); } }
		public string LineType { get { return Get("LineType") ?? "straight"; } }
		public Color ArrowHeadColor { get { return GetC("ArrowHeadColor", LineColor); } }
		public Color ArrowTailColor { get { return GetC("ArrowTailColor", ArrowHeadColor); } }

		public Pen CreatePen(string prefix)
		{
			Pen pen = new Pen(Alpha(GetC(State(prefix, "LineColor"), LineColor)), Math.Max(GetI(State(prefix, "LineWidth"), LineWidth), 0));
			// Dash lengths in line widths ("3 3"), caps and joins by their GDI+ names.
			float[] dash = Shape.ParseFloats(Get("LineDashPattern"));
			if (dash.Length >= 2 && Array.TrueForAll(dash, f => f > 0))
				pen.DashPattern = dash;
			DashCap dc;
			if (Enum.TryParse(Get("LineDashCap") ?? "", true, out dc)) pen.DashCap = dc;
			LineCap cap;
			if (Enum.TryParse(Get("LineStartCap") ?? "", true, out cap)) pen.StartCap = cap;
			if (Enum.TryParse(Get("LineEndCap") ?? "", true, out cap)) pen.EndCap = cap;
			LineJoin join;
			pen.LineJoin = Enum.TryParse(Get("LineJoin") ?? "", true, out join) ? join : LineJoin.Round;
			return pen;
		}

		#endregion

		#region Fill

		/// <summary>0 (opaque) to 1 (invisible); the dialogs show it as TransparencyPercentage.</summary>
		public float Transparency { get { return GetF("Transparency", 0); } }

		public Color Alpha(Color c)
		{
			int a = (int)Math.Round(c.A * (1 - Math.Min(Math.Max(Transparency, 0), 1)));
			return Color.FromArgb(a, c);
		}

		public BackgroundType BackgroundType { get { return ParseBackgroundType(Get("BackgroundType"), BackgroundType.Solid); } }
		// With neither type nor colour set (or a fill of None) the colour is transparent, as the editor draws no fill.
		public Color BackgroundColor { get { return GetC("BackgroundColor", Get("BackgroundType") == null || BackgroundType == BackgroundType.None ? Color.Transparent : Color.White); } set { Shape.SetAttr(Source, "BackgroundColor", Dialog.FormatColor(value)); } }
		public Color BackgroundColorAlt { get { return GetC("BackgroundColorAlt", BackgroundColor); } }
		public BackgroundType HoverBackgroundType { get { return ParseBackgroundType(Get(State("Hover", "BackgroundType")), BackgroundType); } }
		public Color HoverBackgroundColor { get { return GetC(State("Hover", "BackgroundColor"), BackgroundColor); } }
		public Color HoverBackgroundColorAlt { get { return GetC(State("Hover", "BackgroundColorAlt"), BackgroundColorAlt); } }
		public BackgroundType PressedBackgroundType { get { return ParseBackgroundType(Get(State("Pressed", "BackgroundType")), BackgroundType); } }
		public Color PressedBackgroundColor { get { return GetC(State("Pressed", "BackgroundColor"), BackgroundColor); } }
		public Color PressedBackgroundColorAlt { get { return GetC(State("Pressed", "BackgroundColorAlt"), BackgroundColorAlt); } }
		public Color BackColor { get { return BackgroundColor; } }
		public Color SelectionBackColor { get { return Color.FromArgb(64, SystemColors.Highlight); } }

		/// <summary>False when the fill is transparent, so nothing under the shape is covered.</summary>
		public bool PaintsBackground
		{
			get
			{
				return BackgroundType != BackgroundType.None && BackgroundColor.A != 0;
			}
		}

		/// <summary>The brush of the fill for a rectangle, for the normal, Hover or Pressed state.</summary>
		public Brush CreateBrush(RectangleF r, string prefix)
		{
			BackgroundType type = ParseBackgroundType(Get(State(prefix, "BackgroundType")), BackgroundType.Solid);
			Color c1 = Alpha(GetC(State(prefix, "BackgroundColor"), BackgroundColor));
			Color c2 = Alpha(GetC(State(prefix, "BackgroundColorAlt"), c1));
			if (r.Width < 1) r.Width = 1;
			if (r.Height < 1) r.Height = 1;
			switch (type)
			{
				case BackgroundType.None: return new SolidBrush(Color.Transparent);
				case BackgroundType.Hatch:
					HatchStyle hs;
					if (!Enum.TryParse(Get("BackgroundHatchStyle") ?? "", true, out hs))
						hs = HatchStyle.ForwardDiagonal;
					return new HatchBrush(hs, Alpha(GetC("BackgroundHatchLineColor", Color.Black)), c1);
				case BackgroundType.Texture: case BackgroundType.SystemTexture:
					Image texture = GetTexture(type);
					if (texture == null)
						return new SolidBrush(c1);
					// The picture starts at the shape's corner; BackgroundTextureWrapMode tiles, flips or (Clamp) shows it once.
					WrapMode wm;
					TextureBrush tb = new TextureBrush(texture, Enum.TryParse(Get("BackgroundTextureWrapMode") ?? "", true, out wm) ? wm : WrapMode.Tile);
					tb.TranslateTransform(r.X, r.Y);
					return tb;
				case BackgroundType.Solid:
					return new SolidBrush(c1);
				default:
					return GradientFile.CreateBrush(Source, r, type, c1, c2) ?? new SolidBrush(c1);
			}
		}

		static readonly System.Collections.Generic.Dictionary<string, Image> smSystemTextures = new System.Collections.Generic.Dictionary<string, Image>();

		/// <summary>
		/// The picture a texture fill tiles: a file of the factory textures (BackgroundSystemTextureStyle,
		/// relative to the folder above them, e.g. Basic/x.png), or the image shape of a resource layer named by BackgroundTextureStyle.
		/// </summary>
		Image GetTexture(BackgroundType type)
		{
			if (type == BackgroundType.SystemTexture)
			{
				string rel = Get("BackgroundSystemTextureStyle");
				if (string.IsNullOrEmpty(rel))
					return null;
				lock (smSystemTextures)
				{
					Image img;
					if (!smSystemTextures.TryGetValue(rel, out img))
					{
						IUrl url = new Url(TELTATRO.ControlsKit.TexturePaletteInterchange.GetFactoryFolder().ToFolder(), rel);
						img = url.DoesFileExist() ? Image.FromFile(url.ToFileSystemPath()) : null;
						smSystemTextures[rel] = img;
					}
					return img;
				}
			}
			string name = Get("BackgroundTextureStyle");
			ShapeCollection shapes = mShape.Shapes;
			if (string.IsNullOrEmpty(name) || shapes == null || shapes.LayerCollection == null)
				return null;
			foreach (ShapeCollection layer in shapes.LayerCollection.ResourceLayers)
			{
				foreach (Shape s in layer)
				{
					if (s is ImageShape && Shape.GetAttr(s.XmlSource, "Name", null) == name)
						return ((ImageShape)s).Image;
				}
			}
			return null;
		}

		/// <summary>Fills a rectangle with the shape's background (the frame background for alter-ego shapes).</summary>
		public void DrawBackground(DrawContext dc, Rectangle r, int state)
		{
			string prefix = state == 1 ? "Hover" : state == 2 ? "Pressed" : "";
			if (Get(State(prefix, "BackgroundType")) == null && Get("BackgroundColor") == null)
				return;
			using (Brush b = CreateBrush(r, prefix))
				dc.InnerGraphics.FillRectangle(b, r);
		}

		#endregion

		#region Text

		public string FontFamily { get { return Get("FontFamily") ?? "Arial"; } }
		public string FontSize { get { return Get("FontSize") ?? "10"; } }
		public string FontWeight { get { return Get("FontWeight") ?? (GetB("FontBold", false) ? "Bold" : "Normal"); } }
		public string FontStyle { get { return Get("FontStyle") ?? (GetB("FontItalic", false) ? "Italic" : "Normal"); } }
		public bool Underline { get { return GetB("Underline", false); } }
		internal bool HoverUnderline { get { return GetB(State("Hover", "Underline"), false); } }
		internal bool PressedUnderline { get { return GetB(State("Pressed", "Underline"), false); } }
		public Color Color { get { return Alpha(GetC("Color", Color.Black)); } }
		public string HoverFontSize { get { return Get(State("Hover", "FontSize")) ?? FontSize; } }
		public string HoverFontWeight { get { return Get(State("Hover", "FontWeight")) ?? FontWeight; } }
		public string HoverFontStyle { get { return Get(State("Hover", "FontStyle")) ?? FontStyle; } }
		public Color HoverColor { get { return GetC(State("Hover", "Color"), Color); } }
		public string PressedFontSize { get { return Get(State("Pressed", "FontSize")) ?? FontSize; } }
		// The number of a font size as written ("12", "12pt").
		public static float ToSize(string size) { return (float)Value.GetDoubleValue(size, 10); }
		public string PressedFontWeight { get { return Get(State("Pressed", "FontWeight")) ?? FontWeight; } }
		public string PressedFontStyle { get { return Get(State("Pressed", "FontStyle")) ?? FontStyle; } }
		public Color PressedColor { get { return GetC(State("Pressed", "Color"), Color); } }

		public Font Font
		{
			get
			{
				if (mFont == null)
					mFont = CreateFont(FontFamily, ToSize(FontSize), FontWeight, FontStyle, Underline);
				return mFont;
			}
		}

		public static Font CreateFont(string family, float size, string weight, string style, bool underline)
		{
			System.Drawing.FontStyle fs = System.Drawing.FontStyle.Regular;
			if (string.Equals(weight, "bold", StringComparison.OrdinalIgnoreCase)) fs |= System.Drawing.FontStyle.Bold;
			if (string.Equals(style, "italic", StringComparison.OrdinalIgnoreCase)) fs |= System.Drawing.FontStyle.Italic;
			if (underline) fs |= System.Drawing.FontStyle.Underline;
			try
			{
				return new Font(family, Math.Max(size, 1), fs, GraphicsUnit.Point);
			}
			catch (ArgumentException)
			{
				return new Font(FontFamily_GenericSansSerif, Math.Max(size, 1), fs, GraphicsUnit.Point);
			}
		}

		static System.Drawing.FontFamily FontFamily_GenericSansSerif { get { return System.Drawing.FontFamily.GenericSansSerif; } }

		public StringAlignment TextAlign { get { return ParseAlign(Get("TextAlign"), StringAlignment.Center); } }
		public StringAlignment VerticalAlign { get { return ParseAlign(Get("VerticalAlign"), StringAlignment.Center); } }

		public static StringAlignment ParseAlign(string s, StringAlignment def)
		{
			switch ((s ?? "").ToLowerInvariant())
			{
				case "left": case "top": case "near": return StringAlignment.Near;
				case "right": case "bottom": case "far": return StringAlignment.Far;
				case "center": case "middle": return StringAlignment.Center;
			}
			return def;
		}

		// Text keeps 4 pixels off the edges; a picture (the editor's canvas too, like a frame's
		// root in MimicMovieFile) has none, so a saved capture keeps its size.
		int DefaultPadding { get { return mShape is ImageShape ? 0 : 4; } }
		public int PaddingLeft { get { return GetI("PaddingLeft", DefaultPadding); } }
		public int PaddingTop { get { return GetI("PaddingTop", DefaultPadding); } }
		public int PaddingRight { get { return GetI("PaddingRight", DefaultPadding); } }
		public int PaddingBottom { get { return GetI("PaddingBottom", DefaultPadding); } }
		public Padding Padding { get { return new Padding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom); } }

		public StringFormat CreateStringFormat()
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = TextAlign;
			sf.LineAlignment = VerticalAlign;
			return sf;
		}

		#endregion

		#region Shadow and effects

		public bool EnableShadow { get { return GetB("EnableShadow", false); } }
		public int ShadowDX { get { return GetI("ShadowDX", 4); } }
		public int ShadowDY { get { return GetI("ShadowDY", 4); } }
		public Color ShadowColor { get { return GetC("ShadowColor", Color.DimGray); } }
		public float ShadowTransparency { get { return GetF("ShadowTransparency", 0.5f); } }
		public int ShadowLineWidth { get { return GetI("ShadowLineWidth", LineWidth); } }
		public Color ShadowLineColor { get { return GetC("ShadowLineColor", ShadowColor); } }

		// Inner shadow and light: offsets and width are lengths (a percentage of the shape's width or
		// height); the transparencies are kept as percentages, as their dialog pages write them.
		internal bool EnableInnerShadow { get { return GetB("EnableInnerShadow", false); } }
		internal Color InnerShadowColor { get { return GetC("InnerShadowColor", Color.Black); } }
		internal float InnerShadowTransparency { get { return GetF("InnerShadowTransparencyPercentage", 50) / 100; } }
		internal bool EnableLightEffect { get { return GetB("EnableLightEffect", false); } }
		internal Color LightEffectColor { get { return GetC("LightEffectColor", Color.White); } }
		internal float LightEffectTransparency { get { return GetF("LightEffectTransparencyPercentage", 0) / 100; } }
		/// <summary>Intensity 0 … 1: the share of the light's radius that is lit at full strength.</summary>
		internal float LightEffectFactor { get { return GetF("LightEffectFactor", 0); } }

		public bool EnableBlurEffect { get { return GetB("EnableBlurEffect", false); } }
		public bool EnableBlurInsideEffect { get { return GetB("EnableBlurInsideEffect", false); } }
		public bool EnableShadeEffect { get { return GetB("EnableShadeEffect", false); } }
		public bool EnableGrayScaleEffect { get { return GetB("EnableGrayScaleEffect", false); } }
		public bool EnableZoomEffect { get { return GetB("EnableZoomEffect", false); } }
		public float ZoomEffectFactor { get { return GetF("ZoomEffectFactor", 2); } }
		/// <summary>Where the magnified picture is shown: moved by these factors of the shape's width and height.</summary>
		internal float ZoomEffectMoveXFactor { get { return GetF("ZoomEffectMoveXFactor", 0); } }
		internal float ZoomEffectMoveYFactor { get { return GetF("ZoomEffectMoveYFactor", 0); } }
		internal int ZoomEffectLineWidth { get { return GetI("ZoomEffectLineWidth", 1); } }
		internal Color ZoomEffectLineColor { get { return GetC("ZoomEffectLineColor", LineColor); } }
		// The effect pages (017 ImageEffectsDialogPage) set these on their preview shapes.
		public int ImageBlurFactor { get { return GetI("ImageBlurFactor", 4); } set { Shape.SetAttr(Source, "ImageBlurFactor", value.ToString()); } }
		/// <summary>How dark the shade effect makes the picture: 1 (light) … 9 (dark), as the effect pages offer it.</summary>
		public int ImageShadeFactor { get { return GetI("ImageShadeFactor", 5); } set { Shape.SetAttr(Source, "ImageShadeFactor", value.ToString()); } }
		public float ImageScaleFactor { get { return GetF("ImageScaleFactor", 1); } set { Shape.SetAttr(Source, "ImageScaleFactor", Shape.Fmt(value)); } }

		public bool ImageScaleCropEnabled { get { return GetB("EnableCropRectangle", false); } set { Shape.SetAttr(Source, "EnableCropRectangle", value ? "true" : null); } }

		/// <summary>The crop of an image shape's picture, "x,y,w,h" in CropRectangle.</summary>
		public Rectangle ImageScaleCropRectangle
		{
			get
			{
				float[] f = Shape.ParseFloats(Get("CropRectangle"));
				return f.Length == 4 ? new Rectangle((int)f[0], (int)f[1], (int)f[2], (int)f[3]) : Rectangle.Empty;
			}
			set { Shape.SetAttr(Source, "CropRectangle", value.IsEmpty ? null : value.X + "," + value.Y + "," + value.Width + "," + value.Height); }
		}

		#endregion

		#region Frame border

		/// <summary>The frame border style name ("none", "solid", "groove", "3d" …).</summary>
		public string Border { get { return Get("Border") ?? "none"; } }
		public int BorderWidth { get { return GetI("BorderWidth", 0); } }
		public Color BorderColor { get { return GetC("BorderColor", Color.Empty); } }

		public Border ComputedBorder
		{
			get
			{
				CssBorderStyle style = CssBorderStyle.None;
				string b = Border.Replace("-", "");
				if (b == "3d" || b == "3D")
					style = CssBorderStyle._3D;
				else
					Enum.TryParse(b, true, out style);
				return new Border(style, style == CssBorderStyle.None ? 0 : BorderWidth, new CssColor(BorderColor.IsEmpty ? Color.Black : BorderColor));
			}
		}

		#endregion
	}
}
