using System;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// An editor whose body is a properties dialog over its XML document: the pages edit the
	/// document's properties live, each change one undoable operation. Property paths address the
	/// document element: kind/[element/…]/name, where "innerText" kinds set an element's text and
	/// the other kinds (attribute, prop …) an attribute.
	/// </summary>
	public class PropertiesEditor : Editor, IPropertyHolder
	{
		private PropertiesDialog mPropertiesDialog;
		private string mStartupPage;
		private bool mPagesShown;

		public PropertiesDialog PropertiesDialog
		{
			get
			{
				if (mPropertiesDialog == null)
					mPropertiesDialog = new PropertiesDialog();
				return mPropertiesDialog;
			}
		}

		/// <summary>The page shown first (its name).</summary>
		public string StartupPage
		{
			get { return mStartupPage; }
			set { mStartupPage = value; }
		}

		/// <summary>Adds the pages to PropertiesDialog (and sets StartupPage).</summary>
		protected virtual void LoadPropertyPages()
		{
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			ShowPropertyPages();
		}

		// A modal editor given its document without a url (a skin edited from a page) shows its
		// pages when it runs.
		public override void Run()
		{
			base.Run();
			if (Document != null)
				ShowPropertyPages();
		}

		// The pages hear of the files changed on disk under the editor (a list of the folder's files).
		public override void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
		{
			base.OnFileSystemChangedOutside(e);
			if (mPropertiesDialog != null)
				mPropertiesDialog.OnFileSystemChangedOutside(e);
		}

		private void ShowPropertyPages()
		{
			if (mPagesShown)
				return;
			mPagesShown = true;
			PropertiesDialog dialog = PropertiesDialog;
			LoadPropertyPages();
			dialog.Caller = this;
			dialog.LiveApply = true;
			dialog.PropertyBag = new LazyPropertyBag(this, DialogPropertyPath.Delimiter);
			dialog.ButtonBar.Visible = false;
			dialog.TopLevel = false;
			dialog.FormBorderStyle = FormBorderStyle.None;
			dialog.Dock = DockStyle.Fill;
			EditorBody.Controls.Add(dialog);
			// In front of the tool strips' panels, so that it fills the space they leave.
			dialog.BringToFront();
			dialog.StartupPage = mStartupPage;
			dialog.Show();
		}

		#region Properties of the document

		public virtual void SetProperty(PropertyPath path, object value)
		{
			XmlElement root = Document == null ? null : Document.DocumentElement;
			if (root != null)
			{
				string kind = path.TryGetAt(0);
				if (kind == "innerText")
				{
					XmlElement e = Element(root, path, path.Count - 1, true);
					e.InnerText = Value.GetStringValue(value, "");
				}
				else
				{
					XmlElement e = Element(root, path, path.Count - 2, true);
					string s = Value.GetStringValue(value, null);
					if (s == null)
						e.RemoveAttribute(path.Last);
					else
						e.SetAttribute(path.Last, s);
				}
			}
			PropertiesDialog.SetControl(path, value);
		}

		public virtual object TryGetProperty(PropertyPath path, object defValue)
		{
			XmlElement root = Document == null ? null : Document.DocumentElement;
			object v = null;
			if (root != null)
			{
				if (path.TryGetAt(0) == "innerText")
				{
					XmlElement e = Element(root, path, path.Count - 1, false);
					v = e == null ? null : e.InnerText;
				}
				else
				{
					XmlElement e = Element(root, path, path.Count - 2, false);
					v = e != null && e.HasAttribute(path.Last) ? e.GetAttribute(path.Last) : null;
				}
			}
			return v ?? GetDefaultValue(path, defValue);
		}

		public virtual object GetDefaultValue(PropertyPath path, object defValue)
		{
			return defValue;
		}

		// The element named by parts 1 .. count of the path below the root (made when asked).
		private static XmlElement Element(XmlElement root, PropertyPath path, int count, bool create)
		{
			XmlElement e = root;
			for (int i = 1; i <= count && e != null; i++)
			{
				XmlElement child = e[path[i]];
				if (child == null && create)
					child = (XmlElement)e.AppendChild(e.OwnerDocument.CreateElement(path[i]));
				e = child;
			}
			return e;
		}

		public override void AddPropertyBagChanges(Operation op, PropertyBag bag)
		{
			op.AddChange(new PropertyChange(this, bag));
		}

		/// <summary>What the pages' changes run through (see Dialog.ApplyPropertyBag).</summary>
		public void RunApplyPropertyBagOperation(PropertyBag bag, string pretty)
		{
			RunApplyFilePropertyBagOperation(bag, pretty);
		}

		#endregion
	}
}
