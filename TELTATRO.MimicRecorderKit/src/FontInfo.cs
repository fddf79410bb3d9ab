/*
 * Value snapshot of a font's name, point size, italic and bold flags, read from a GDI font handle.
 * Field-wise equality lets fonts be compared and the all-empty default be recognised.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using TELTATRO.ImageViewerKit;

namespace TELTATRO.MimicRecorderKit
{
     [StructLayout(LayoutKind.Sequential)]
     internal struct FontInfo
     {
          public readonly string Name;
          public readonly float SizeInPoints;
          public readonly bool Italic;
          public readonly bool Bold;

          public static readonly FontInfo Default = default(FontInfo);

          /// <summary>
          /// True only when the name is null, the size is 0 and both flags are false.
          /// </summary>
          public bool IsDefault
          {
               get { return Equals(Default); }
          }

          public FontInfo(nint handle)
          {
               // The Font is disposed once its values have been copied into the fields.
               using (Font font = Font.FromHfont(handle))
               {
                    Name = font.Name;
                    SizeInPoints = font.SizeInPoints;
                    Italic = font.Italic;
                    Bold = font.Bold;
               }
          }

          public override bool Equals(object obj)
          {
               if (!(obj is FontInfo)) return false;

               FontInfo other = (FontInfo)obj;

               // Sizes are compared with exact float equality.
               return Name == other.Name && SizeInPoints == other.SizeInPoints && Italic == other.Italic 
                    && Bold == other.Bold;
          }

          public override int GetHashCode()
          {
               // The default value's null name counts as zero.
               return (Name == null ? 0 : Name.GetHashCode()) + SizeInPoints.GetHashCode() + Italic.GetHashCode() + Bold.GetHashCode();
          }
     }
}
