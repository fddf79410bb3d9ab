using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicCompilerKit {
    // The steps of Compile that each output type writes its own way.
    public abstract partial class SingleTargetCompiler {
        // Sets the output folders under mOutputTypeFolder (CommonStartup).
        protected abstract void Startup();

        protected abstract IUrl GetFinalUrl();

        protected abstract IUrl GetOutputMovie(MimicMovieFile movie);

        protected abstract void SaveMovie(MimicMovieFile movie, Movie outmovie);

        protected abstract void GenerateFinalTarget();

        public abstract bool ViewFinalTarget(Control refControl, UserAssistent ua);
    }

    // Ids of the kit's strings (S.Get).
    internal static class KnownLanguageItems {
        public const int JreMessage = 1;
    }
}
