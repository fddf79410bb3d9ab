/*
 * Runs the assigned Publisher through the dialog's execution context on a background thread and
 * reports how the run ended. OnDoBackgroundThreadTask calls Publish and records an error in
 * mFailed unless the user aborted. OnBackgroundThreadFinished reads that flag afterwards to choose
 * the status text, and it closes the dialog itself only after a successful run. Publisher must be
 * set before the task starts.
 */
namespace TELTATRO.PublishingKit
{
	using System;
	using System.Windows.Forms;
	using TELTATRO.AppKit;
	using TELTATRO.CoreKit;

	/// <summary>
	/// Runs a publisher on a background thread and shows its progress; the cancel button stops it
	/// between two files. Failed tells afterwards whether the run broke off with an error.
	/// </summary>
	public class PublishProgressDialog : Dialog
	{
		private ProgressBar mProgress;
		private Label mStatusBox;
		private Button mCancel;
		private Publisher mPublisher;
		private bool mShowSuccess = true;
		/// <summary>
		/// Set only by the background task, when Publish throws without a user abort.
		/// </summary>
		private bool mFailed;

		public PublishProgressDialog()
		{
			InitializeComponent();
			this.EnableBackgroundThread = true;
		}

		private void InitializeComponent()
		{
			this.mStatusBox = new Label();
			this.mProgress = new ProgressBar();
			this.mCancel = new Button();
			this.SuspendLayout();
			this.mStatusBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mStatusBox.Location = new System.Drawing.Point(12, 12);
			this.mStatusBox.Size = new System.Drawing.Size(376, 13);
			this.mStatusBox.Text = "...";
			this.mProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mProgress.Location = new System.Drawing.Point(12, 32);
			this.mProgress.Size = new System.Drawing.Size(376, 13);
			this.mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mCancel.DialogResult = DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(309, 60);
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.Text = "Cancel";
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(400, 95);
			this.Controls.Add(this.mStatusBox);
			this.Controls.Add(this.mProgress);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.Name = "PublishProgressDialog";
			this.Text = "Publishing";
			this.ResumeLayout(false);
		}

		public Publisher Publisher
		{
			get { return mPublisher; }
			set { mPublisher = value; }
		}

		/// <summary>When set, a finished run says so in a message before the dialog closes.</summary>
		public bool ShowSuccess
		{
			get { return mShowSuccess; }
			set { mShowSuccess = value; }
		}

		public bool Failed
		{
			get { return mFailed; }
		}

		public override Control StatusBox
		{
			get { return mStatusBox; }
		}

		public override ProgressBar ProgressBar
		{
			get { return mProgress; }
		}

		protected override void OnDoBackgroundThreadTask(EventArgs e)
		{
			try
			{
				mPublisher.Publish(this.ExecContext);
			}
			catch (Exception ex)
			{
				// A user cancel surfaces as an exception; it is no failure.
				if (UserAborted)
				{
					return;
				}
				mFailed = true;
				this.ExecContext.LogException(new LogEntry("Publishing", ex.Message));
				new UserAssistent().ReportException("Publishing failed: " + ex.Message);
			}
		}

		protected override void OnBackgroundThreadFinished(EventArgs e)
		{
			MakeCancelButtonCloseButton();
			// After a failure or an abort the dialog stays open showing its status, and the user
			// closes it with the converted button.
			if (mFailed || Aborted)
			{
				SetStatus(mFailed ? "Publishing failed." : "Aborted.");
				return;
			}
			SetStatus("Publishing finished.");
			if (ShowSuccess)
			{
				UA.Format("Output successfully published.");
				UA.ConfirmOK();
			}
			// Reached only on success, once the optional confirmation is acknowledged.
			Close();
		}
	}
}
