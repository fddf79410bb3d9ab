/*
 * Shows a login form with a user name box and a masked password box. When the dialog starts, it
 * loads the password safe from RegistryFolder and fills in the user name stored for the
 * LoginProvider's Host and Directory. When input is accepted, it copies the text of both boxes
 * into the provider's User and Password. Both properties must be set before OnDialogInit runs,
 * because it reads them without a null check.
 */
namespace TELTATRO.PublishingKit
{
	using System;
	using System.Windows.Forms;
	using TELTATRO.AppKit;
	using TELTATRO.CoreKit;

	/// <summary>
	/// Asks for the user name and password of a publishing destination and gives them to the
	/// publisher (LoginProvider); the name kept in the password safe for its host and folder is
	/// filled in.
	/// </summary>
	public class LoginDialog : Dialog
	{
		private TextBox mUser;
		private TextBox mPassword;
		private Registry mRegistryFolder;
		private Publisher mLoginProvider;

		public LoginDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Label userLabel = new Label();
			Label passwordLabel = new Label();
			Button ok = new Button();
			Button cancel = new Button();
			this.mUser = new TextBox();
			this.mPassword = new TextBox();
			this.SuspendLayout();
			userLabel.Location = new System.Drawing.Point(12, 15);
			userLabel.Size = new System.Drawing.Size(70, 13);
			userLabel.Text = "User name:";
			this.mUser.Location = new System.Drawing.Point(88, 12);
			this.mUser.Size = new System.Drawing.Size(200, 20);
			passwordLabel.Location = new System.Drawing.Point(12, 41);
			passwordLabel.Size = new System.Drawing.Size(70, 13);
			passwordLabel.Text = "Password:";
			this.mPassword.Location = new System.Drawing.Point(88, 38);
			this.mPassword.Size = new System.Drawing.Size(200, 20);
			this.mPassword.UseSystemPasswordChar = true;
			ok.DialogResult = DialogResult.OK;
			ok.Location = new System.Drawing.Point(128, 70);
			ok.Size = new System.Drawing.Size(75, 23);
			ok.Text = "OK";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new System.Drawing.Point(213, 70);
			cancel.Size = new System.Drawing.Size(75, 23);
			cancel.Text = "Cancel";
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.ClientSize = new System.Drawing.Size(300, 105);
			this.Controls.AddRange(new Control[] { userLabel, this.mUser, passwordLabel, this.mPassword, ok, cancel });
			this.MinimizeBox = false;
			this.Name = "LoginDialog";
			this.Text = "Login";
			this.ResumeLayout(false);
		}

		public Registry RegistryFolder
		{
			get { return mRegistryFolder; }
			set { mRegistryFolder = value; }
		}

		public Publisher LoginProvider
		{
			get { return mLoginProvider; }
			set { mLoginProvider = value; }
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			string user;
			string password;
			// Only the stored user name is shown; the stored password is read but not put in the
			// box.
			PasswordSafe safe = new PasswordSafe(mRegistryFolder);
			safe.Load();
			if (safe.TryGetCredential(mLoginProvider.Host, mLoginProvider.Directory, out user, out password))
			{
				mUser.Text = user;
			}
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			mLoginProvider.User = mUser.Text;
			mLoginProvider.Password = mPassword.Text;
		}
	}
}
