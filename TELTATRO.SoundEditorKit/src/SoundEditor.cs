/*
 * Implements a sound editor on top of the Editor base class. Init creates a single
 * SoundEditorPaneView. That view is either placed straight into EditorBody or handed out through
 * NewPaneView for the "_MainView" pane. Opening goes through Open1, which passes the view either a
 * SoundFile already carried in the url's Tag or one newly loaded from the url. When saving, the
 * save dialog records whether the IMA ADPCM filter was chosen, and SaveToMemory uses that flag and
 * the url's extension to pick MP3 conversion, ADPCM or the url-based format. Menus and the tool
 * strip take a reduced layout when the editor is Modal.
 */
namespace TELTATRO.SoundEditorKit
{
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;
    using TELTATRO.SoundKit;
    using TELTATRO.SoundEditorApi;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;

    public class SoundEditor : Editor
    {
        /// <summary>
        /// Created only by InitSoundView, which Init calls. Open, SoundView, SoundEditorPaneView
        /// and NewPaneView all use it without a null check, so Init must run before them.
        /// </summary>
        private SoundEditorPaneView mSoundView;
        /// <summary>
        /// Written by the save dialog's FileOk handler and read by SaveToMemory for the next save.
        /// </summary>
        private bool mImaAdpcm;

        protected override void InitOpenFileDialog(OpenFileDialog dlg)
        {
            // The filter string is rebuilt from empty, and each later piece begins with "|" so the
            // description/pattern pairs join correctly. FilterIndex is 1-based, so 1 selects the
            // first pair.
            dlg.Filter = "";
            dlg.Filter += S.Get(48, "Sound files (*.wav;*.mp3)|*.wav;*.mp3");
            dlg.Filter += S.Get(49, "|All files (*.*)|*.*");
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

        protected void Open(SoundFile file)
        {
            mSoundView.Open(file);
        }

        protected override void Open1(IUrl url)
        {
            // A url whose Tag already holds a SoundFile is opened as-is, with no load from the
            // url.
            if (url.Tag is SoundFile) {
                Open(url.Tag as SoundFile);
                return;
            }

            SoundFile file = new SoundFile();

            // If Load throws, Open is never reached and the view keeps its current file.
            file.Load(url);
            Open(file);
        }

        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            // The type label goes on the strip only when no menu strip is available to carry it.
            if (!CanUseMenuStrip) {
                if (TypeLabel != null) {
                    Command.AddLabelTo(strip, TypeLabel);
                }
            }

            // Modal mode puts OK/Cancel and clipboard commands first; the playback, editing, scale
            // and label groups after this block are added in both modes.
            if (Modal) {
                new FileDialogOkCommand().AddTo(this, strip);
                new FileDialogCancelCommand().AddTo(this, strip);
                Command.AddSeparatorTo(strip);

                new EditCopyCommand().AddTo(this, strip);
                new EditCutCommand().AddTo(this, strip);
                new EditPasteCommand().AddTo(this, strip);
            }
            Command.AddSeparatorTo(strip);

            new ViewPlayCommand().AddTo(this, strip);
            new ViewStopPlayingCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new EditInsertSilenceCommand().AddTo(this, strip);
            new EditRecordCommand().AddTo(this, strip);
            new EditAdjustVolumeCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new ViewScaleIncreaseCommand().AddTo(this, strip);
            new ViewScaleDecreaseCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new LabelZoomFactorCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new LabelPlayheadCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new LabelSelectedCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);

            new LabelDurationCommand().AddTo(this, strip);
        }

        protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
        {
            base.BuildDebugMenuItems(menu);

            Command.AddSeparatorTo(menu);
        }

        protected override void BuildViewMenuItems(ToolStripMenuItem menu)
        {
            base.BuildViewMenuItems(menu);
        }

        protected override void BuildEditMenuItems(ToolStripMenuItem menu)
        {
            // In modal mode the edit menu is a fixed set; otherwise the base class builds it.
            if (Modal) {
                new EditUndoCommand().AddTo(this, menu);
                new EditRedoCommand().AddTo(this, menu);
                Command.AddSeparatorTo(menu);

                new EditCutCommand().AddTo(this, menu);
                new EditCopyCommand().AddTo(this, menu);
                new EditPasteCommand().AddTo(this, menu);
                new EditDeleteCommand().AddTo(this, menu);
            }
            else {
                base.BuildEditMenuItems(menu);
            }
        }

