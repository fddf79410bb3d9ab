/*
 * Lets the user choose a recording mode, an audio input source, capture options, and callout and
 * cursor styles. On init, the two placeholder group boxes are swapped for ShapePickStyleControl
 * instances and the mode and audio lists are filled. The magnifier checkbox is loaded from
 * CaptureController.ShowMagnifier when the dialog shows and written back on accept. OnUpdateUI
 * enables the callout, cursor and typing box options only in automatic mode, and picking video
 * mode shows a warning through ShowOnceDialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;

using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicRecorderKit {
    public class RecordingOptionsDialog : Dialog {

        private MimicMovieFile mMovie;

        private System.ComponentModel.IContainer components;
        private Button mOK;
        private Button mCancel;
        private CheckBox sync_attribute_EnableSoundEffects;
        private GroupBox groupBox2;
        private GroupBox sync_attribute_DefaultBubble;
        private GroupBox sync_attribute_DefaultCursor;
        private CheckBox sync_attribute_EnableCursors;
        private CheckBox sync_attribute_EnableBubbles;
        private GroupBox groupBox1;
        private System.Windows.Forms.ComboBox sync_attribute_RecordingMode;
        private CheckBox mShowMagnifier;
        private CheckBox sync_attribute_EnableTypingBoxes;
        private GroupBox groupBox3;
        private ComboBox sync_attribute_AudioInput;


        public MimicMovieFile Movie {
            get { return this.mMovie; }
            set { this.mMovie = value; }
        }

        public RecordingOptionsDialog() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.HelpSystemCSHID = "Recording_Options_Dialog";
        }

        protected override void OnDialogInit(EventArgs e) {
            base.OnDialogInit(e);

            // Replace ShapePickStyle for callout
            ShapePickStyleControl calloutStyle = new ShapePickStyleControl();
            // The designer group boxes only mark the place and size of these controls, which take
            // their titles and shape types here.
            calloutStyle.GroupBox.Text = "Callout Style";
            calloutStyle.ShapeType = "Bubble";
            ReplaceControl(this.sync_attribute_DefaultBubble, calloutStyle);

            // Replace ShapePickStyle for cursor
            ShapePickStyleControl cursorStyle = new ShapePickStyleControl();
            cursorStyle.GroupBox.Text = "Cursor Style";
            cursorStyle.ShapeType = "Cursor";
            ReplaceControl(this.sync_attribute_DefaultCursor, cursorStyle);

            // Fill the recording mode list
            ClearList(this.sync_attribute_RecordingMode);

            // This order fixes the indices: Auto is 0, Manual is 1 and Video is 2, and
            // OnSelectedIndexChanged relies on that.
            AddList(this.sync_attribute_RecordingMode, "Auto", "Automatic");
            AddList(this.sync_attribute_RecordingMode, "Manual", "Manual");
            AddList(this.sync_attribute_RecordingMode, "Video", "Video");
            SetControlProperty(this.sync_attribute_RecordingMode, "saveitems", false);

            LoadAudioRecorders();
        }

        void LoadAudioRecorders() {
            int count = Dalretro.Audio.RecorderEx.RecorderCount;
            SetControlProperty(this.sync_attribute_AudioInput, "saveitems", false);

            ClearList(this.sync_attribute_AudioInput);
            // "(No Audio)" always comes first; it is the same string that
            // RecordingScreenRegionControlContext reads as audio being off.
            AddList(this.sync_attribute_AudioInput, "(No Audio)");

            if (count > 0) {
                // The loop starts at -1, so with count 2 it adds the names for indices -1, 0 and
                // 1, giving four entries after "(No Audio)"; with no recorders only "(No Audio)"
                // is listed.
                for (int i = -1; i < count; i++) {
                    AddList(this.sync_attribute_AudioInput, Dalretro.Audio.RecorderEx.GetRecorderName(i));
                }
            }
        }

        protected override void OnDialogVisible(EventArgs e) {
            base.OnDialogVisible(e);

            // The magnifier flag comes from CaptureController rather than from the movie. Only
            // OnAcceptInput writes it back, so Cancel leaves it unchanged.
            SetControl(this.mShowMagnifier, CaptureController.ShowMagnifier);

        }

        protected override void OnSelectedIndexChanged(Control c) {
            base.OnSelectedIndexChanged(c);

            if (c == this.sync_attribute_RecordingMode) {
                // Index 2 matches the third AddList entry, "Video"; reordering the list in
                // OnDialogInit means this value must change too.
                int videoIndex = 2;
                if (this.sync_attribute_RecordingMode.SelectedIndex == videoIndex) {
                    ShowOnceDialog.RunOKDialog(this, "Automatic mode is recommended for most situations. Full-motion video is recommended only for short videos with small file sizes.", "MimicRecordingOptionsVideoModeWarning");
                }
            }
        }

        protected override bool OnControlClicked(Control c) {
            return base.OnControlClicked(c);
        }

        protected override void OnAcceptInput(EventArgs e) {
            // Written before the base accept, so the global setting follows the checkbox whenever
            // OK is pressed.
            CaptureController.ShowMagnifier = (bool)GetControl(this.mShowMagnifier);

            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control c) {
            base.OnUpdateUI(c);

            // Disable callout, cursor and typing box checkboxes unless record mode is automatic
            string mode = GetControl(this.sync_attribute_RecordingMode) as string;
            // If GetControl does not return a string, mode is null and the three options are
            // disabled, just as for Manual or Video.
            bool active = (mode == "Auto");
            this.sync_attribute_EnableBubbles.Enabled = active;
            this.sync_attribute_EnableCursors.Enabled = active;
            this.sync_attribute_EnableTypingBoxes.Enabled = active;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.sync_attribute_EnableSoundEffects = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_EnableTypingBoxes = new System.Windows.Forms.CheckBox();
            this.mShowMagnifier = new System.Windows.Forms.CheckBox();
            this.sync_attribute_EnableCursors = new System.Windows.Forms.CheckBox();
            this.sync_attribute_EnableBubbles = new System.Windows.Forms.CheckBox();
            this.sync_attribute_DefaultBubble = new System.Windows.Forms.GroupBox();
            this.sync_attribute_DefaultCursor = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_RecordingMode = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_AudioInput = new System.Windows.Forms.ComboBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point(378, 371);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(82, 23);
            this.mOK.TabIndex = 4;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(466, 371);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(82, 23);
            this.mCancel.TabIndex = 5;
            this.mCancel.Text = "Cancel";
            // 
            // sync_attribute_EnableSoundEffects
            // 
            this.sync_attribute_EnableSoundEffects.AutoSize = true;
            this.sync_attribute_EnableSoundEffects.Location = new System.Drawing.Point(16, 42);
            this.sync_attribute_EnableSoundEffects.Name = "sync_attribute_EnableSoundEffects";
            this.sync_attribute_EnableSoundEffects.Size = new System.Drawing.Size(113, 17);
            this.sync_attribute_EnableSoundEffects.TabIndex = 1;
            this.sync_attribute_EnableSoundEffects.Text = "Play sound effects";
            this.sync_attribute_EnableSoundEffects.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.sync_attribute_EnableTypingBoxes);
            this.groupBox2.Controls.Add(this.mShowMagnifier);
            this.groupBox2.Controls.Add(this.sync_attribute_EnableCursors);
            this.groupBox2.Controls.Add(this.sync_attribute_EnableBubbles);
            this.groupBox2.Controls.Add(this.sync_attribute_EnableSoundEffects);
            this.groupBox2.Location = new System.Drawing.Point(283, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(265, 141);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            // 
            // sync_attribute_EnableTypingBoxes
            // 
            this.sync_attribute_EnableTypingBoxes.AutoSize = true;
            this.sync_attribute_EnableTypingBoxes.Location = new System.Drawing.Point(16, 111);
            this.sync_attribute_EnableTypingBoxes.Name = "sync_attribute_EnableTypingBoxes";
            this.sync_attribute_EnableTypingBoxes.Size = new System.Drawing.Size(133, 17);
            this.sync_attribute_EnableTypingBoxes.TabIndex = 3;
            this.sync_attribute_EnableTypingBoxes.Text = "Add typing box shapes";
            this.sync_attribute_EnableTypingBoxes.UseVisualStyleBackColor = true;
            // 
            // mShowMagnifier
            // 
            this.mShowMagnifier.AutoSize = true;
            this.mShowMagnifier.Location = new System.Drawing.Point(16, 19);
            this.mShowMagnifier.Name = "mShowMagnifier";
            this.mShowMagnifier.Size = new System.Drawing.Size(237, 17);
            this.mShowMagnifier.TabIndex = 0;
            this.mShowMagnifier.Text = "Show magnifier when selecting record region";
            this.mShowMagnifier.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_EnableCursors
            // 
            this.sync_attribute_EnableCursors.AutoSize = true;
            this.sync_attribute_EnableCursors.Location = new System.Drawing.Point(16, 88);
            this.sync_attribute_EnableCursors.Name = "sync_attribute_EnableCursors";
            this.sync_attribute_EnableCursors.Size = new System.Drawing.Size(150, 17);
            this.sync_attribute_EnableCursors.TabIndex = 2;
            this.sync_attribute_EnableCursors.Text = "Record cursor movements";
            this.sync_attribute_EnableCursors.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_EnableBubbles
            // 
            this.sync_attribute_EnableBubbles.AutoSize = true;
            this.sync_attribute_EnableBubbles.Location = new System.Drawing.Point(16, 65);
            this.sync_attribute_EnableBubbles.Name = "sync_attribute_EnableBubbles";
            this.sync_attribute_EnableBubbles.Size = new System.Drawing.Size(84, 17);
            this.sync_attribute_EnableBubbles.TabIndex = 2;
            this.sync_attribute_EnableBubbles.Text = "Add callouts";
            this.sync_attribute_EnableBubbles.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_DefaultBubble
            // 
            this.sync_attribute_DefaultBubble.Location = new System.Drawing.Point(12, 159);
            this.sync_attribute_DefaultBubble.Name = "sync_attribute_DefaultBubble";
            this.sync_attribute_DefaultBubble.Size = new System.Drawing.Size(265, 198);
            this.sync_attribute_DefaultBubble.TabIndex = 2;
            this.sync_attribute_DefaultBubble.TabStop = false;
            this.sync_attribute_DefaultBubble.Text = "Call-Out Style";
            // 
            // sync_attribute_DefaultCursor
            // 
            this.sync_attribute_DefaultCursor.Location = new System.Drawing.Point(283, 159);
            this.sync_attribute_DefaultCursor.Name = "sync_attribute_DefaultCursor";
            this.sync_attribute_DefaultCursor.Size = new System.Drawing.Size(265, 198);
            this.sync_attribute_DefaultCursor.TabIndex = 3;
            this.sync_attribute_DefaultCursor.TabStop = false;
            this.sync_attribute_DefaultCursor.Text = "Cursor Style";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.sync_attribute_RecordingMode);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(265, 65);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Recording Mode";
            // 
            // sync_attribute_RecordingMode
            // 
            this.sync_attribute_RecordingMode.FormattingEnabled = true;
            this.sync_attribute_RecordingMode.Location = new System.Drawing.Point(21, 25);
            this.sync_attribute_RecordingMode.Name = "sync_attribute_RecordingMode";
            this.sync_attribute_RecordingMode.Size = new System.Drawing.Size(219, 21);
            this.sync_attribute_RecordingMode.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.sync_attribute_AudioInput);
            this.groupBox3.Location = new System.Drawing.Point(12, 88);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(265, 65);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Audio Input Source";
            // 
            // sync_attribute_AudioInput
            // 
            this.sync_attribute_AudioInput.FormattingEnabled = true;
            this.sync_attribute_AudioInput.Location = new System.Drawing.Point(21, 25);
            this.sync_attribute_AudioInput.Name = "sync_attribute_AudioInput";
            this.sync_attribute_AudioInput.Size = new System.Drawing.Size(219, 21);
            this.sync_attribute_AudioInput.TabIndex = 0;
            // 
            // RecordingOptionsDialog
            // 
            this.ClientSize = new System.Drawing.Size(560, 406);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.sync_attribute_DefaultCursor);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.sync_attribute_DefaultBubble);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(568, 431);
            this.Name = "RecordingOptionsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Recording Options";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
