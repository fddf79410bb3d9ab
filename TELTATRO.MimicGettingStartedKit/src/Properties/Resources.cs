// Stand-in for the designer resources (Properties/Resources.resx) of the Getting Started pages:
// their button images are missing from the tree, so each is a blank (transparent) placeholder of
// the size the 130 x 130 buttons show.
using System.Drawing;

namespace TELTATRO.MimicGettingStartedKit.Properties
{
	internal class Resources
	{
		private static Bitmap Blank()
		{
			return new Bitmap(128, 128);
		}

		internal static Bitmap fromCollectionIcon { get { return Blank(); } }
		internal static Bitmap recordNewIcon { get { return Blank(); } }
		internal static Bitmap openIcon { get { return Blank(); } }
		internal static Bitmap tutorialsIcon { get { return Blank(); } }
	}
}
