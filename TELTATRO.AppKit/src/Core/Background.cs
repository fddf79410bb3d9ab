/*
 * Paints a rectangle with an optional color, then an optional image whose url is resolved against
 * the base url and loaded through ExternalImageManager, tiled as Repeat says.
 */
using System;
using System.Drawing;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.AppKit
{
	// A CSS-like background: a color, and an image (relative to a base url) placed once or tiled.
	public class Background
	{
		private IUrl mBaseUrl;
		private Color mColor;
		private IUrl mImageUrl;
		private CssBackgroundRepeat mRepeat = CssBackgroundRepeat.Repeat;

		public Background(IUrl baseUrl, Color color, IUrl imageUrl)
		{
			mBaseUrl = baseUrl;
			mColor = color;
			mImageUrl = imageUrl;
		}

		public CssBackgroundRepeat Repeat
		{
			get { return mRepeat; }
			set { mRepeat = value; }
		}

		public void Fill(DrawContext g, RectangleF r, ExternalImageManager images)
		{
			// A fully transparent color is not painted.
			if (mColor.A > 0)
			{
				using (Brush b = new SolidBrush(mColor))
					g.FillRectangle(b, r);
			}
			if (mImageUrl == null)
				return;
			Image image = images.GetImage(new Url(mBaseUrl, mImageUrl));
			// A missing image leaves only the color.
			if (image == null)
				return;
			IDrawContextState state = g.Save();
			g.IntersectClip(r);
			// On an axis that doesn't repeat, the bound is one past the start, so the loop places
			// one tile. For RepeatX over a width of 100 with a 30-wide image, tiles start at
			// offsets 0, 30, 60 and 90, and the clip trims the last one.
			float right = mRepeat == CssBackgroundRepeat.Repeat || mRepeat == CssBackgroundRepeat.RepeatX ? r.Right : r.X + 1;
			float bottom = mRepeat == CssBackgroundRepeat.Repeat || mRepeat == CssBackgroundRepeat.RepeatY ? r.Bottom : r.Y + 1;
			for (float y = r.Y; y < bottom; y += image.Height)
				for (float x = r.X; x < right; x += image.Width)
					g.DrawImage(image, new RectangleF(x, y, image.Width, image.Height));
			g.Restore(state);
		}
	}
}
