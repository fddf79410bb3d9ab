using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A dialog, or a page of a properties dialog or wizard. Controls named sync_&lt;kind&gt;_&lt;name&gt;
	/// are bound by name to the property path kind/name of the property bag: LoadFromPropertyBag
	/// fills them, SaveToPropertyBag writes back the ones the user changed. The pages override
	/// the OnDialog*/OnValidateInput/OnAcceptInput/OnControlClicked … events; the control
	/// helpers live in Dialog.Controls.cs, validation and file dialogs in Dialog.Validation.cs,
	/// the background thread and progress in Dialog.Thread.cs.
	/// </summary>
	public partial class Dialog : Form
	{
		private PropertyBag mPropertyBag;
		private PropertyBag mNewPropertyBag;
		private PropertyBag mAcceptPropertyBag;
		private object mCaller;
		private Dialog mParentDialog;
		private bool mHasInit;
		private bool mDisposing;
		private bool mInDialogInit;
		private bool mPreviewMode;
		private int mInSetControl;
		private int mSuspendUpdateUI;
		private string mHelpSystemCSHID;
		private UserAssistent mUA;
		private Registry mRegistry;
		private List<IDisposable> mAutoDisposable = new List<IDisposable>();

		public Dialog()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}

		#region Callers and bags

		/// <summary>Shows the dialog modally for the caller (a pane, editor, page or control).</summary>
		public DialogResult Run(object caller)
		{
			Caller = caller;
			Control c = caller as Control;
			IWin32Window owner = c != null ? (IWin32Window)c.FindForm() ?? c : caller as IWin32Window;
			if (owner != null && !(owner is Control && ((Control)owner).IsHandleCreated))
				owner = null;
			return ShowDialog(owner);
		}

		/// <summary>Who runs the dialog; a page without its own has its dialog's.</summary>
		public object Caller
		{
			get { return mCaller ?? (mParentDialog != null ? mParentDialog.Caller : null); }
			set { mCaller = value; }
		}

		/// <summary>The first caller that is not itself a dialog page or dialog.</summary>
		public object TopCaller
		{
			get
			{
				object o = RootDialog.Caller;
				for (int n = 0; o is Control && n < 100; n++)
				{
					Dialog d = o as Dialog ?? CommandRouter.FindDialog((Control)o);
					if (d == null)
						break;
					o = d.RootDialog.Caller;
				}
				return o;
			}
		}

		/// <summary>The dialog a page sits in (a properties dialog or wizard), or the dialog itself.</summary>
		public Dialog RootDialog
		{
			get { return mParentDialog != null ? mParentDialog.RootDialog : this; }
		}

		internal Dialog ParentDialog
		{
			get { return mParentDialog; }
		}

		public WizardDialog WizardDialog
		{
			get { return RootDialog as WizardDialog; }
		}

		/// <summary>The properties dialog the page sits in (its bottom page and pages), or null.</summary>
		public PropertiesDialog PropertiesDialog
		{
			get { return RootDialog as PropertiesDialog; }
		}

		public Editor FindCallerEditor()
		{
			return CommandRouter.FindEditor(TopCaller);
		}

		/// <summary>The values shown; a page without its own bag uses its dialog's.</summary>
		public PropertyBag PropertyBag
		{
			get { return mPropertyBag ?? (mParentDialog != null ? mParentDialog.PropertyBag : null); }
			set { mPropertyBag = value; }
		}

		/// <summary>The values the user changed, filled when the dialog is accepted.</summary>
		public PropertyBag NewPropertyBag
		{
			get
			{
				if (mParentDialog != null)
					return mParentDialog.NewPropertyBag;
				if (mNewPropertyBag == null)
					mNewPropertyBag = new PropertyBag(PropertyBag != null ? PropertyBag.Delimiter : DialogPropertyPath.Delimiter);
				return mNewPropertyBag;
			}
			set { mNewPropertyBag = value; }
		}

		/// <summary>The bag the pages save into on accept (NewPropertyBag unless set).</summary>
		public PropertyBag AcceptPropertyBag
		{
			get { return mParentDialog != null ? mParentDialog.AcceptPropertyBag : mAcceptPropertyBag ?? NewPropertyBag; }
			set { mAcceptPropertyBag = value; }
		}

		/// <summary>True when the dialog is shown without a caller (a preview of the page alone).</summary>
		public bool PreviewMode
		{
			get { return RootDialog.mPreviewMode || RootDialog.Caller == null; }
			set { mPreviewMode = value; }
		}

		public string HelpSystemCSHID
		{
			get { return mHelpSystemCSHID ?? (mParentDialog != null ? mParentDialog.HelpSystemCSHID : null); }
			set { mHelpSystemCSHID = value; }
		}

		/// <summary>OnDialogInit has run (false while it runs: a page builds its grid columns then, once).</summary>
		public bool HasInit
		{
			get { return mHasInit && !mInDialogInit; }
		}

		/// <summary>Above zero while controls are set from code, so change events are not user edits.</summary>
		public int InSetControl
		{
			get { return mInSetControl; }
			set { mInSetControl = value; }
		}

		/// <summary>A text result that dialogs which ask for one string hand back.</summary>
		public string StringResult { get; set; }

		/// <summary>Objects disposed with the dialog (bitmaps shown in its lists …).</summary>
		public List<IDisposable> AutoDisposable
		{
			get { return mAutoDisposable; }
		}

		public UserAssistent UA
		{
			get
			{
				if (mUA == null)
					mUA = new UserAssistent(this);
				return mUA;
			}
		}

		/// <summary>This dialog's settings: Dialogs/&lt;type name&gt; under the shared registry.</summary>
		public Registry Registry
		{
			get
			{
				if (mRegistry == null)
					mRegistry = new Registry(Registry.Shared, "Dialogs/" + GetType().Name);
				return mRegistry;
			}
		}

		/// <summary>
		/// The shown values with every change made so far, saved or still on the pages: what a
		/// dialog opened from a page starts from.
		/// </summary>
		public PropertyBag CombinedNewAndPropertyBag
		{
			get
			{
				PropertyBag shown = PropertyBag;
				PropertyBag bag = new LazyPropertyBag(new BagHolder(shown), shown != null ? shown.Delimiter : DialogPropertyPath.Delimiter);
				bag.Include(NewPropertyBag);
				SaveTree(bag);
				return bag;
			}
		}

		private void SaveTree(PropertyBag bag)
		{
			foreach (Dialog page in ChildPages)
				if (page.mHasInit)
					page.SaveTree(bag);
			if (mHasInit)
				SaveToPropertyBag(bag);
		}

		// Reads through to a bag (lazily filled ones included).
		private class BagHolder : IPropertyHolder
		{
			private PropertyBag mBag;

			public BagHolder(PropertyBag bag)
			{
				mBag = bag;
			}

			public void SetProperty(PropertyPath path, object value)
			{
				if (mBag != null)
					mBag[path] = value;
			}

			public object TryGetProperty(PropertyPath path, object defValue)
			{
				return mBag == null ? defValue : mBag[path] ?? defValue;
			}
		}

		/// <summary>What a sub-dialog that inherits the shown values starts from (see CombinedNewAndPropertyBag).</summary>
		public PropertyBag NewInheritedPropertyBag
		{
			get { return CombinedNewAndPropertyBag; }
		}

		public string GetStringFromPropertyBag(PropertyPath path)
		{
			return GetStringFromPropertyBag(path, null);
		}

		public string GetStringFromPropertyBag(PropertyPath path, string defValue)
		{
			PropertyBag bag = PropertyBag;
			return bag == null ? defValue : Value.GetStringValue(bag[path], defValue);
		}

		public bool GetBoolFromPropertyBag(PropertyPath path, bool defValue)
		{
			PropertyBag bag = PropertyBag;
			return bag == null ? defValue : Value.GetBooleanValue(bag[path], defValue);
		}

		#endregion

		#region Pages

		/// <summary>The pages this dialog holds (a properties dialog's tabs, a wizard's steps).</summary>
		protected virtual IEnumerable<Dialog> ChildPages
		{
			get { yield break; }
		}

		/// <summary>Embeds the page in a container of this dialog and initializes it.</summary>
		protected void EmbedPage(Dialog page, Control container)
		{
			page.mParentDialog = this;
			page.TopLevel = false;
			page.FormBorderStyle = FormBorderStyle.None;
			page.Dock = DockStyle.Fill;
			container.Controls.Add(page);
			if (mHasInit)
				page.InitDialog();
			page.Visible = true;
		}

		/// <summary>Called when the page is shown in its dialog (a tab or wizard step selected).</summary>
		internal void ActivatePage()
		{
			if (!mHasInit)
				InitDialog();
			OnDialogVisible(EventArgs.Empty);
			OnDialogActivated(EventArgs.Empty);
		}

		/// <summary>Shows the page that holds the control and focuses it.</summary>
		protected virtual void SelectPageOf(Dialog page)
		{
		}

		#endregion

		#region Life cycle

		protected override void OnLoad(EventArgs e)
		{
			// Mono disables every other open form while one is modal, the pages inside this one
			// too (they are forms); Windows leaves child forms alone.
			if (Modal)
				EnablePages(this);
			base.OnLoad(e);
			// A page is initialized by its dialog; a dialog (also one shown in an editor's body) here.
			if (!mHasInit && mParentDialog == null)
				InitDialog();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// A page is told by its dialog when it is shown (ActivatePage).
			if (mParentDialog != null)
				return;
			OnDialogVisible(EventArgs.Empty);
			OnDialogActivated(EventArgs.Empty);
			if (mEnableBackgroundThread)
				StartBackgroundThread();
		}

		private static void EnablePages(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Form)
					c.Enabled = true;
				EnablePages(c);
			}
		}

		/// <summary>Hooks the controls, runs OnDialogInit, loads the bag and the saved settings.</summary>
		internal void InitDialog()
		{
			if (mHasInit)
				return;
			mHasInit = true;
			HookControls(this);
			mInDialogInit = true;
			try
			{
				OnDialogInit(EventArgs.Empty);
			}
			finally
			{
				mInDialogInit = false;
			}
			foreach (Dialog page in ChildPages)
				page.InitDialog();
			mInSetControl++;
			try
			{
				if (PropertyBag != null)
					LoadFromPropertyBag(PropertyBag);
				LoadSettings();
			}
			finally
			{
				mInSetControl--;
			}
			Snapshot();
			if (mParentDialog == null)
				UpdateUITree(null);
		}

		protected virtual void OnDialogInit(EventArgs e)
		{
		}

		protected virtual void OnDialogVisible(EventArgs e)
		{
		}

		protected virtual void OnDialogActivated(EventArgs e)
		{
		}

		protected virtual void OnUpdateUI(Control c)
		{
		}

		/// <summary>Runs OnUpdateUI on this dialog and all its pages.</summary>
		public void UpdateUITree(Control c)
		{
			if (mSuspendUpdateUI > 0 || !mHasInit)
				return;
			OnUpdateUI(c);
			foreach (Dialog page in ChildPages)
				page.UpdateUITree(c);
		}

		public void SuspendUpdateUI()
		{
			mSuspendUpdateUI++;
		}

		public void ResumeUpdateUI()
		{
			if (mSuspendUpdateUI > 0)
				mSuspendUpdateUI--;
		}

		/// <summary>Reads this dialog's own settings: registry_X controls, and controls marked savevalue or saveitems.</summary>
		protected virtual void LoadSettings()
		{
			foreach (Control c in AllControls())
			{
				if (c.Name != null && c.Name.StartsWith("registry_"))
					SetControl(c, Registry.GetString(c.Name.Substring(9), null) ?? GetDefaultValue(c));
				if (GetControlFlag(c, "saveitems"))
				{
					StringList items = new Registry(Registry, c.Name + "Items").GetStringList();
					if (c is ComboBox && items.Count > 0)
					{
						ComboBox box = (ComboBox)c;
						foreach (string s in items)
							if (box.FindStringExact(s) < 0)
								box.Items.Add(s);
					}
				}
				if (GetControlFlag(c, "savevalue"))
				{
					string s = Registry.GetString(c.Name, null);
					if (s != null)
						SetControl(c, s);
				}
			}
		}

		/// <summary>Stores the controls marked savevalue or saveitems; runs when the dialog is accepted.</summary>
		protected virtual void SaveSettings()
		{
			foreach (Control c in AllControls())
			{
				if (c.Name != null && c.Name.StartsWith("registry_"))
					Registry.Set(c.Name.Substring(9), GetControlString(c));
				if (GetControlFlag(c, "savevalue"))
					Registry.Set(c.Name, GetControlString(c));
				if (GetControlFlag(c, "saveitems"))
				{
					// The current text goes first, then the earlier entries; ten are kept.
					StringList items = new StringList();
					string text = GetControlString(c);
					if (!string.IsNullOrEmpty(text))
						items.Add(text);
					ComboBox box = c as ComboBox;
					if (box != null)
						foreach (object o in box.Items)
							items.AddUnique(Value.GetStringValue(o is DialogItem ? ((DialogItem)o).Value : o, ""));
					items.RemoveAll(string.IsNullOrEmpty);
					items.TrimToCount(10);
					new Registry(Registry, c.Name + "Items").SetList(items);
				}
			}
		}

		/// <summary>Sets the localized texts of the standard buttons (there is one language).</summary>
		public virtual void InitLocalizedStrings()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// Controls torn down (a grid clearing its selection) raise no user changes.
			mDisposing = true;
			if (disposing)
			{
				foreach (IDisposable d in mAutoDisposable)
					d.Dispose();
				mAutoDisposable.Clear();
				if (mRegistry != null)
					mRegistry.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Accept, validate, close

		protected virtual void OnValidateInput(CancelEventArgs e)
		{
			// The validate= rules of the controls' Tag ("props:…;validate=integer").
			foreach (Control c in AllControls())
			{
				string rule = GetControlProperty(c, "validate") as string;
				if (rule == null || !c.Enabled)
					continue;
				string text = GetControlString(c) ?? "";
				bool ok = true;
				if (rule == "integer")
				{
					int i;
					ok = text.Length == 0 || int.TryParse(text, out i);
					if (!ok)
						UA.ReportException(string.Format("\"{0}\" is not a whole number.", text));
				}
				else if (rule == "nonempty" || rule == "nonempty-path")
				{
					ok = ValidateNonEmpty(c, LabelOf(c));
					if (ok && rule == "nonempty-path")
						ok = ValidatePath(c, LabelOf(c), false);
				}
				if (!ok)
				{
					ShowValidationError(c);
					e.Cancel = true;
					return;
				}
			}
		}

		protected virtual void OnAcceptInput(EventArgs e)
		{
		}

		/// <summary>Validates this dialog and its pages, then saves them into the accept bag.</summary>
		public bool TryAcceptInput()
		{
			// The changes are in the bag while the dialog validates (it may check them there).
			if (AcceptPropertyBag != null)
				SaveTree(AcceptPropertyBag);
			CancelEventArgs ce = new CancelEventArgs();
			ValidateTree(ce);
			if (ce.Cancel)
				return false;
			AcceptTree(AcceptPropertyBag);
			return true;
		}

		internal void ValidatePage(CancelEventArgs ce)
		{
			ValidateTree(ce);
		}

		private void ValidateTree(CancelEventArgs ce)
		{
			foreach (Dialog page in ChildPages)
			{
				if (!page.mHasInit)
					continue;
				page.ValidateTree(ce);
				if (ce.Cancel)
				{
					SelectPageOf(page);
					return;
				}
			}
			OnValidateInput(ce);
		}

		private void AcceptTree(PropertyBag bag)
		{
			foreach (Dialog page in ChildPages)
				if (page.mHasInit)
					page.AcceptTree(bag);
			if (bag != null)
				SaveToPropertyBag(bag);
			OnAcceptInput(EventArgs.Empty);
			SaveSettings();
		}

		/// <summary>Closes the dialog with the result (a page closes its dialog).</summary>
		public void CloseDialog(DialogResult result)
		{
			Dialog root = RootDialog;
			root.DialogResult = result;
			if (!root.Modal)
				root.Close();
		}

		protected virtual bool OnControlClicked(Control c)
		{
			if (mParentDialog != null)
				return false;
			if (c != null && c == OkControl)
			{
				if (TryAcceptInput())
					CloseDialog(DialogResult.OK);
				else
					DialogResult = DialogResult.None;
				return true;
			}
			if (c != null && c == CancelControl)
			{
				if (mThread != null)
				{
					// A running job is stopped first; the dialog closes when it has ended.
					UserAborted = true;
					EnableCancelButton(false);
					DialogResult = DialogResult.None;
					return true;
				}
				CloseDialog(DialogResult.Cancel);
				return true;
			}
			return false;
		}

		// The OK and Cancel buttons: the form's accept and cancel buttons, else the ones named mOK and mCancel.
		private Control OkControl
		{
			get { return AcceptButton as Control ?? FindControl("mOK"); }
		}

		private Control CancelControl
		{
			get { return CancelButton as Control ?? FindControl("mCancel"); }
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The window's close box stops a running job instead of leaving it behind.
			if (mThread != null && e.CloseReason == CloseReason.UserClosing)
			{
				UserAborted = true;
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		/// <summary>Accepts the dialog when a list row is double-clicked (hook it to CellDoubleClick).</summary>
		protected void AcceptOnDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;
			Dialog root = RootDialog;
			Control accept = root.OkControl;
			if (accept != null && accept.Enabled)
				root.OnControlClicked(accept);
		}

		/// <summary>Accepts the dialog when a view is double-clicked (hook it to DoubleClick).</summary>
		protected void AcceptOnDoubleClick(object sender, EventArgs e)
		{
			Dialog root = RootDialog;
			Control accept = root.OkControl;
			if (accept != null && accept.Enabled)
				root.OnControlClicked(accept);
		}

		public void EnableOkButton(bool enable)
		{
			Control c = RootDialog.OkControl;
			if (c != null)
				c.Enabled = enable;
		}

		public void EnableCancelButton(bool enable)
		{
			Control c = RootDialog.CancelControl;
			if (c != null)
				c.Enabled = enable;
		}

		/// <summary>Turns Cancel into Close (once the work is done there is nothing to cancel).</summary>
		public void MakeCancelButtonCloseButton()
		{
			Dialog root = RootDialog;
			Control c = root.CancelControl;
			if (c != null)
				c.Text = "Close";
			Control ok = root.OkControl;
			if (ok != null && ok != c)
				ok.Visible = false;
		}

		/// <summary>A file changed on disk under the editor: the pages hear of it.</summary>
		public virtual void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
		{
			foreach (Dialog page in ChildPages)
				if (page.mHasInit)
					page.OnFileSystemChangedOutside(e);
		}

		/// <summary>Writes a small page that shows the message (a preview that can't be made) and gives its url.</summary>
		public static IUrl GetPreviewUrl(string message, IUrl url)
		{
			System.IO.File.WriteAllText(url.ToFileSystemPath(), "<html><head><meta charset=\"utf-8\"></head><body style=\"font-family:sans-serif\"><p>"
				+ System.Net.WebUtility.HtmlEncode(message ?? "") + "</p></body></html>");
			return url;
		}

		/// <summary>Runs a command on the caller's responder chain (the page's command buttons).</summary>
		public virtual bool OnCommand(CommandContext cc)
		{
			IResponder r = TopCaller as IResponder;
			return r != null && r.OnCommand(cc);
		}

		#endregion

		#region Applying changes

		/// <summary>Applies the values of the control at once, as an undoable operation of the caller.</summary>
		public void RunOperation(Control c)
		{
			RunOperation(c, GetControl(c));
		}

		public void RunOperation(Control c, object value)
		{
			DialogPropertyPath path = MapSaveSyncName(GetSyncName(c));
			if (path == null)
				return;
			RunOperation(path, value, LabelOf(c));
			mLoaded[c] = GetControl(c);
			mTouched.Remove(c);
		}

		public void RunOperation(string path, object value, string pretty)
		{
			RunOperation(new DialogPropertyPath(path), value, pretty);
		}

		public void RunOperation(PropertyPath path, object value, string pretty)
		{
			PropertyBag bag = new PropertyBag(DialogPropertyPath.Delimiter);
			bag[path] = NormalizeBagValue(path, value);
			RunOperation(bag, pretty);
		}

		/// <summary>Saves the changed controls of this page and applies them.</summary>
		public void RunOperation()
		{
			PropertyBag bag = new PropertyBag(DialogPropertyPath.Delimiter);
			SaveToPropertyBag(bag);
			Snapshot();
			if (bag.Count > 0)
				RunOperation(bag, Text);
		}

		public void RunOperation(PropertyBag bag, string pretty)
		{
			RootDialog.ApplyPropertyBag(bag, string.IsNullOrEmpty(pretty) ? "Change " + RootDialog.Text : pretty);
		}

		/// <summary>
		/// Applies a bag of changed values: through the accept originator (an editor's changes),
		/// through the caller's RunApplyPropertyBagOperation(bag, pretty), or into the caller.
		/// The shown values are updated too.
		/// </summary>
		protected virtual void ApplyPropertyBag(PropertyBag bag, string pretty)
		{
			if (PropertyBag != null)
			{
				// Values that are already so change nothing and make no operation.
				List<PropertyPath> paths = new List<PropertyPath>();
				foreach (PropertyPath p in bag)
					paths.Add(p);
				foreach (PropertyPath p in paths)
				{
					if (Value.EqualStringValue(PropertyBag[p], bag[p]))
						bag.TryRemove(p);
					else
						PropertyBag[p] = bag[p];
				}
				if (bag.Count == 0)
					return;
			}
			if (PreviewMode)
				return;
			// A properties dialog with an accept originator applies through that editor's changes.
			PropertiesDialog dialog = this as PropertiesDialog;
			Editor originator = dialog != null ? dialog.OnAcceptOperationOriginator as Editor : null;
			if (originator != null)
			{
				Operation op = originator.StartOperation(pretty);
				op.Originator = originator;
				originator.AddPropertyBagChanges(op, bag);
				op.Run();
				return;
			}
			object target = TopCaller;
			MethodInfo m = target == null ? null : target.GetType().GetMethod("RunApplyPropertyBagOperation", new Type[] { typeof(PropertyBag), typeof(string) });
			if (m != null)
			{
				m.Invoke(target, new object[] { bag, pretty });
				return;
			}
			IPropertyHolder holder = target as IPropertyHolder;
			if (holder != null)
				bag.Set(holder);
		}

		#endregion
	}
}
