/*
 * Wizard that keeps one PowerPointConversionArgs shared by its two pages, Settings and then
 * Slides; the Slides page writes the chosen slides into Args.IncludeSlides. MovieWidth,
 * MovieHeight, InsertIndex and TargetMovie pass straight through to Args, so they throw in the
 * same cases Args does.
 */
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.MsPowerPointInteropKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.PowerPointConverterKit
{
#region Public

	public partial class ImportPowerPointWizardDialog: WizardDialog
	{

	#region Private

		private PowerPointConversionArgs
			mArgs = new PowerPointConversionArgs();

		private bool
			mImportStandaloneMovie;

	#endregion

	#region Public

		public PowerPointConversionArgs Args
		{
			// Assigning a new Args object also redirects the four pass-through properties, because
			// each reads Args on every call.
			set	{ mArgs = value; }
			get { return mArgs; }
		}

		public bool ImportStandaloneMovie
		{
            set { mImportStandaloneMovie = value; }
            get { return mImportStandaloneMovie; }
		}

		public int MovieWidth
		{
			// Throws InvalidOperationException while Args.TargetMovie is set, because the width
			// then comes from that movie.
			set	{ Args.Width = value; }
			get { return Args.Width; }
		}

		public int MovieHeight
		{
			set	{ Args.Height = value; }
			get { return Args.Height; }
		}

		public int InsertIndex
		{
			set	{ Args.InsertIndex = value; }
			get { return Args.InsertIndex; }
		}

		public XmlNode TargetMovie
		{
			set	{ Args.TargetMovie = value; }
			get { return Args.TargetMovie; }
		}

	#endregion

	#region Public

		public ImportPowerPointWizardDialog()
			: base()
		{
			// init our localized strings
			InitLocalizedStrings();

            // add pages
            this.FinishButton.Text = "Import";
            this.CancelWithAnimation = false;
            this.ShowCheckBox.Visible = false;
            this.AddPage(new ImportPowerPointSettingsDialogPage(), "Settings");
            this.AddPage(new ImportPowerPointSlidesDialogPage(), "Slides");

			// normal initialization continues here
			this.WizardDialog.WizardHeading = "Import PowerPoint";
			this.Text = "Import PowerPoint Wizard";
			this.HelpSystemCSHID = "XXX_XXX_XXXX";
		}

	#endregion

	}

#endregion

}
