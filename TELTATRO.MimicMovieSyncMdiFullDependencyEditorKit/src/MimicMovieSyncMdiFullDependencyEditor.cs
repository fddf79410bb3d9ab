/*
 * Extends the MDI movie-sync editor so movie files open in a separate MoviePlayer instead of a
 * converted editor. Init loads the bundled help manual before base initialization. LoadSettings
 * turns the startup wizard on by default. The remaining overrides only delegate to the base
 * editor.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMovieSyncMdiEditorKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicMovieSyncMdiFullDependencyEditorKit
{
    public class MimicMovieSyncMdiFullDependencyEditor : MimicMovieSyncMdiEditor
    {
        /// <summary>
        /// Zwrócenie instancji przekonwertowanego urla
        /// Przekazywanie url'a konwertowanego edytora
        /// </summary>
        /// <param name="url">Url, który zostanie przekonwertowany</param>
        /// <returns>Przekonwertowany url lub null</returns>
        protected override IUrl OpenConvertedUrl(IUrl url)
        {
            // A url whose extension is mcmovie or mcmoviesys goes to the player unless it is
            // explicitly opened as text or xml. The player is started with that url, and null is
            // returned in place of a converted url.
            if (url.HasExtensionIn("mcmovie;mcmoviesys") && url.OpenAs != "text" && url.OpenAs != "xml")
            {
                MoviePlayer mp = new MoviePlayer();
                mp.StartUpUrl = url;
                Application.Shared.RunEditor(mp);
                return null;
            }
            return base.OpenConvertedUrl(url);
        }

        protected override Editor NewContainedEditor(IUrl url)
        {
            return base.NewContainedEditor(url);
        }

        public override bool OpenContainedEditor(IUrl url)
        {
            return base.OpenContainedEditor(url);
        }
        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        public override string RegistryRoot
        {
            get
            {
                return "MimicMovieSyncMdiFullDependencyEditor";
            }
        }

        public MimicMovieSyncMdiFullDependencyEditor()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void Init()
        {
            IUrl notebookUrl = new Url("resources:MovieSync.mchelpf/Manual.mchelp");
            // The help manual is loaded before base.Init runs.
            base.TryLoadHelpSystem(notebookUrl);

            base.Init();
        }

        protected override void LoadSettings()
        {
            base.LoadSettings();
            // This runs after the base settings have loaded. The wizard flag is set to true only
            // when no value is stored, so a saved value, including false, is kept.
            if (Registry.GetString("ShowStartupWizard",null) == null)
                Registry.Set("ShowStartupWizard", true); 
        }
    }
}
