using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A user action: its titles, images and shortcut, and the items that show it. A command
	/// does no work itself; the responder chain runs the handler On&lt;ClassName&gt;(CommandContext)
	/// (see CommandRouter). Each AddTo binds the new item to a responder through Router.
	/// </summary>
	public class Command
	{
		private CommandRouter mRouter;
		private static readonly Dictionary<string, Image> sImages = new Dictionary<string, Image>();

		/// <summary>The router of the last item this command was added to.</summary>
		public CommandRouter Router
		{
			get
			{
				if (mRouter == null)
					mRouter = new CommandRouter(this, null, null);
				return mRouter;
			}
		}

		/// <summary>Replaces the menu title on the items when set.</summary>
		public string Caption { get; set; }

		/// <summary>The argument the items pass when they run the command.</summary>
		public object DefaultArgument { get; set; }

		public virtual string MenuTitle
		{
			get
			{
				string name = GetType().Name;
				return name.EndsWith("Command") ? name.Substring(0, name.Length - 7) : name;
			}
		}

		public virtual string ToolTipText => StripTitle(MenuTitle);
		public virtual string RibbonTitle => StripTitle(MenuTitle);
		public virtual string CheckedMenuTitle => MenuTitle;
		public virtual string CheckedToolTipText => ToolTipText;
		public virtual string AlternateMenuTitle => MenuTitle;

		/// <summary>Text of the label put before a value item on a tool strip.</summary>
		public virtual string Label => null;

		public virtual Image Image => null;
		public virtual Image CheckedImage => Image;

		/// <summary>False when the checked state shows only through the checked titles and image.</summary>
		public virtual bool HighlightCheckedState => true;
		public virtual Keys ShortcutKeys => Keys.None;
		public virtual CommandControlType PrimaryControlType => CommandControlType.Button;

		/// <summary>Width of a value item on a tool strip; 0 keeps the item's own size.</summary>
		public virtual int Width => 0;

		/// <summary>Name of the undo operation the command starts.</summary>
		public virtual string OperationName => StripTitle(Caption ?? MenuTitle);

		/// <summary>The name TryCreate takes back.</summary>
		public string TypeName => GetType().FullName;

		/// <summary>"&amp;Save As..." becomes "Save As".</summary>
		public static string StripTitle(string title)
		{
			if (title == null)
				return null;
			title = title.Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&").Trim();
			if (title.EndsWith("..."))
				title = title.Substring(0, title.Length - 3).TrimEnd();
			return title;
		}

		/// <summary>A new command of the named class, or null when there is no such command.</summary>
		public static Command TryCreate(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName, false);
				if (type != null && typeof(Command).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
					return (Command)Activator.CreateInstance(type);
			}
			return null;
		}

		#region Items

		/// <summary>Adds a top-level menu to a menu bar.</summary>
		public ToolStripMenuItem AddTo(IResponder responder, MenuStrip menu)
		{
			return (ToolStripMenuItem)Add(responder, menu, menu.Items);
		}

		/// <summary>Adds an item to a tool strip, or a menu item to a drop-down or context menu.</summary>
		public ToolStripItem AddTo(IResponder responder, ToolStrip strip)
		{
			return Add(responder, strip, strip.Items);
		}

		/// <summary>Adds a menu item to the drop-down of a menu item or drop-down button.</summary>
		public ToolStripItem AddTo(IResponder responder, ToolStripDropDownItem item)
		{
			return Add(responder, null, item.DropDownItems);
		}

		/// <summary>Adds a submenu that the caller fills.</summary>
		public ToolStripMenuItem AddMenuTo(IResponder responder, ToolStripDropDownItem item)
		{
			return (ToolStripMenuItem)Add(responder, null, item.DropDownItems);
		}

		// strip is null when items belong to a menu item's drop-down.
		private ToolStripItem Add(IResponder responder, ToolStrip strip, ToolStripItemCollection items)
		{
			// Menus always get menu items; a tool strip asks CreateToolStripItem.
			bool menu = strip == null || strip is MenuStrip || strip is ToolStripDropDown;
			ToolStripItem item = menu ? new CustomToolStripMenuItem() : CreateToolStripItem(strip);
			mRouter = new CommandRouter(this, responder, item);
			item.Tag = this;
			item.Text = Caption ?? MenuTitle;
			item.ToolTipText = ToolTipText;
			item.Image = mRouter.Image;
			if (item is ToolStripMenuItem menuItem && ShortcutKeys != Keys.None)
			{
				if (ToolStripManager.IsValidShortcut(ShortcutKeys))
					menuItem.ShortcutKeys = ShortcutKeys;
				else
					menuItem.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(ShortcutKeys);
			}
			if (!menu)
				InitToolStripItem(item, items);
			items.Add(item);
			PostInit(item);
			mRouter.Attach();
			return item;
		}

		private void InitToolStripItem(ToolStripItem item, ToolStripItemCollection items)
		{
			if (item is ToolStripButton || item is ToolStripDropDownItem)
			{
				item.DisplayStyle = item.Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
				item.Text = StripTitle(item.Text);
				return;
			}
			if (Label != null && !(item is ToolStripLabel))
				items.Add(new ToolStripLabel(Label));
			if (Width > 0)
			{
				item.AutoSize = false;
				item.Width = Width;
			}
			if (item is ToolStripComboBox || item is ToolStripTextBox || item is ToolStripControlHost)
				item.Text = "";
		}

		/// <summary>The item a tool strip shows for this command; menus always get menu items.</summary>
		protected virtual ToolStripItem CreateToolStripItem(ToolStrip menu)
		{
			switch (PrimaryControlType)
			{
				case CommandControlType.ComboBox:
				case CommandControlType.StringValue:
					return new ToolStripComboBox();
				case CommandControlType.DropDownButton:
					return new ToolStripDropDownButton();
				case CommandControlType.Label:
					return new ToolStripLabel();
				case CommandControlType.Text:
					return new ToolStripStatusLabel { BorderSides = ToolStripStatusLabelBorderSides.All, BorderStyle = Border3DStyle.SunkenOuter };
				case CommandControlType.NumericUpDown:
					return new NumericUpDownToolStripHost();
				case CommandControlType.TrackBar:
					return new TrackBarToolStripHost();
				default:
					return new ToolStripButton();
			}
		}

		/// <summary>Called once the item is in place; commands with submenus fill them here.</summary>
		public virtual void PostInit(ToolStripItem item)
		{
		}

		/// <summary>
		/// The ribbon's image. Declared after the other virtual members: Mono, which has no WPF,
		/// can then still set up commands that override only those.
		/// </summary>
		public virtual BitmapSource LargeImage => null;

		/// <summary>The drop-down of a menu item or drop-down button, else null.</summary>
		public ToolStripDropDown GetDropDown(ToolStripItem item)
		{
			return DropDownOf(item);
		}

		internal static ToolStripDropDown DropDownOf(ToolStripItem item)
		{
			ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
			return dropDownItem != null ? dropDownItem.DropDown : null;
		}

		/// <summary>Runs the update of this command's item now.</summary>
		public void InitiateUpdate(bool loadNewItems)
		{
			if (mRouter != null)
				mRouter.UpdateItem(loadNewItems);
		}

		public static ToolStripSeparator AddSeparatorTo(ToolStrip strip)
		{
			return AddSeparator(strip.Items);
		}

		public static ToolStripSeparator AddSeparatorTo(ToolStripDropDownItem item)
		{
			return AddSeparator(item.DropDownItems);
		}

		private static ToolStripSeparator AddSeparator(ToolStripItemCollection items)
		{
			ToolStripSeparator separator = new ToolStripSeparator();
			items.Add(separator);
			return separator;
		}

		public static ToolStripLabel AddLabelTo(ToolStrip strip, string text)
		{
			ToolStripLabel label = new ToolStripLabel(text);
			strip.Items.Add(label);
			return label;
		}

		/// <summary>
		/// Removes the separators at the start and end of the list and those that follow another
		/// separator.
		/// </summary>
		public static void PatchSeparators(ToolStripItemCollection items)
		{
			bool lastWasSeparator = true;
			for (int i = 0; i < items.Count; )
			{
				bool separator = items[i] is ToolStripSeparator;
				if (separator && lastWasSeparator)
				{
					items.RemoveAt(i);
					continue;
				}
				lastWasSeparator = separator;
				i++;
			}
			if (items.Count > 0 && items[items.Count - 1] is ToolStripSeparator)
				items.RemoveAt(items.Count - 1);
		}

		/// <summary>A context menu whose items update each time it opens.</summary>
		public static ContextMenuStrip NewContextMenuStrip(Control owner)
		{
			ContextMenuStrip strip = new ContextMenuStrip();
			CommandRouter.WatchDropDown(strip);
			return strip;
		}

		/// <summary>
		/// Adds a FileSendToCommand item for each program in the user's SendTo folder (a
		/// ".MAPIMail" entry is the mail recipient, target "email"). The argument of each item is
		/// a copy of url opened as "openwith:&lt;target&gt;".
		/// </summary>
		public static void AddSendToItems(IUrl url, IResponder responder, ToolStripItemCollection items, bool skipHidden)
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
			if (url == null || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				return;
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			foreach (string file in files)
			{
				if (skipHidden && (File.GetAttributes(file) & FileAttributes.Hidden) != 0)
					continue;
				string target = Path.GetExtension(file).Equals(".MAPIMail", StringComparison.OrdinalIgnoreCase) ? "email" : file;
				Url argument = new Url(url);
				argument.OpenAs = "openwith:" + target;
				FileSendToCommand command = new FileSendToCommand();
				command.Caption = Path.GetFileNameWithoutExtension(file);
				command.DefaultArgument = argument;
				command.Add(responder, null, items);
			}
		}

		#endregion

		#region Images

		/// <summary>An image embedded in the assembly of the given type, or null when it is absent.</summary>
		protected Image LoadImage(Type type, string name)
		{
			string key = type.Assembly.FullName + "|" + name;
			lock (sImages)
			{
				Image image;
				if (!sImages.TryGetValue(key, out image))
				{
					image = FindEmbeddedImage(type.Assembly, name);
					sImages[key] = image;
				}
				return image;
			}
		}

		private static Image FindEmbeddedImage(Assembly assembly, string name)
		{
			string wanted = "." + name.Replace('\\', '.').Replace('/', '.');
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				string plain = Path.GetExtension(resource).Length > 0 && !resource.EndsWith(wanted, StringComparison.OrdinalIgnoreCase)
					? resource.Substring(0, resource.Length - Path.GetExtension(resource).Length) : resource;
				if (!plain.EndsWith(wanted, StringComparison.OrdinalIgnoreCase))
					continue;
				using (Stream stream = assembly.GetManifestResourceStream(resource))
				using (Image image = Image.FromStream(stream))
					return new Bitmap(image);
			}
			return null;
		}

		/// <summary>A large (ribbon) image from a file below the program's folder, or null when it is absent.</summary>
		protected BitmapSource LoadImage(string path)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar));
			if (!File.Exists(file))
				return null;
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.UriSource = new Uri(file);
			image.EndInit();
			image.Freeze();
			return image;
		}

		#endregion
	}
}
