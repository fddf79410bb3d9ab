using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Asks another name for a sound whose name (SourceUrl) the movie already uses; the entered
	/// name keeps the sound's extension.
	/// </summary>
	public class PromptForNewNameDialog : PromptForNameDialog
	{
		IUrl mSourceUrl;

		public PromptForNewNameDialog()
		{
			Text = "Rename Sound";
		}

		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set
			{
				mSourceUrl = value;
				mLabel.Text = string.Format("The movie already has a sound named {0}. Enter another name:", value.Name);
			}
		}

		public override string Extension
		{
			get { return mSourceUrl.Extension; }
		}

		/// <summary>The name with its extension, e.g. "Click2.wav".</summary>
		public string EnteredName
		{
			get { return FileName.Name; }
			set { mName.Text = new Url(value).NameWithoutExtension; }
		}
	}
}