        protected override void BuildFileMenuItems(ToolStripMenuItem menu)
        {
            if (Modal) {
                new FileDialogOkCommand().AddTo(this, menu);
                new FileDialogCancelCommand().AddTo(this, menu);
                Command.AddSeparatorTo(menu);
                new FileSaveToCommand().AddTo(this, menu);
            }
            else {
                base.BuildFileMenuItems(menu);
            }
        }

        protected override void BuildMainMenu(MenuStrip menu)
        {
            // A modal editor's main menu has only the File, Edit and View menus.
            if (Modal) {
                BuildFileMenu(menu);
                BuildEditMenu(menu);
                BuildViewMenu(menu);
            }
            else {
                base.BuildMainMenu(menu);
            }
        }

        protected override IPaneView NewPaneView(Pane pod)
        {
            // Only the pane named "_MainView" gets the sound view, titled "Sound"; every other
            // pane falls through to the base class.
            if (pod.Name == "_MainView") {
                pod.Title = "Sound";
                return mSoundView;
            }
            return base.NewPaneView(pod);
        }

        protected override void InitSaveFileDialog(SaveFileDialog dlg)
        {
            dlg.Filter = "";
            dlg.Filter += S.Get(37, "WAV files (*.wav;)|*.wav");
            dlg.Filter += S.Get(38, "|WAV files (IMA ADPCM Compression) (*.wav;)|*.wav");
            dlg.Filter += S.Get(38, "|MP3 files (*.mp3)|*.mp3");
            dlg.Filter += S.Get(39, "|All files (*.*)|*.*");
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            // FileOk fires when the user confirms the dialog. Index 2 is the IMA ADPCM entry, so
            // choosing entry 3 (MP3) sets the flag to false.
            dlg.FileOk += delegate { mImaAdpcm = dlg.FilterIndex == 2; };
        }

        public override MemoryStream SaveToMemory(IUrl url)
        {
            // The extension is checked first, so an .mp3 url is converted through the controller
            // whatever mImaAdpcm holds. Otherwise the flag picks ADPCM, and failing that the url
            // decides the format.
            if (url.HasExtensionIn("mp3")) { // an MP3
                Mp3ConverterController controller = new Mp3ConverterController(this.SoundView.SoundFile);

                return controller.ConvertToMemory(this);
            }
            if (mImaAdpcm)
                return SoundView.SoundFile.SaveToMemory(SoundFile.SoundFileType.ImaAdpcm);
            return SoundView.SoundFile.SaveToMemory(url);
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        public SoundEditor()
        {
            HelpSystemCSHID = "Sound_Editor";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void Init()
        {
            // Base initialisation runs before the view is created, and CanUsePanes is read only
            // afterwards.
            base.Init();

            InitSoundView();

            if (!CanUsePanes) {
                // Without panes, the view goes into EditorBody at child index 0. WinForms docks
                // lower indices last, so the Fill-docked view takes whatever space its docked
                // siblings leave.
                EditorBody.Controls.Add(mSoundView);
                EditorBody.Controls.SetChildIndex(mSoundView, 0);
            }
        }

        protected override void InitEmbeddedCapabilities()
        {
            base.InitEmbeddedCapabilities();
        }

        public virtual void InitSoundView()
        {
            // Each call replaces the view, and overrides can supply different settings.
            mSoundView = new SoundEditorPaneView();
            mSoundView.Dock = DockStyle.Fill;
            mSoundView.BackColor = Color.White;
        }

        public override string RegistryRoot
        {
            get
            {
                return "SoundEditor";
            }
        }

        public SoundView SoundView
        {
            get
            {
                return mSoundView.SoundView;
            }
        }

        public SoundEditorPaneView SoundEditorPaneView
        {
            get
            {
                return mSoundView;
            }
        }

        public override string TypeLabel
        {
            get
            {
                return S.Get(71, "Sound Editor");
            }
        }

        public override void SelectPrimary()
        {
            // The guard covers calls made before Init has created the view.
            if (mSoundView != null) {
                mSoundView.SelectPrimary();
            }
        }
    }
}
