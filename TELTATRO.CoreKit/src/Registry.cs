using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Win32 = Microsoft.Win32;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// The program's settings: a key under HKEY_CURRENT_USER\Software\TorbeTra Software (Mono keeps
	/// it on disk under ~/.mono/registry). Sub-settings are keys below their parent; values are
	/// kept as strings.
	/// </summary>
	public class Registry : IDisposable
	{
		const string VendorKey = @"Software\TorbeTra Software";

		static Registry smShared;
		static Registry smSharedTorbeTra;

		string mPath;
		Win32.RegistryKey mKey;

		Registry(string path)
		{
			mPath = path;
		}

		public Registry(Registry parent, string path)
			: this(parent.mPath + "\\" + path.Replace('/', '\\').Trim('\\'))
		{
		}

		public Registry GetSubRegistry(string path)
		{
			return new Registry(this, path);
		}

		/// <summary>The program's settings; each editor keeps its own below, under its registry root.</summary>
		public static Registry Shared
		{
			get
			{
				if (smShared == null)
					smShared = new Registry(VendorKey + "\\" + GlobalVariables.ProgramTitle);
				return smShared;
			}
		}

		/// <summary>The settings that the vendor's programs share.</summary>
		public static Registry SharedTorbeTra
		{
			get
			{
				if (smSharedTorbeTra == null)
					smSharedTorbeTra = new Registry(VendorKey);
				return smSharedTorbeTra;
			}
		}

		Win32.RegistryKey Key
		{
			get
			{
				if (mKey == null)
					mKey = Win32.Registry.CurrentUser.CreateSubKey(mPath);
				return mKey;
			}
		}

		// A name "UI/FFmpegEncoder" is the value FFmpegEncoder of the sub-key UI, as paths are.
		Win32.RegistryKey KeyOf(ref string name)
		{
			int slash = name.LastIndexOf('/');
			if (slash < 0)
				return Key;
			Win32.RegistryKey key = Win32.Registry.CurrentUser.CreateSubKey(mPath + "\\" + name.Substring(0, slash).Replace('/', '\\'));
			name = name.Substring(slash + 1);
			return key;
		}

		public void Set(string name, object value)
		{
			Win32.RegistryKey key = KeyOf(ref name);
			key.SetValue(name, Value.GetStringValue(value, ""));
			key.Flush();
		}

		public string GetString(string name, string defValue)
		{
			object v = KeyOf(ref name).GetValue(name);
			return v == null ? defValue : v.ToString();
		}

		public string GetAttributeString(string name)
		{
			return GetString(name, null);
		}

		public bool GetBool(string name, bool defValue)
		{
			return Value.GetBooleanValue(KeyOf(ref name).GetValue(name), defValue);
		}

		public int GetInt(string name, int defValue)
		{
			return Value.GetIntValue(KeyOf(ref name).GetValue(name), defValue);
		}

		/// <summary>The names of the values kept in this key.</summary>
		public string[] GetValueNames()
		{
			return Key.GetValueNames();
		}

		/// <summary>The list kept in this key as the values "0", "1" ….</summary>
		public StringList GetStringList()
		{
			StringList list = new StringList();
			for (int i = 0; ; i++)
			{
				object v = Key.GetValue(i.ToString());
				if (v == null)
					return list;
				list.Add(v.ToString());
			}
		}

		/// <summary>Replaces the list (the numbered values); other values of the key stay.</summary>
		public void SetList(StringList list)
		{
			int n;
			foreach (string name in Key.GetValueNames())
				if (int.TryParse(name, out n))
					Key.DeleteValue(name);
			for (int i = 0; i < list.Count; i++)
				Key.SetValue(i.ToString(), list[i] ?? "");
			Key.Flush();
		}

		public void Dispose()
		{
			if (mKey != null)
				mKey.Close();
			mKey = null;
		}

		#region Windows shell

		static string smApplicationExecutable;

		/// <summary>The program that registered files open with; the running one when not set (an installer sets it).</summary>
		public static string ApplicationExecutable
		{
			get { return smApplicationExecutable; }
			set { smApplicationExecutable = value; }
		}

		/// <summary>Makes this program open files with the extension (for the current user).</summary>
		public static void RegisterFileExtension(string extension, string progId, string description)
		{
			Assembly entry = Assembly.GetEntryAssembly();
			string exe = smApplicationExecutable ?? (entry != null ? entry.Location : Process.GetCurrentProcess().MainModule.FileName);
			using (Win32.RegistryKey classes = Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
			{
				using (Win32.RegistryKey ext = classes.CreateSubKey("." + extension.TrimStart('.')))
					ext.SetValue("", progId);
				using (Win32.RegistryKey type = classes.CreateSubKey(progId))
				{
					type.SetValue("", description);
					using (Win32.RegistryKey icon = type.CreateSubKey("DefaultIcon"))
						icon.SetValue("", exe + ",0");
					using (Win32.RegistryKey command = type.CreateSubKey(@"shell\open\command"))
						command.SetValue("", "\"" + exe + "\" \"%1\"");
				}
			}
		}

		// The program path of a shell command line: "C:\x\y.exe" -a, or C:\x\y.exe -a.
		static string CommandPath(object command)
		{
			string s = (command as string ?? "").Trim();
			if (s.StartsWith("\""))
				return s.Substring(1, Math.Max(0, s.IndexOf('"', 1) - 1));
			int i = s.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
			return i >= 0 ? s.Substring(0, i + 4) : s;
		}

		/// <summary>The installed web browsers: program file to name.</summary>
		public static Dictionary<IUrl, string> GetBrowserMap()
		{
			Dictionary<IUrl, string> map = new Dictionary<IUrl, string>();
			foreach (Win32.RegistryKey root in new Win32.RegistryKey[] { Win32.Registry.LocalMachine, Win32.Registry.CurrentUser })
			{
				using (Win32.RegistryKey clients = root.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet"))
				{
					if (clients == null)
						continue;
					foreach (string name in clients.GetSubKeyNames())
					{
						using (Win32.RegistryKey browser = clients.OpenSubKey(name))
						using (Win32.RegistryKey command = clients.OpenSubKey(name + @"\shell\open\command"))
						{
							string path = command == null ? "" : CommandPath(command.GetValue(""));
							if (path.Length > 0)
								map[new Url(path)] = browser.GetValue("") as string ?? name;
						}
					}
				}
			}
			return map;
		}

		/// <summary>The programs that the shell offers to open files of the extension with: program file to name.</summary>
		public static Dictionary<IUrl, string> GetOpenWithMap(string extension)
		{
			Dictionary<IUrl, string> map = new Dictionary<IUrl, string>();
			string key = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\." + extension.TrimStart('.') + @"\OpenWithList";
			using (Win32.RegistryKey list = Win32.Registry.CurrentUser.OpenSubKey(key))
			{
				if (list == null)
					return map;
				foreach (string name in list.GetValueNames())
				{
					string exe = list.GetValue(name) as string;
					if (name == "MRUList" || string.IsNullOrEmpty(exe))
						continue;
					using (Win32.RegistryKey command = Win32.Registry.ClassesRoot.OpenSubKey(@"Applications\" + exe + @"\shell\open\command"))
					{
						if (command == null)
							continue;
						string path = CommandPath(command.GetValue(""));
						if (path.Length > 0)
							map[new Url(path)] = System.IO.Path.GetFileNameWithoutExtension(exe);
					}
				}
			}
			return map;
		}

		#endregion
	}
}
