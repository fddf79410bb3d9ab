using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// Runs a controller's DoThreadedJob on a worker thread while it shows the job's status and
	/// progress; closes with OK when the job is done, with Cancel when it failed or was stopped.
	/// </summary>
	public class ThreadProgressDialog : Dialog
	{
		private Label mStatus;
		private ProgressBar mProgress;
		private Button mCancel;
		private Controller mController;

		public ThreadProgressDialog()
		{
			mStatus = new Label();
			mStatus.SetBounds(12, 12, 336, 16);
			mStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mProgress = new ProgressBar();
			mProgress.SetBounds(12, 34, 336, 18);
			mProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mCancel = new Button();
			mCancel.Text = SharedStrings.DialogCancel;
			mCancel.SetBounds(273, 62, 75, 23);
			mCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { mStatus, mProgress, mCancel });
			CancelButton = mCancel;
			ClientSize = new Size(360, 96);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			EnableBackgroundThread = true;
		}

		/// <summary>The job; its ExecContext reports to this dialog while it runs.</summary>
		public Controller Controller
		{
			get { return mController; }
			set { mController = value; }
		}

		public void AssureLocalizedStrings()
		{
			InitLocalizedStrings();
		}

		public override Control StatusBox
		{
			get { return mStatus; }
		}

		public override ProgressBar ProgressBar
		{
			get { return mProgress; }
		}

		protected override void OnDoBackgroundThreadTask(EventArgs e)
		{
			if (mController == null)
				return;
			mController.ExecContext = ExecContext;
			mController.DoThreadedJob(null);
		}

		protected override void OnBackgroundThreadFinished(EventArgs e)
		{
			CloseDialog(Aborted ? DialogResult.Cancel : DialogResult.OK);
		}

		protected override void OnBackgroundThreadAborted(EventArgs e)
		{
			if (!UserAborted && ExecContext.LastException != null)
				UA.ReportException(ExecContext.LastException.Message);
			CloseDialog(DialogResult.Cancel);
		}
	}
}
