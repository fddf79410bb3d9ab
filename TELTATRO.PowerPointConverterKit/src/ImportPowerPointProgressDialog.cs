/*
 * Progress dialog that runs a PowerPoint conversion on its background thread and reports the
 * outcome. OnDoBackgroundThreadTask runs Import, which creates a converter and passes it this
 * dialog's ExecContext and Args. On success, Import keeps the converter's OutputFile. On failure,
 * it logs the converter's last exception and sets UserAborted. OnBackgroundThreadFinished then
 * clears both progress bars and logs the abort, asks the user to confirm warnings, or closes.
 */
namespace TELTATRO.PowerPointConverterKit
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;
	using TELTATRO.AppKit;
	using TELTATRO.CoreKit;

	public class ImportPowerPointProgressDialog : Dialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mProgress = new System.Windows.Forms.ProgressBar();
			this.mCancel = new System.Windows.Forms.Button();
			this.mOutputBox = new TELTATRO.AppKit.OutputTabControl();
			this.mStatusBox = new System.Windows.Forms.Label();
			this.mProgress2 = new System.Windows.Forms.ProgressBar();
			this.mStatusBox2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mProgress
			// 
			this.mProgress.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.mProgress.Location = new System.Drawing.Point(218, 12);
			this.mProgress.Name = "mProgress";
			this.mProgress.Size = new System.Drawing.Size(309, 13);
			this.mProgress.TabIndex = 7;
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(448, 220);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 9;
			this.mCancel.Text = "Cancel";
			// 
			// mOutputBox
			// 
			this.mOutputBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mOutputBox.Location = new System.Drawing.Point(13, 65);
			this.mOutputBox.Name = "mOutputBox";
			this.mOutputBox.SelectedIndex = 0;
			this.mOutputBox.Size = new System.Drawing.Size(514, 148);
			this.mOutputBox.TabIndex = 14;
			// 
			// mStatusBox
			// 
			this.mStatusBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mStatusBox.Location = new System.Drawing.Point(12, 12);
			this.mStatusBox.Name = "mStatusBox";
			this.mStatusBox.Size = new System.Drawing.Size(200, 13);
			this.mStatusBox.TabIndex = 18;
			this.mStatusBox.Text = "...";
			// 
			// mProgress2
			// 
			this.mProgress2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mProgress2.Location = new System.Drawing.Point(218, 31);
			this.mProgress2.Name = "mProgress2";
			this.mProgress2.Size = new System.Drawing.Size(309, 12);
			this.mProgress2.TabIndex = 15;
			this.mProgress2.Visible = false;
			// 
			// mStatusBox2
			// 
			this.mStatusBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mStatusBox2.Location = new System.Drawing.Point(12, 31);
			this.mStatusBox2.Name = "mStatusBox2";
			this.mStatusBox2.Size = new System.Drawing.Size(200, 13);
			this.mStatusBox2.TabIndex = 19;
			this.mStatusBox2.Text = "...";
			this.mStatusBox2.Visible = false;
			// 
			// ImportPowerPointProgressDialog
			// 
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(540, 253);
			this.Controls.Add(this.mStatusBox2);
			this.Controls.Add(this.mStatusBox);
			this.Controls.Add(this.mProgress2);
			this.Controls.Add(this.mOutputBox);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mProgress);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "ImportPowerPointProgressDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Import Progress";
			this.ResumeLayout(false);
		}

		#endregion
		private System.Windows.Forms.ProgressBar mProgress;
		private System.Windows.Forms.Button mCancel;
		private OutputTabControl mOutputBox;
		private System.Windows.Forms.Label mStatusBox;
		private System.Windows.Forms.ProgressBar mProgress2;
		private System.Windows.Forms.Label mStatusBox2;

		private PowerPointConversionArgs mArgs;
		public PowerPointConversionArgs Args
		{
			get { return mArgs; }
			set
			{
				mArgs = value;
			}
		}

		private IUrl mOutputFile;
		public IUrl OutputFile
		{
			get { return mOutputFile; }
			private set
			{
				mOutputFile = value;
			}
		}

		/// <summary>
		/// Counts the entries on the output box's error page, so any error logged during the import
		/// counts as a warning when it finishes.
		/// </summary>
		public int WarningCount
		{
			get { return mOutputBox.ErrorPage.EntryCount; }
		}

		public override string CopyStatus2MessagesToLog
		{
			get { return "standard"; }
		}
		public override string CopyStatusMessagesToLog
		{
			get { return "standard"; }
		}
		public override Control StatusBox
		{
			get { return mStatusBox; }
		}
		public override Control StatusBox2
		{
			get { return mStatusBox2; }
		}
		public override IOutputControl OutputControl
		{
			get { return mOutputBox; }
		}
		public override ProgressBar ProgressBar
		{
			get { return mProgress; }
		}
		public override ProgressBar ProgressBar2
		{
			get { return mProgress2; }
		}

		public ImportPowerPointProgressDialog()
		{
			InitializeComponent();
			this.EnableBackgroundThread = true;
		}

		protected override void OnBackgroundThreadFinished(EventArgs e)
		{
			MakeCancelButtonCloseButton();

			SetProgress(0, 0);
			SetProgress2(0, 0);

			if (this.Aborted)
			{
				// The button is enabled again so the user can dismiss the dialog after an abort.
				Log("Output", "Aborted.");
				EnableCancelButton(true);
			}
			else
			{
				SetStatus("Import Finished.");

				// With warnings, the dialog is not closed after the confirmation, so the Errors
				// tab stays readable; without warnings it closes at once.
				if(this.WarningCount > 0)
				{
					UA.Format("Import finished but with a set of warnings, listed in the \"Errors\" section.");
					UA.ConfirmOK();
				}
				else
				{
					Close();
				}
			}

		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked (c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit (e);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible (e);
		}

		protected override void OnDoBackgroundThreadTask(EventArgs e)
		{
			Import();
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}

		private void Import()
		{
			// A fresh converter is created for each import, so no state carries over between runs.
			IPowerPointConverter controller = PowerPointConverter.Create();
			controller.ExecContext = this.ExecContext;

			controller.Args = this.Args;

			try
			{
				controller.Convert();

				// OutputFile stays unchanged when Convert throws.
				this.OutputFile = controller.OutputFile;
			}
			catch
			{
				// If the user already cancelled, the exception is dropped without logging or
				// reporting it.
				if (UserAborted)
					return;

				// Use the structured LogEntry that a LogEntryException carries; otherwise wrap the
				// converter's exception text in a new entry.
				LogEntry logEntry = controller.LastException is LogEntryException ?
					(controller.LastException as LogEntryException).LogEntry :
					new LogEntry() { Message = controller.LastExceptionString };

				this.ExecContext.LogException(logEntry);

				UserAssistent ua = new UserAssistent();
				ua.ReportException("Import failed: " + controller.LastExceptionString);
				// Set only after the failure has been logged and shown to the user.
				this.UserAborted = true;
			}
		}
	}
}
