/*
 * Checks the values typed into a dialog's controls and remembers where file dialogs were last
 * pointed. Each Validate method runs a check that reports its own message through UA. On failure
 * it brings the control's page forward, focuses the control and returns false, so a caller can
 * stop at the first false. File dialogs keep their folder and filter index under a "FileDialogs/"
 * key, either in this dialog's own Registry or, for the named variants, in Registry.Shared.
 * Restore reads back what Store wrote.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	public partial class Dialog
	{
		#region Validation

		/// <summary>Brings the control's page to the front and puts the focus on the control.</summary>
		public void ShowValidationError(Control c)
		{
			// Selecting the page first lets Focus reach a control on a page that isn't showing.
			RootDialog.SelectPageOf(this);
			c.Focus();
			// Selecting all the text lets the user retype the bad value at once.
			if (c is TextBoxBase)
				((TextBoxBase)c).SelectAll();
		}

		// The label in front of a control names it in messages ("Old Movie"), else its name.
		private string LabelOf(Control c)
		{
			DialogPropertyPath path = GetSyncName(c);
			// Falls back to the control's Name when the control has no sync name.
			return path != null ? path.Last : c.Name;
		}

		public bool ValidateNonEmpty(Control c, string label)
		{
			// A null value counts as empty, and so does one of only spaces, such as "  ".
			if (!string.IsNullOrEmpty((GetControlString(c) ?? "").Trim()))
				return true;
			UA.ReportException(string.Format("Please enter the {0}.", label));
			ShowValidationError(c);
			return false;
		}

		public bool ValidateFileName(Control c, string label, bool allowEmpty)
		{
			// The validator has already reported the problem, so only the focus step is left here.
			if (new FileNameValidator(label, allowEmpty).TryValidateWithUI(GetControlString(c), UA))
				return true;
			ShowValidationError(c);
			return false;
		}

		public bool ValidateFileName(string name, string label, bool allowEmpty)
		{
			// With no control to focus, a failure is only reported and returns false.
			return new FileNameValidator(label, allowEmpty).TryValidateWithUI(name, UA);
		}

		public bool ValidatePath(Control c, string label, bool allowEmpty)
		{
			// A null label is replaced by the label taken from LabelOf.
			if (new PathValidator(label ?? LabelOf(c), allowEmpty).TryValidateWithUI(GetControlString(c), UA))
				return true;
			ShowValidationError(c);
			return false;
		}

		public bool ValidateExistingFile(Control c, string label)
		{
			// Passing false for allowEmpty makes an empty path fail as well.
			PathValidator v = new PathValidator(label, false);
			v.CheckExistFile = true;
			if (v.TryValidateWithUI(GetControlString(c), UA))
				return true;
			ShowValidationError(c);
			return false;
		}

		public bool ValidateExistingFolder(Control c, string label)
		{
			PathValidator v = new PathValidator(label, false);
			v.CheckExistFolder = true;
			if (v.TryValidateWithUI(GetControlString(c), UA))
				return true;
			ShowValidationError(c);
			return false;
		}

		/// <summary>A valid path; when the file exists the user must agree to replace it.</summary>
		public bool ValidateOverwrite(Control c, string label)
		{
			// ValidatePath has already reported and focused on failure, so this returns at once.
			if (!ValidatePath(c, label, false))
				return false;
			string path = GetControlString(c);
			if (!File.Exists(path))
				return true;
			UA.Format("The {0} \"{1}\" already exists.\n\nDo you want to replace it?", label, path);
			// If the user answers No, the focus goes back to the box.
			if (UA.ConfirmYesNo())
				return true;
			ShowValidationError(c);
			return false;
		}

		/// <summary>Changes the name in the box, when folder/name.extension exists, to one that doesn't.</summary>
		public void GenerateAndSetUniqueFolder(Control c, IUrl folder, string extension)
		{
			string name = GetControlString(c);
			if (string.IsNullOrEmpty(name) || folder == null)
				return;
			// With the name "Song" and the extension "wav", the URL checked is folder/Song.wav.
			IUrl url = folder.AddFolder(string.IsNullOrEmpty(extension) ? name : name + "." + extension);
			IUrl unique = FileSystem.Shared.GenerateUniqueUrl(url);
			// The box changes only when the name was taken. With an extension, only the name
			// without it is written back, so the box keeps holding a bare name.
			if (!unique.Equals(url))
				SetControl(c, string.IsNullOrEmpty(extension) ? unique.Name : unique.NameWithoutExtension);
		}

		#endregion

		#region File dialogs

		/// <summary>Adds a filter entry for the extensions ("png; bmp" or "wav;mp3").</summary>
		public static void AddFilterExtensionList(FileDialog dlg, string title, string extensions)
		{
			// Both ';' and ',' split the list, and empty pieces are dropped.
			string[] exts = (extensions ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int n = 0; n < exts.Length; n++)
				exts[n] = "*." + exts[n].Trim().TrimStart('*', '.');
			string patterns = string.Join(";", exts);
			// The title "Images" with "png; bmp" gives "Images (*.png;*.bmp)|*.png;*.bmp".
			AddFilter(dlg, string.Format("{0} ({1})|{1}", title, patterns));
		}

		public static void AddFilterExtension(FileDialog dlg, string title, string extension)
		{
			AddFilterExtensionList(dlg, title, extension);
		}

		public static void AddFilterAll(FileDialog dlg)
		{
			AddFilter(dlg, "All Files (*.*)|*.*");
		}

		private static void AddFilter(FileDialog dlg, string entry)
		{
			// New entries go after any filters already set, so the order of the calls sets the
			// order of the filters.
			dlg.Filter = string.IsNullOrEmpty(dlg.Filter) ? entry : dlg.Filter + "|" + entry;
		}

		private static Registry FileDialogRegistry(Registry parent, string name)
		{
			return new Registry(parent, "FileDialogs/" + name);
		}

		private static void Restore(FileDialog dlg, Registry r)
		{
			string folder = r.GetString("Folder", null);
			// A stored folder that no longer exists is ignored.
			if (folder != null && Directory.Exists(folder))
				dlg.InitialDirectory = folder;
			int index = r.GetInt("FilterIndex", 0);
			// FilterIndex counts from 1, so the default 0 means nothing was stored.
			if (index > 0)
				dlg.FilterIndex = index;
		}

		private static void Store(FileDialog dlg, Registry r)
		{
			if (!string.IsNullOrEmpty(dlg.FileName))
				r.Set("Folder", Path.GetDirectoryName(Path.GetFullPath(dlg.FileName)));
			r.Set("FilterIndex", dlg.FilterIndex);
		}

		/// <summary>Opens the file dialog in the folder it was last used in, for this dialog and key.</summary>
		public void RestoreFileDialog(FileDialog dlg, string key)
		{
			using (Registry r = FileDialogRegistry(Registry, key))
				Restore(dlg, r);
		}

		public void StoreFileDialog(FileDialog dlg, string key)
		{
			using (Registry r = FileDialogRegistry(Registry, key))
				Store(dlg, r);
		}

		public void RestoreFileDialog(FolderBrowserDialog dlg, string key)
		{
			using (Registry r = FileDialogRegistry(Registry, key))
			{
				string folder = r.GetString("Folder", null);
				if (folder != null && Directory.Exists(folder))
					dlg.SelectedPath = folder;
			}
		}

		public void StoreFileDialog(FolderBrowserDialog dlg, string key)
		{
			// An empty selection leaves the stored folder unchanged.
			if (string.IsNullOrEmpty(dlg.SelectedPath))
				return;
			using (Registry r = FileDialogRegistry(Registry, key))
				r.Set("Folder", dlg.SelectedPath);
		}

		/// <summary>Like RestoreFileDialog, but the name is shared by every dialog and editor.</summary>
		public static void RestoreNamedFileDialog(FileDialog dlg, string name)
		{
			// Uses Registry.Shared instead of this dialog's Registry, so every caller with the
			// same name shares one entry.
			using (Registry r = FileDialogRegistry(Registry.Shared, name))
				Restore(dlg, r);
		}

		public static void StoreNamedFileDialog(FileDialog dlg, string name)
		{
			using (Registry r = FileDialogRegistry(Registry.Shared, name))
				Store(dlg, r);
		}

		#endregion
	}
}
