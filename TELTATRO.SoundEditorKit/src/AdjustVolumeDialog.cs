/*
 * Collects the settings for changing a sound file's volume and lets the user preview them before
 * accepting. The caller constructs the dialog with a SoundFile, runs it, and afterwards reads
 * VolumePercentage, Normalize, Dynamics, Ratio and Threshold. OnDialogInit sets the starting
 * slider values and the button images, and OnUpdateUI keeps enabled states and value labels in
 * step with the check boxes and sliders. Play and stop clicks arrive through OnControlClicked and
 * go to Play, Pause, Resume or Stop. Those four methods share one SoundPlayer, which is created
 * lazily and always plays a processed clone of the file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.SoundEditorApi;

namespace TELTATRO.SoundEditorKit
{
    /// <summary>
    /// Behaviour comes from overriding the Dialog hooks for initialisation, UI refresh and control
    /// clicks; the class installs no event handlers on its own controls.
    /// </summary>
    public class AdjustVolumeDialog : Dialog
    {
        #region Private Instance Fields

        private IContainer components;

        /// <summary>
        /// Names the image the play button shows: Play while idle or paused, Pause while audio is
        /// playing.
        /// </summary>
        enum PlayButtonState { Play, Pause }

        /// <summary>
        /// Applied to the ratio in tenths converted to a float, so a slider value of 20 is shown as
        /// 2.0.
        /// </summary>
        private string mRatioFormat = S.Get(40, "{0:F1}");
        /// <summary>
        /// Applied to the raw threshold slider value, so 10 is shown as "10 %".
        /// </summary>
        private string mThresholdFormat = S.Get(51, "{0} %");

        private Button mCancel;
        private Button mOK;
        /// <summary>
        /// Vertical, 0..1000 ticks; the value is never used directly, only through TicksToPercent.
        /// </summary>
        private TrackBar mVolume;
        private GroupBox groupBox1;
        private Label mVolumeLabel;
        private GroupBox groupBox2;
        /// <summary>
        /// Range 0..50; the value is passed unchanged as Threshold and to ApplyDynamics.
        /// </summary>
        private TrackBar mThreshold;
        private CheckBox mDynamics;
        private CheckBox mNormalize;
        private Label label4;
        private Label mThresholdLabel;
        private Button mPlayButton;
        private Button mStopButton;
        private Label label3;
        private Label mRatioLabel;
        /// <summary>
        /// Range 10..50 in tenths, giving ratios from 1.0 to 5.0.
        /// </summary>
        private TrackBar mRatio;

        /// <summary>
        /// Stay null until OnDialogInit loads them, so SetPlayButtonImage before then clears the
        /// button image.
        /// </summary>
        private Image mPlayImage, mPauseImage;

        /// <summary>
        /// Null until the first Play; Pause, Resume and Stop rely on Play having created it.
        /// </summary>
        private SoundPlayer mSoundPlayer;
        /// <summary>
        /// Only read; previews work on clones, so this file keeps its content while the dialog is
        /// open.
        /// </summary>
        private SoundFile mOriginalSoundFile;

        #endregion

        #region Construction / Destruction

        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mCancel = new System.Windows.Forms.Button();
            this.mOK = new System.Windows.Forms.Button();
            this.mVolume = new System.Windows.Forms.TrackBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mVolumeLabel = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.mThresholdLabel = new System.Windows.Forms.Label();
            this.mThreshold = new System.Windows.Forms.TrackBar();
            this.mDynamics = new System.Windows.Forms.CheckBox();
            this.mNormalize = new System.Windows.Forms.CheckBox();
            this.mPlayButton = new System.Windows.Forms.Button();
            this.mStopButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.mRatioLabel = new System.Windows.Forms.Label();
            this.mRatio = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.mVolume)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRatio)).BeginInit();
            this.SuspendLayout();
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point( 220, 229 );
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size( 75, 26 );
            this.mCancel.TabIndex = 11;
            this.mCancel.Text = "Cancel";
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point( 139, 229 );
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size( 75, 26 );
            this.mOK.TabIndex = 10;
            this.mOK.Text = "OK";
            // 
            // mVolume
            // 
            this.mVolume.Location = new System.Drawing.Point( 15, 19 );
            this.mVolume.Maximum = 1000;
            this.mVolume.Name = "mVolume";
            this.mVolume.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.mVolume.Size = new System.Drawing.Size( 45, 163 );
            this.mVolume.TabIndex = 2;
            this.mVolume.TickFrequency = 100;
            this.mVolume.TickStyle = System.Windows.Forms.TickStyle.Both;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add( this.mVolumeLabel );
            this.groupBox1.Controls.Add( this.mVolume );
            this.groupBox1.Location = new System.Drawing.Point( 12, 12 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 75, 211 );
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Volume";
            // 
            // mVolumeLabel
            // 
            this.mVolumeLabel.AutoSize = true;
            this.mVolumeLabel.Location = new System.Drawing.Point( 18, 186 );
            this.mVolumeLabel.Name = "mVolumeLabel";
            this.mVolumeLabel.Size = new System.Drawing.Size( 35, 13 );
            this.mVolumeLabel.TabIndex = 3;
            this.mVolumeLabel.Text = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add( this.label3 );
            this.groupBox2.Controls.Add( this.mRatioLabel );
            this.groupBox2.Controls.Add( this.mRatio );
            this.groupBox2.Controls.Add( this.label4 );
            this.groupBox2.Controls.Add( this.mThresholdLabel );
            this.groupBox2.Controls.Add( this.mThreshold );
            this.groupBox2.Controls.Add( this.mDynamics );
            this.groupBox2.Controls.Add( this.mNormalize );
            this.groupBox2.Location = new System.Drawing.Point( 93, 12 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 202, 211 );
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Audio Processing";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 63, 80 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 54, 13 );
            this.label4.TabIndex = 7;
            this.label4.Text = "Threshold";
            // 
            // mThresholdLabel
            // 
            this.mThresholdLabel.AutoSize = true;
            this.mThresholdLabel.Location = new System.Drawing.Point( 15, 111 );
            this.mThresholdLabel.Name = "mThresholdLabel";
            this.mThresholdLabel.Size = new System.Drawing.Size( 35, 13 );
            this.mThresholdLabel.TabIndex = 5;
            this.mThresholdLabel.Text = "label2";
            // 
            // mThreshold
            // 
            this.mThreshold.Location = new System.Drawing.Point( 56, 96 );
            this.mThreshold.Maximum = 50;
            this.mThreshold.Name = "mThreshold";
            this.mThreshold.Size = new System.Drawing.Size( 140, 45 );
            this.mThreshold.TabIndex = 6;
            this.mThreshold.TickFrequency = 10;
            this.mThreshold.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            // 
            // mDynamics
            // 
            this.mDynamics.AutoSize = true;
            this.mDynamics.Location = new System.Drawing.Point( 15, 51 );
            this.mDynamics.Name = "mDynamics";
            this.mDynamics.Size = new System.Drawing.Size( 175, 17 );
            this.mDynamics.TabIndex = 5;
            this.mDynamics.Text = "Dynamics (boost quiet sections)";
            this.mDynamics.UseVisualStyleBackColor = true;
            // 
            // mNormalize
            // 
            this.mNormalize.AutoSize = true;
            this.mNormalize.Location = new System.Drawing.Point( 15, 28 );
            this.mNormalize.Name = "mNormalize";
            this.mNormalize.Size = new System.Drawing.Size( 169, 17 );
            this.mNormalize.TabIndex = 4;
            this.mNormalize.Text = "Normalize (select best volume)";
            this.mNormalize.UseVisualStyleBackColor = true;
            // 
            // mPlayButton
            // 
            this.mPlayButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mPlayButton.Location = new System.Drawing.Point( 12, 229 );
            this.mPlayButton.Name = "mPlayButton";
            this.mPlayButton.Size = new System.Drawing.Size( 32, 26 );
            this.mPlayButton.TabIndex = 8;
            this.mPlayButton.UseVisualStyleBackColor = true;
            // 
            // mStopButton
            // 
            this.mStopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mStopButton.Location = new System.Drawing.Point( 50, 229 );
            this.mStopButton.Name = "mStopButton";
            this.mStopButton.Size = new System.Drawing.Size( 32, 26 );
            this.mStopButton.TabIndex = 9;
            this.mStopButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 63, 144 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 32, 13 );
            this.label3.TabIndex = 10;
            this.label3.Text = "Ratio";
            // 
            // mRatioLabel
            // 
            this.mRatioLabel.AutoSize = true;
            this.mRatioLabel.Location = new System.Drawing.Point( 15, 175 );
            this.mRatioLabel.Name = "mRatioLabel";
            this.mRatioLabel.Size = new System.Drawing.Size( 35, 13 );
            this.mRatioLabel.TabIndex = 9;
            this.mRatioLabel.Text = "label1";
            // 
            // mRatio
            // 
            this.mRatio.Location = new System.Drawing.Point( 56, 160 );
            this.mRatio.Maximum = 50;
            this.mRatio.Minimum = 10;
            this.mRatio.Name = "mRatio";
            this.mRatio.Size = new System.Drawing.Size( 140, 45 );
            this.mRatio.TabIndex = 7;
            this.mRatio.TickFrequency = 10;
            this.mRatio.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.mRatio.Value = 10;
            // 
            // AdjustVolumeDialog
            // 
            this.ClientSize = new System.Drawing.Size( 307, 267 );
            this.Controls.Add( this.mStopButton );
            this.Controls.Add( this.mPlayButton );
            this.Controls.Add( this.groupBox2 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.mCancel );
            this.Controls.Add( this.mOK );
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size( 323, 303 );
            this.Name = "AdjustVolumeDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Adjust Volume";
            ((System.ComponentModel.ISupportInitialize)(this.mVolume)).EndInit();
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout( false );
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRatio)).EndInit();
            this.ResumeLayout( false );

        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Maps the 0..1000 volume track bar onto a two-part scale: the lower half gives 0..100 %
        /// linearly, the upper half 100..1000 %. Examples: 250 ticks give 50 %, 500 give 100 %, 750
        /// give 550 %, 1000 give 1000 %.
        /// </summary>
        int TicksToPercent( int ticks )
        {
            // Upper half worked through: 600 ticks give (100 / 500) * 900 + 100 = 280 %.
            float res = 0;

            // The split at 500 keeps the unity point at the slider centre, which is why
            // OnDialogInit sets mVolume to 500.
            if ( ticks > 500 )
                res = ( ( ticks - 500 ) / 500f ) * 900 + 100;
            else
                res = ( ticks / 500f ) * 100;

            // Rounds to the nearest whole percent, so 501 ticks give 101.8, which is returned as
            // 102.
            return (int) Math.Round( res );
        }

        /// <summary>
        /// Recomputed from the slider on each read, so it reflects the last position even after the
        /// dialog closes.
        /// </summary>
        public int VolumePercentage
        {
            get
            {
                return TicksToPercent( mVolume.Value );
            }
        }

        public bool Normalize
        {
            get
            {
                return mNormalize.Checked;
            }
        }

        public bool Dynamics
        {
            get
            {
                return mDynamics.Checked;
            }
        }

        public float Ratio
        {
            get
            {
                // The track bar counts tenths, as the ratio label shows them: 20 is 2.0.
                return mRatio.Value / 10.0f;
            }
        }

        public int Threshold
        {
            get
            {
                // A whole percentage from 0 to 50, not scaled like Ratio.
                return mThreshold.Value;
            }
        }

        /// <summary>
        /// InitializeComponent has to run first because the properties and overrides all read
        /// controls it creates.
        /// </summary>
        public AdjustVolumeDialog( SoundFile soundFile )
        {
            InitializeComponent();
            HelpSystemCSHID = "Adjust_Volume_Dialog";

            mOriginalSoundFile = soundFile;
        }

        #endregion

        /// <summary>
        /// The three value labels get placeholder text here; OnUpdateUI overwrites them with
        /// formatted values.
        /// </summary>
        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mCancel.Text = SharedStrings.DialogCancel;
            mOK.Text = SharedStrings.DialogOK;
            groupBox1.Text = S.Get(2, "Volume");
            mVolumeLabel.Text = S.Get(3, "label1");
            groupBox2.Text = S.Get(4, "Audio Processing");
            label4.Text = S.Get(5, "Threshold");
            mThresholdLabel.Text = S.Get(7, "label2");
            mDynamics.Text = S.Get(9, "Dynamics (boost quiet sections)");
            mNormalize.Text = S.Get(10, "Normalize (select best volume)");
            label3.Text = S.Get(6, "Ratio");
            mRatioLabel.Text = S.Get(8, "label1");
            Text = S.Get(11, "Adjust Volume");
        }
        
        protected override void OnAcceptInput( EventArgs e )
        {
            base.OnAcceptInput( e );
        }

        #region Audio Playback

        /// <summary>
        /// Returning true marks the play or stop click as handled; any other control falls through
        /// to the base class.
        /// </summary>
        protected override bool OnControlClicked( Control c )
        {
            if ( c == mPlayButton )
            {
                // The play button toggles: pause while playing, resume while paused, otherwise
                // start a fresh preview with the current settings.
                if ( mSoundPlayer != null && mSoundPlayer.IsPlaying )
                {
                    Pause();
                }
                else if ( mSoundPlayer != null && mSoundPlayer.IsPaused )
                {
                    Resume();
                }
                else
                {
                    Play();
                }

                return true;
            }
            else if ( c == mStopButton )
            {
                Stop();

                return true;
            }

            return base.OnControlClicked( c );
        }

        /// <summary>
        /// Renders a preview on a clone so the caller's sound file is never changed by previewing.
        /// Dynamics takes precedence over Normalize, and the volume slider only applies when
        /// neither is checked.
        /// </summary>
        private void Play()
        {
            // Enabled before playback starts, so Stop can be used as soon as audio begins.
            mStopButton.Enabled = true;
            SetPlayButtonImage( PlayButtonState.Pause );

            // The player is created once and reused, so the event handlers are attached only once.
            if ( mSoundPlayer == null )
            {
                mSoundPlayer = new SoundPlayer();
                mSoundPlayer.PlayedPortionEvent += OnPlayedPortionEvent;
                mSoundPlayer.FinishedEvent += OnFinishedEvent;
            }

            // Cloning gives each preview a fresh copy, so settings from an earlier preview never
            // accumulate.
            SoundFile tmpSoundFile = mOriginalSoundFile.Clone();
            if ( mDynamics.Checked )
            {
                // Ratio is the slider value divided by ten; the threshold goes through as the raw
                // 0..50 value.
                tmpSoundFile.ApplyDynamics( null, Ratio, mThreshold.Value );
            }
            else if ( mNormalize.Checked )
            {
                tmpSoundFile.Normalize( null );
            }
            else
            {
                // For example, 250 ticks scale the clone to 50 %, and the default of 500 leaves it
                // at 100 %.
                tmpSoundFile.AdjustVolume( null, TicksToPercent( mVolume.Value ) );
            }

            // The stream is disposed as soon as Play returns, so the player has to have consumed
            // or copied the data by then.
            using ( MemoryStream stream = tmpSoundFile.SaveToMemory( null ) )
            {
                mSoundPlayer.Play( stream );
            }
        }

        private void OnPlayedPortionEvent( long pos )
        {
        }

        /// <summary>
        /// Puts the buttons back in the idle state that Play changed: Stop disabled, play image
        /// shown.
        /// </summary>
        private void OnFinishedEvent()
        {
            mStopButton.Enabled = false;
            SetPlayButtonImage( PlayButtonState.Play );
        }

        void SetPlayButtonImage( PlayButtonState state )
        {
            switch ( state )
            {
                case PlayButtonState.Play:
                    mPlayButton.Image = mPlayImage;
                    break;
                case PlayButtonState.Pause:
                    mPlayButton.Image = mPauseImage;
                    break;
            }
            // Applied after every image change so the icon stays centred on the small square
            // button.
            mPlayButton.ImageAlign = ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Only reached from the play button while mSoundPlayer is non-null and playing.
        /// </summary>
        private void Pause()
        {
            SetPlayButtonImage( PlayButtonState.Play );
            mSoundPlayer.Pause();
        }

        private void Resume()
        {
            SetPlayButtonImage( PlayButtonState.Pause );
            mSoundPlayer.Resume();
        }

        /// <summary>
        /// The stop button starts disabled and is enabled only in Play, so mSoundPlayer exists
        /// whenever this runs from a click.
        /// </summary>
        private void Stop()
        {
            mStopButton.Enabled = false;
            mSoundPlayer.Stop();
        }

        #endregion

        protected override void OnValueChanged( Control c )
        {
            base.OnValueChanged( c );
        }

        protected override void OnDialogInit( EventArgs e )
        {
            // Stop stays disabled until Play enables it, which is what guarantees mSoundPlayer
            // exists when Stop runs.
            mStopButton.Enabled = false;
            // Ratio and threshold start disabled to match the unchecked Dynamics box; OnUpdateUI
            // controls them from then on.
            mRatio.Enabled = false;
            mThreshold.Enabled = false;

            // 500 ticks is 100 %, i.e. unchanged volume; the ratio of 20 displays as 2.0 and the
            // threshold as 10 %.
            mVolume.Value = 500;
            mRatio.Value = 20;
            mThreshold.Value = 10;

            // Images come from the view play and stop commands so the preview buttons match the
            // editor's toolbar.
            mPlayImage = ExternalImageManager.Shared.GetTransparentImage( new ViewPlayCommand().Image );
            mPauseImage = ExternalImageManager.Shared.GetTransparentImage( new ViewPlayCommand().CheckedImage );
            Image stopImage = ExternalImageManager.Shared.GetTransparentImage( new ViewStopPlayingCommand().Image );
            mStopButton.Image = stopImage;
            mStopButton.ImageAlign = ContentAlignment.MiddleCenter;
            SetPlayButtonImage( PlayButtonState.Play );

            // The base call comes after the defaults are set, so whatever it triggers sees the
            // starting values.
            base.OnDialogInit( e );
        }

        protected override void OnDialogVisible( EventArgs e )
        {
            base.OnDialogVisible( e );
        }

        protected override void OnSelectedIndexChanged( Control c )
        {
            base.OnSelectedIndexChanged( c );
        }

        /// <summary>
        /// Ratio and threshold only apply with Dynamics, the volume slider is meaningless under
        /// Normalize, and Normalize is locked while Dynamics is on because Play would ignore it.
        /// </summary>
        protected override void OnUpdateUI( Control c )
        {
            mRatioLabel.Enabled = mDynamics.Checked;
            mRatio.Enabled = mDynamics.Checked;
            mThresholdLabel.Enabled = mDynamics.Checked;
            mThreshold.Enabled = mDynamics.Checked;
            mVolume.Enabled = !mNormalize.Checked;
            mVolumeLabel.Enabled = !mNormalize.Checked;
            // For example, 750 ticks show "550 %". This suffix is fixed text, unlike the localized
            // ratio and threshold formats.
            mVolumeLabel.Text = TicksToPercent( mVolume.Value ) + " %";
            mNormalize.Enabled = !mDynamics.Checked;

            // For example, a slider value of 35 is shown through the F1 format as 3.5.
            mRatioLabel.Text = String.Format( mRatioFormat, mRatio.Value / 10f );
            mThresholdLabel.Text = String.Format( mThresholdFormat, mThreshold.Value );

            base.OnUpdateUI( c );
        }

        protected override void OnValidateInput( CancelEventArgs e )
        {
            base.OnValidateInput( e );

        }
    }
}
