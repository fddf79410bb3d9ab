/*
 * Builds the ribbon by running InitializeComponent, which loads its markup-defined content.
 */
#pragma warning disable 1591

namespace TELTATRO.MimicMovieSyncMdiEditorKit {
    public partial class MovieSyncRibbon {
        public MovieSyncRibbon() {
            InitializeComponent();
        }
    }
}

#pragma warning restore 1591
