/*
 * Collects a silence length in seconds and the point where it should be inserted. Duration and
 * InsertionPosition can both be set before the dialog is shown and read after it closes, and both
 * map straight onto the controls. OnUpdateUI enables OK only while the duration is positive.
 */
using TELTATRO.AppKit;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELTATRO.SoundEditorKit
{
    /// <summary>
    /// Modal dialog that asks for a silence length in seconds and one of four insertion points; the
    /// caller reads Duration and InsertionPosition after it closes.
    /// </summary>
    public class InsertSilenceDialog : Dialog
    {
        #region Private Instance Fields

        private IContainer components;

        private Button mCancel;
        private Button mOK;
        /// <summary>
        /// All four position radio buttons sit directly on the form, so they form one exclusive
        /// group.
        /// </summary>
        private RadioButton mCurrentSelection;
        private RadioButton mPlayhead;
        private RadioButton mStart;
        private Label label1;
        /// <summary>
        /// Shows three decimal places. No range is set in the designer, so the NumericUpDown
        /// defaults of 0 to 100 apply until the Duration setter raises the maximum.
        /// </summary>
        private NumericUpDown mDuration;
        private Label label2;
        private Label label3;
        private RadioButton mEnd;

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
            this.mCurrentSelection = new System.Windows.Forms.RadioButton();
            this.mPlayhead = new System.Windows.Forms.RadioButton();
            this.mStart = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.mDuration = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mEnd = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.mDuration)).BeginInit();
            this.SuspendLayout();
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(139, 174);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(75, 23);
            this.mCancel.TabIndex = 9;
            this.mCancel.Text = "Cancel";
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point(58, 174);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(75, 23);
            this.mOK.TabIndex = 8;
            this.mOK.Text = "OK";
            // 
            // mCurrentSelection
            // 
            this.mCurrentSelection.AutoSize = true;
            this.mCurrentSelection.Location = new System.Drawing.Point(65, 59);
            this.mCurrentSelection.MinimumSize = new System.Drawing.Size(104, 17);
            this.mCurrentSelection.Name = "mCurrentSelection";
            this.mCurrentSelection.Size = new System.Drawing.Size(104, 17);
            this.mCurrentSelection.TabIndex = 4;
            this.mCurrentSelection.Text = "Current selection";
            this.mCurrentSelection.UseVisualStyleBackColor = true;
            // 
            // mPlayhead
            // 
            this.mPlayhead.AutoSize = true;
            this.mPlayhead.Checked = true;
            this.mPlayhead.Location = new System.Drawing.Point(65, 82);
            this.mPlayhead.Name = "mPlayhead";
            this.mPlayhead.Size = new System.Drawing.Size(108, 17);
            this.mPlayhead.TabIndex = 5;
            this.mPlayhead.TabStop = true;
            this.mPlayhead.Text = "Playhead position";
            this.mPlayhead.UseVisualStyleBackColor = true;
            // 
            // mStart
            // 
            this.mStart.AutoSize = true;
            this.mStart.Location = new System.Drawing.Point(65, 105);
            this.mStart.Name = "mStart";
            this.mStart.Size = new System.Drawing.Size(88, 17);
            this.mStart.TabIndex = 6;
            this.mStart.Text = "Start of audio";
            this.mStart.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Duration:";
            // 
            // mDuration
            // 
            this.mDuration.DecimalPlaces = 3;
            this.mDuration.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mDuration.Location = new System.Drawing.Point(68, 16);
            this.mDuration.Name = "mDuration";
            this.mDuration.Size = new System.Drawing.Size(82, 20);
            this.mDuration.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Position:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(156, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "seconds";
            // 
            // mEnd
            // 
            this.mEnd.AutoSize = true;
            this.mEnd.Location = new System.Drawing.Point(65, 128);
            this.mEnd.Name = "mEnd";
            this.mEnd.Size = new System.Drawing.Size(85, 17);
            this.mEnd.TabIndex = 7;
            this.mEnd.Text = "End of audio";
            this.mEnd.UseVisualStyleBackColor = true;
            // 
            // InsertSilenceDialog
            // 
            this.ClientSize = new System.Drawing.Size(226, 209);
            this.Controls.Add(this.mEnd);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mDuration);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mStart);
            this.Controls.Add(this.mPlayhead);
            this.Controls.Add(this.mCurrentSelection);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(234, 227);
            this.Name = "InsertSilenceDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Insert Silence";
            ((System.ComponentModel.ISupportInitialize)(this.mDuration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Seconds as a decimal, taken straight from the spin box with its three-decimal precision.
        /// </summary>
        public decimal Duration
        {
            get
            {
                return mDuration.Value;
            }
            set
            {
                // Raises the maximum so presets above the default 100 are accepted; setting 250,
                // for example, makes 250 the new maximum. A negative value is still below the
                // minimum of 0, and NumericUpDown rejects it with an exception.
                mDuration.Maximum = Math.Max(mDuration.Maximum, value);
                mDuration.Value = value;
            }
        }

        /// <summary>
        /// Declared in the same order as the radio buttons from top to bottom.
        /// </summary>
        public enum InsertionPositions
        {
            CurrentSelection,
            Playhead,
            Start,
            End
        }

        public InsertionPositions InsertionPosition
        {
            get
            {
                // Falls back to Playhead when no radio button is checked, which matches the
                // designer default of mPlayhead.Checked = true.
                InsertionPositions pos = InsertionPositions.Playhead;
                if( mCurrentSelection.Checked ) { pos = InsertionPositions.CurrentSelection; }
                else if( mPlayhead.Checked ) { pos = InsertionPositions.Playhead; }
                else if( mStart.Checked ) { pos = InsertionPositions.Start; }
                else if( mEnd.Checked ) { pos = InsertionPositions.End; }
                return pos;
            }
            set
            {
                InsertionPositions pos = value;
                // Checking one radio button clears the others in the same container, so only the
                // matching button needs setting; values outside the enum leave the selection
                // unchanged.
                switch( pos )
                {
                    case InsertionPositions.CurrentSelection: mCurrentSelection.Checked = true; break;
                    case InsertionPositions.Playhead: mPlayhead.Checked = true; break;
                    case InsertionPositions.Start: mStart.Checked = true; break;
                    case InsertionPositions.End: mEnd.Checked = true; break;
                }
            }
        }

        /// <summary>
        /// InitializeComponent has to run before Duration or InsertionPosition is used, since both
        /// read and write its controls.
        /// </summary>
        public InsertSilenceDialog()
        {
            InitializeComponent();
            HelpSystemCSHID = "Insert_Silence_Dialog";
        }

        /// <summary>
        /// The base call comes first, and the dialog's own texts are set after it.
        /// </summary>
        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mCancel.Text = SharedStrings.DialogCancel;
            mOK.Text = SharedStrings.DialogOK;
            // The numeric ids index this kit's string table and must stay stable; the second
            // argument is the text used when no translation exists.
            mCurrentSelection.Text = S.Get(12, "Current selection");
            mPlayhead.Text = S.Get(13, "Playhead position");
            mStart.Text = S.Get(14, "Start of audio");
            label1.Text = S.Get(15, "Duration:");
            label2.Text = S.Get(16, "Position:");
            label3.Text = S.Get(17, "seconds");
            mEnd.Text = S.Get(18, "End of audio");
            Text = S.Get(19, "Insert Silence");
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            // Repaints the whole form on each UI update before the OK state is recalculated.
            Invalidate();
            // OK stays disabled until a positive duration is entered, so a zero-length insert can
            // never be accepted from this dialog.
            mOK.Enabled = ( mDuration.Value > 0 );
            // The base update runs after OK's state is set, so it sees the current value.
            base.OnUpdateUI(c);
        }
    }
}
