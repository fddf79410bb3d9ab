// Stands in for the designer resources of the New dialog (MimicNewMovieWizardDialogPage), whose
// images the source lacks: each is a blank placeholder of the size its 130-pixel button
// shows.
using System.Drawing;

namespace TELTATRO.MimicMdiEditorKit.Properties
{
  internal class Resources
  {
    internal static Bitmap recordNewIcon { get { return Blank(); } }
    internal static Bitmap fromCollectionIcon { get { return Blank(); } }
    internal static Bitmap newMovieFromImage { get { return Blank(); } }
    internal static Bitmap newMovieFromScreen { get { return Blank(); } }
    internal static Bitmap importPowerPoint { get { return Blank(); } }
    internal static Bitmap newBlankMovie { get { return Blank(); } }

    private static Bitmap Blank()
      {
      return new Bitmap(128,128);
      }
  }
}
