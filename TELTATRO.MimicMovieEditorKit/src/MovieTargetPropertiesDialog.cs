using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicControlsKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Movie Target Properties Dialog Window.
	/// </summary>
	/// <remarks>
	/// This dialog is used to configure targets in a Movie/Sequence project
	/// </remarks>
	/// 
	public class MovieTargetPropertiesDialog : TargetPropertiesDialog
	{

		/// <summary>
		/// Dialog contructor.
		/// </summary>
		/// 
		public MovieTargetPropertiesDialog()
		{
		}



		/// <summary>
		/// Adds the output format dialog page in Movie mode.
		/// </summary>
		/// 
		protected override void AddOutputFormatDialogPage()
		{
			// Movie mode replaces the base output format page with the movie output page.
			AddPage( new MovieOutputDialogPage() );
		}

	}

} // namespace TELTATRO.MimicMovieEditorKit
