/*
 * Runs the first page of the PowerPoint import wizard, where the user picks the source file and,
 * depending on the wizard, a target folder, a movie name and an optional movie size, plus whether
 * slides become background images. OnDialogInit shows or hides these rows from the wizard's
 * TargetMovie and ImportStandaloneMovie values and prefills them from its Args. Browsing and
 * typing only switch the Next and Finish buttons on and off. OnValidateInput does the full checks
 * and copies the values into Args.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.PowerPointConverterKit
{
	public partial class ImportPowerPointSettingsDialogPage
		: Dialog
	{
		public ImportPowerPointSettingsDialogPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returning true marks a browse click as handled; clicks on any other control go to the
		/// base class.
		/// </summary>
		protected override bool OnControlClicked(Control c)
		{
			if(c == mBrowseForSource)
			{
				using(var openFileDialog = new OpenFileDialog())
				{
					openFileDialog.RestoreDirectory = true;
					// The filter string starts empty before the PowerPoint entry and the all-files
					// entry are added.
					openFileDialog.Filter = "";
					AddFilterExtensionList(openFileDialog, "PowerPoint Presentation", "ppt;pptx");
					AddFilterAll(openFileDialog);
					// Both restore and store use the key "ImportPowerPoint", and the store happens
					// only after OK, so a cancelled browse leaves the saved state as it was.
					RestoreFileDialog(openFileDialog, "ImportPowerPoint");
					DialogResult result = openFileDialog.ShowDialog(this);

					if(result == DialogResult.OK)
					{
						Url sourceFile = new Url(openFileDialog.FileName);

						mSourceFile.Text = sourceFile.ToFileSystemPath();
						// Target folder and movie name are taken from the chosen file only while
						// they are empty, so values the user typed or that came from Args are
						// kept.
						if(String.IsNullOrEmpty(mTargetFolder.Text))
						{
							mTargetFolder.Text = sourceFile.ToFolder().ToFileSystemPath();
						}
						if(String.IsNullOrEmpty(mMovieName.Text))
						{
							mMovieName.Text = sourceFile.NameWithoutExtension;
						}

						// Here the buttons depend only on the source check; the target is not
						// looked at.
						ToggleWizardButtons(ValidateSource());

						StoreFileDialog(openFileDialog, "ImportPowerPoint");
					}
				}
				return true;
			}
			else if(c == mBrowseForTarget)
			{
				using(var folderBrowserDialog = new FolderBrowserDialog())
				{
					RestoreFileDialog(folderBrowserDialog, "ImportPowerPointTarget");
					DialogResult result = folderBrowserDialog.ShowDialog(this);

					if(result == DialogResult.OK)
					{
						mTargetFolder.Text = folderBrowserDialog.SelectedPath;

						// Here only the target check drives the buttons; OnValidateInput checks
						// the source and target again before the page can be left.
						ToggleWizardButtons(ValidateTarget());
						StoreFileDialog(folderBrowserDialog, "ImportPowerPointTarget");
					}
				}
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnDialogActivated(EventArgs e)
		{
			base.OnDialogActivated(e);

			// In preview mode the subheading and the wizard buttons are left untouched.
			if(PreviewMode)
			{
				return;
			}

			WizardDialog.WizardSubheading = "Select a PowerPoint presentation to import.\n" +
				"Click Next to select slides.";

			// On activation a non-empty source path is enough to enable the buttons; whether the
			// file exists is checked later in OnValidateInput.
			ToggleWizardButtons(!String.IsNullOrEmpty(mSourceFile.Text));
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// If the wizard is not an ImportPowerPointWizardDialog, no rows are hidden and nothing
			// is prefilled.
			var importPowerPointDialog = WizardDialog as ImportPowerPointWizardDialog;
			if(importPowerPointDialog != null)
			{
				// With a TargetMovie the warning is shown and every target, name and size control
				// is hidden. Because their Visible is false, OnValidateInput neither checks them
				// nor writes their Args.
				if(importPowerPointDialog.TargetMovie != null)
				{
					mWarning.Visible = true;
					mTargetFolderLabel.Visible = false;
					mTargetFolder.Visible = false;
					mBrowseForTarget.Visible = false;
					mMovieNameLabel.Visible = false;
					mMovieName.Visible = false;
					mChangeMovieSize.Visible = false;
					mWidth.Visible = false;
					mMultiply.Visible = false;
					mHeight.Visible = false;
					mPixels.Visible = false;
				}
				else
				{
					mWarning.Visible = false;
					// The target folder row is shown only for a standalone movie; ValidateTarget
					// treats a hidden row as valid.
					mTargetFolderLabel.Visible = importPowerPointDialog.ImportStandaloneMovie;
					mTargetFolder.Visible = importPowerPointDialog.ImportStandaloneMovie;
					mBrowseForTarget.Visible = importPowerPointDialog.ImportStandaloneMovie;
					mMovieNameLabel.Visible = true;
					mMovieName.Visible = true;
					mChangeMovieSize.Visible = true;
					mWidth.Visible = true;
					mMultiply.Visible = true;
					mHeight.Visible = true;
					mPixels.Visible = true;
				}

				if(importPowerPointDialog.Args != null)
				{
					// Paths from Args are copied into the boxes only if the file or folder exists,
					// so a stale path leaves the box empty.
					if(importPowerPointDialog.Args.Source != null && importPowerPointDialog.Args.Source.DoesFileExist())
					{
						mSourceFile.Text = importPowerPointDialog.Args.Source.ToFileSystemPath();
					}
					if(!String.IsNullOrEmpty(importPowerPointDialog.Args.MovieName))
					{
						mMovieName.Text = importPowerPointDialog.Args.MovieName;
					}
					if(importPowerPointDialog.Args.TargetFolder != null && importPowerPointDialog.Args.TargetFolder.DoesDirectoryExist())
					{
						mTargetFolder.Text = importPowerPointDialog.Args.TargetFolder.ToFileSystemPath();
					}
					// The size is prefilled only when both values are positive; 0 for either value
					// means no size change, which matches the 0 and 0 that OnValidateInput writes
					// when the box is unchecked.
					if(importPowerPointDialog.Args.Width > 0 && importPowerPointDialog.Args.Height > 0)
					{
						mChangeMovieSize.Checked = true;
						mWidth.Value = importPowerPointDialog.Args.Width;
						mHeight.Value = importPowerPointDialog.Args.Height;
					}
				}
			}
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnSelectedIndexChanged(Control c)
		{
			base.OnSelectedIndexChanged(c);
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);

			if(c == mSourceFile)
			{
				ToggleWizardButtons(!String.IsNullOrEmpty(mSourceFile.Text));
			}

			// This runs on every UI update, whatever control caused it, so the size inputs always
			// follow the checkbox.
			mWidth.Enabled = mChangeMovieSize.Checked;
			mMultiply.Enabled = mChangeMovieSize.Checked;
			mHeight.Enabled = mChangeMovieSize.Checked;
			mPixels.Enabled = mChangeMovieSize.Checked;
		}

		/// <summary>
		/// The checks run in order (source, then target, then movie name), and each runs only if
		/// the previous one passed. On failure the event is cancelled and the base handler is not
		/// called.
		/// </summary>
		protected override void OnValidateInput(CancelEventArgs e)
		{
			bool valid = ValidateSource();
			if(valid)
			{
				valid = ValidateTarget();
			}
			if(valid && mMovieName.Visible)
			{
				valid = ValidateFileName(mMovieName, "Movie Name", true);
			}
			ToggleWizardButtons(valid);
			if(!valid)
			{
				e.Cancel = true;
			}
			else
			{
				var importPowerPointDialog = WizardDialog as ImportPowerPointWizardDialog;
				if(importPowerPointDialog != null)
				{
					// Args are written only after every check passes. Args tied to hidden rows
					// keep their earlier values; for example, with a TargetMovie, MovieName,
					// TargetFolder, Width and Height are not changed.
					importPowerPointDialog.Args.Source = new Url(GetControlString(mSourceFile));
					importPowerPointDialog.Args.ConvertSlidesAsStaticImages = mImportSlidesAsStaticImages.Checked;
					if(mMovieName.Visible)
					{
						importPowerPointDialog.Args.MovieName = GetControlString(mMovieName);
					}
					if(mTargetFolder.Visible)
					{
						importPowerPointDialog.Args.TargetFolder = new Url(GetControlString(mTargetFolder));
					}
					if(mChangeMovieSize.Visible)
					{
						if(mChangeMovieSize.Checked)
						{
							importPowerPointDialog.Args.Width = GetControlInt(mWidth, 0);
							importPowerPointDialog.Args.Height = GetControlInt(mHeight, 0);
						}
						else
						{
							// With the box unchecked, 0 and 0 are stored, the same no-resize value
							// that OnDialogInit reads back.
							importPowerPointDialog.Args.Width = 0;
							importPowerPointDialog.Args.Height = 0;
						}
					}
				}
				base.OnValidateInput(e);
			}
		}

		private bool ValidateSource()
		{
			return ValidateExistingFile(mSourceFile, "PowerPoint File");
		}

		private bool ValidateTarget()
		{
			// A hidden target folder counts as valid.
			return !mTargetFolder.Visible || ValidateExistingFolder(mTargetFolder, "Target Folder");
		}

		/// <summary>
		/// Next and Finish are switched together. Enabling sets the next page to "Slides" and the
		/// finish action to "import"; disabling clears both.
		/// </summary>
		private void ToggleWizardButtons(bool enable)
		{
			if(enable)
			{
				WizardDialog.FinishAction = "import";
				WizardDialog.FinishButton.Enabled = true;
				WizardDialog.SetNextPage("Slides");
				WizardDialog.NextButton.Enabled = true;
			}
			else
			{
				WizardDialog.FinishAction = null;
				WizardDialog.FinishButton.Enabled = false;
				WizardDialog.SetNextPage(null);
				WizardDialog.NextButton.Enabled = false;
			}
		}
	}
}
