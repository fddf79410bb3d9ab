/*
 * A dialog for choosing one of the user's capture profiles and a mode for applying its shapes. On
 * init it lists profiles, selecting the one whose file system path matches the constructor
 * argument or otherwise the first. It also fills the mode list and selects entry 2. SelectedMode
 * combines the chosen mode string with the "beneath other shapes" checkbox through
 * ProfileShapesModeDialogItemList.ToEnum. OnUpdateUI enables Apply only when both lists have a
 * selection.
 */
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELTATRO.CaptureEditorKit
{
    public partial class SelectProfileDialog : Dialog
    {
        private readonly string mCurrentProfileFileSystemPath;

        private string CurrentProfileFileSystemPath
        {
            get { return mCurrentProfileFileSystemPath; }
        }

        /// <summary>
        /// If the selected item is not an IUrl, or nothing is selected, the as-cast yields null.
        /// </summary>
        public IUrl SelectedProfile { get { return GetControl(mProfile) as IUrl; } }

        public ProfileShapesApplicationMode SelectedMode { get { return ProfileShapesModeDialogItemList.ToEnum(GetControl(mShapeMode) as string, mShapesOnBottom.Checked); } }

        /// <summary>
        /// Passes null, so no path is supplied to match against.
        /// </summary>
        public SelectProfileDialog()
            : this(null)
        {
        }

        public SelectProfileDialog(string profileFileSystemPath)
        {
            InitializeComponent();
            mCurrentProfileFileSystemPath = profileFileSystemPath;
            this.HelpSystemCSHID = "Apply_Profile_Dialog";
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            // In PreviewMode no profiles are loaded, so mProfile stays empty and Apply stays
            // disabled.
            if (!PreviewMode)
            {
                base.ClearList(mProfile);
                foreach (var p in CaptureProfileInterchange.GetUserProfiles())
                {
                    AddList(mProfile, p, p.NameWithoutExtension);
                    if (p.ToFileSystemPath() == CurrentProfileFileSystemPath)
                    {
                        // Each match overwrites the selection, so if two profiles share the path,
                        // the later one wins.
                        mProfile.SelectedIndex = mProfile.Items.Count - 1;
                    }
                }
                // If no profile matches and the list is not empty, the first profile is selected.
                if (mProfile.SelectedIndex < 0 && mProfile.Items.Count > 0)
                {
                    mProfile.SelectedIndex = 0;
                }
            }
            AddList(mShapeMode, new ProfileShapesModeDialogItemList(false, false), true);
            // The mode list must hold at least three entries, or setting this index throws
            // ArgumentOutOfRangeException.
            mShapeMode.SelectedIndex = 2;
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnTextEditingEnded(Control c)
        {
            base.OnTextEditingEnded(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
            mOK.Enabled = (mProfile.SelectedIndex >= 0 && mShapeMode.SelectedIndex >= 0);

            var mode = SelectedMode;
            // For these two modes the checkbox is disabled, though its Checked value is still
            // passed to ToEnum.
            mShapesOnBottom.Enabled = (mode != ProfileShapesApplicationMode.PreserveLayerOrBestFit && mode != ProfileShapesApplicationMode.ReapplyProfileToExistingImage);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }
    }
}
