using System.Windows.Forms;
 
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.CapturePaletteViewerKit
{
	///	<summary>
	///		The base class for all application-specific
	///		list boxes.
	///	</summary>
	/// 
	public class PalettesListBox : CustomListBox
	{
		/// <summary>
		///   Initializes a new instance of <see cref="PalettesListBox"/>.
		/// </summary>
		///
		public	PalettesListBox() : base()
		{
			// The suspend and resume pair is the place where derived controls can batch their
			// layout setup.
			SuspendLayout();

			ResumeLayout();
		}

	}

}
