/*
 * Handles two editor commands: importing a movie into the open project, and importing a PowerPoint
 * presentation. Both answer update queries (cc.InUpdate) by setting cc.Enabled, and carry out the
 * import otherwise. The PowerPoint path runs a chain of steps. It checks for PowerPoint, then runs
 * the wizard in a loop until the target is accepted or the user cancels, then checks for the
 * compatibility pack for .pptx files. It then runs the progress dialog and finally opens the
 * produced file through the command router. mProject decides whether imports go into the project's
 * folder or stand alone.
 */
using System;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;

using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;

using TELTATRO.PowerPointConverterKit;

namespace TELTATRO.MimicGettingStartedKit
{
    public class ImportMovieController : ResponderController, TELTATRO.AppKit.IResponderController
	{
	    private Editor mEditor;
        private MimicProject mProject;

        public MimicProject Project
        {
            get { return mProject;  }
            set { mProject = value; }
        }

		public ImportMovieController(Editor e) : base(e)
		{
		    mEditor = e;
		}

		public bool OnCommand(CommandContext cc)
		{
            // Dispatch is by the command's runtime type; any other command returns false,
            // reporting it as not handled here.
            if (cc.Command is ProjectImportMovieCommand)
                return OnProjectImportMovieCommand(cc);

            if (cc.Command is ProjectImportPowerPointCommand)
                return OnProjectImportPowerPointCommand(cc);
			
            return false;
		}

		protected bool OnProjectImportMovieCommand(CommandContext cc)
		{
            if (cc.InUpdate)
            {
                // Movie import is offered only when a real project is open; a temporary project
                // counts as none.
                cc.Enabled = (mProject != null && ! mProject.IsTemporaryProject);
                return true;
            }

            using (ImportMovieDialog pd = new ImportMovieDialog())
            {
                pd.Project = mProject;
                pd.Run(mEditor);
            }
		    return true;
		}

        protected bool OnProjectImportPowerPointCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // PowerPoint import is always enabled; missing prerequisites are reported only
                // when the command actually runs.
                cc.Enabled = true;
                return true;
            }

            if (!PowerPointConverter.IsPowerPointInstalled())
            {
                UA.Format( "Microsoft PowerPoint is required to import a PowerPoint presentation." );
                UA.ReportException();
                cc.Failed = true;
                return true;
            }

            PowerPointConversionArgs args = null;

            // Each pass reopens the wizard with the previous pass's args, so what the user entered
            // survives declining an overwrite.
            while (true)
            {
                using (ImportPowerPointWizardDialog pd = new ImportPowerPointWizardDialog())
                {
                    if (args != null)
                        pd.Args = args;
                    // With no real project, the wizard is told to import as a standalone movie.
                    pd.ImportStandaloneMovie = (mProject == null || mProject.IsTemporaryProject);
                    pd.HelpSystemCSHID = "Import_PowerPoint_Wizard";

                    DialogResult dr = pd.Run(mEditor);
                    if (dr == DialogResult.OK)
                        args = pd.Args;
                    else
                    {
                        cc.Aborted = true;
                        return true;
                    }
                }

                // A real project overrides whatever target folder the wizard returned with the
                // project's base folder.
                if (mProject != null && ! mProject.IsTemporaryProject)
                    args.TargetFolder = mProject.BaseUrl;

                if (args.TargetMovie == null)
                {
                    // Example: source Deck.pptx with an empty MovieName checks for a Deck.mimovf
                    // folder in the target folder.
                    string movieName = String.IsNullOrEmpty(args.MovieName) ? args.Source.NameWithoutExtension : args.MovieName;
                    if (args.TargetFolder.AddFolder(movieName + ".mimovf").DoesDirectoryExist())
                    {
                        bool answer = UA.ConfirmYesNo("Overwrite existing movie?", "Overwrite?");
                        if (answer)
                        {
                            args.Overwrite = true;
                            break;
                        }
                        // Declining the overwrite goes back to the wizard rather than aborting.
                        continue;
                    }
                }

                break;
            }

            // The .pptx prerequisite is checked after the wizard, once the chosen source is known.
            if (args.Source.HasExtensionIn("pptx") && PowerPointConverter.IsCompatibilityPackNeeded() && !PowerPointConverter.IsCompatibilityPackInstalled())
            {
                UA.Format("Microsoft Office Compatibility Pack is required to import PPTX files.");
                UA.ReportException();
                cc.Failed = true;
                return true;
            }

            IUrl outputFile;
            using (ImportPowerPointProgressDialog pd = new ImportPowerPointProgressDialog())
            {
                pd.Args = args;
                pd.Run(mEditor);
                outputFile = pd.OutputFile;
            }

            // The result is opened only if the progress dialog produced an output file and it
            // exists on disk.
            if (outputFile != null)
            {
                if (outputFile.DoesFileExist())
                {
                    Command cmd = new TELTATRO.AppKit.FileOpenThisFileCommand();
                    cmd.DefaultArgument = outputFile;

                    TELTATRO.AppKit.CommandRouter.TryInvoke(mEditor, this, cmd);
                }
            }

	        return true;
        }
	};
}
