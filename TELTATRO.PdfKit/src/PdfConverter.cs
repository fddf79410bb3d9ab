/*
 * Maps System.Drawing brushes, pens and fonts onto the PDFWriter library's colour, line-style and
 * font types so that drawing calls can be replayed into a PDF. Fonts pass through two static
 * caches, shared by every caller in the process and keyed by strings built from the font
 * description and its style flags, so repeated requests reuse one object. AsianFontName is
 * resolved once, on first read, and is used by both GetAsianFont and the fallback branch of
 * Convert. When PDFWriter cannot build a font, Convert tries a standard PDF font that matches the
 * family name and caches whatever it ends up with, which may be null.
 */
using System;
using System.Collections.Generic;
using dbAutoTrack.PDFWriter.Graphics;
using System.Drawing;
using System.Drawing.Drawing2D;
using dbAutoTrack.PDFWriter;
using System.Drawing.Imaging;
using dbAutoTrack.PDFWriter.Visual;
using dbAutoTrack.PDFWriter.Content;
using TELTATRO.AppKit;
using System.Security.Policy;

namespace TELTATRO.PdfKit
{
    public enum PdfAsianFontBehavior
    {
        DontOverride,
        MinchoOverride,
        LanguagePackOverride
    }

    public class PdfConverter
    {
        /// <summary>
        /// Holds the fonts made by Convert, keyed by font.ToString() plus style suffixes. A null
        /// result is stored too, so a font that could not be converted or replaced is only
        /// attempted once.
        /// </summary>
        private static Dictionary<string, dbAutoTrack.PDFWriter.PDFFont> smFontCache =
          new Dictionary<string, dbAutoTrack.PDFWriter.PDFFont>();

        /// <summary>
        /// Keyed by the Asian font name, size and style suffixes: for a 12-point bold italic font,
        /// the key is the Asian name followed by " 12 ,Bold ,Italic".
        /// </summary>
        private static Dictionary<string, Font> smAsianFontCache =
          new Dictionary<string, Font>();

        private static string smAsianFontName;
        private static bool smAsianFontNameInit = false;
        /// <summary>
        /// The flag is set before the lookup, so a failed lookup is never repeated and null stays
        /// the answer for the rest of the process.
        /// </summary>
        public static string AsianFontName
        {
            get
            {
                if (!smAsianFontNameInit)
                {
                    smAsianFontNameInit = true;
                    if (!GraphicsHelper.TryGetAsianFontName(out smAsianFontName))
                        smAsianFontName = null;
                 }
                return smAsianFontName;
            }
        }

        /// <summary>
        /// Only solid and linear gradient brushes are accepted. A gradient collapses to its first
        /// colour, and any other brush type throws NotSupportedException.
        /// </summary>
        public static RGBColor ConvertToColor(Brush brush)
        {
            if (brush is SolidBrush)
            {
                SolidBrush solidBrush = brush as SolidBrush;
                return new RGBColor(solidBrush.Color);
            }
            else if (brush is LinearGradientBrush)
            {
                System.Drawing.Drawing2D.LinearGradientBrush gradient =
                  brush as System.Drawing.Drawing2D.LinearGradientBrush;
                return new RGBColor(gradient.LinearColors[0]);
            }
            throw new NotSupportedException();
        }

        public static RGBColor ConvertToColor(Pen pen)
        {
            return new RGBColor(pen.Color);
        }

        /// <summary>
        /// PDFWriter has fewer styles than GDI+: DashDot becomes Dashed, Custom and DashDotDot
        /// become Beveled, and any unmatched value becomes Continuous.
        /// </summary>
        public static dbAutoTrack.PDFWriter.LineStyle ConvertToLineStyle(Pen pen)
        {
            if (pen.DashStyle == DashStyle.Dot)
            {
                return LineStyle.Dotted;
            }
            else if (pen.DashStyle == DashStyle.Dash)
            {
                return LineStyle.Dashed;
            }
            else if (pen.DashStyle == DashStyle.Solid)
            {
                return LineStyle.Continuous;
            }
            else if (pen.DashStyle == DashStyle.Custom)
            {
                return LineStyle.Beveled;
            }
            else if (pen.DashStyle == DashStyle.DashDot)
            {
                return LineStyle.Dashed;
            }
            else if (pen.DashStyle == DashStyle.DashDotDot)
            {
                return LineStyle.Beveled;
            }

            return LineStyle.Continuous;
        }

        /// <summary>
        /// Returns null when no Asian font is available. Otherwise it returns a cached font with
        /// the original size and style. The cache key includes the size, so each size gets its
        /// own cached font.
        /// </summary>
        public static Font GetAsianFont(Font originalFont)
        {
            // Reading the property triggers the one-time lookup on the first call.
            if (AsianFontName == null)
                return null;

            string name = AsianFontName + " " + originalFont.Size;
            if (originalFont.Bold)
                name += " ,Bold";
            if (originalFont.Italic)
                name += " ,Italic";
            if (originalFont.Strikeout)
                name += " ,Strikeout";

            Font result;
            if (!smAsianFontCache.TryGetValue(name, out result))
            {
                // Created once per key and handed to every later caller, so callers must not
                // dispose the returned font.
                result = new Font(AsianFontName, originalFont.Size, originalFont.Style);
                smAsianFontCache[name] = result;
            }
            return result;
        }

        public static dbAutoTrack.PDFWriter.PDFFont Convert(Font font, bool embedd)
        {
            // The embedding flag is not part of the key, so whichever embedd value is passed first
            // for a given font decides the cached result.
            string name = font.ToString();
            if (font.Bold)
                name += " ,Bold";
            if (font.Italic)
                name += " ,Italic";
            if (font.Strikeout)
                name += " ,Strikeout";

            dbAutoTrack.PDFWriter.PDFFont result;

            if (smFontCache.TryGetValue(name, out result))
            {
                return result;
            }

            try
            {
                // PDFWriter may throw for fonts it cannot handle; the catch block below then tries
                // to substitute a standard PDF font by family name.
                result = new dbAutoTrack.PDFWriter.PDFFont(font, embedd);
            }
            catch (System.Exception)
            {
                // in order to avoid crashing PDFWriter
                // we try to find a replacement for fonts it cannot handle
                try
                {
                    // Wingdings has no standard PDF equivalent, so it is mapped to the
                    // ZapfDingbats symbol font.
                    if (font.Name == "Wingdings")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.ZapfDingbats, font.Style);
                    }
                    else if (font.Name == "ZapfDingbats" || font.Name == "Zapf Dingbats")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.ZapfDingbats, font.Style);
                    }
                    else if (font.Name == "Symbol")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.Symbol, font.Style);
                    }
                    else if (font.Name == "Helvetica")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.Helvetica, font.Style);
                    }
                    else if (font.Name == "Courier")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.Courier, font.Style);
                    }
                    else if (font.Name == "Times Roman" || font.Name == "TimesRoman")
                    {
                        result = new PDFFont(dbAutoTrack.PDFWriter.StandardFonts.TimesRoman, font.Style);
                    }
                    else if (font.Name == smAsianFontName && smAsianFontName != null)
                    {
                        // Loads a fixed TrueType file from the Windows font folder, keeping the
                        // requested style and embedding flag.
                        result = new PDFFont("MS Mincho", @"C:\Windows\Fonts\MSMINCHO.TTF", font.Style, embedd);
                    }
                }
                catch (Exception)
                {
                    // We do nothing at this much we did our best
                }
            }

            // If the first attempt failed and no name matched, result is still null and null is
            // cached, so later calls return null at once.
            smFontCache[name] = result;

            return result;
        }
    }
}
