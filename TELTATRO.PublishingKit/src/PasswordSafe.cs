using System;
using System.Security.Cryptography;
using System.Text;
using TELTATRO.CoreKit;

namespace TELTATRO.PublishingKit
{
	/// <summary>
	/// The user's credentials for publishing destinations, kept in a registry folder. Passwords are
	/// encrypted for the current user (Windows data protection), never kept as plain text.
	/// </summary>
	public class PasswordSafe
	{
		private readonly Registry mFolder;
		private StringList mEntries = new StringList();

		public PasswordSafe(Registry folder)
		{
			mFolder = folder;
		}

		public void Load()
		{
			mEntries = mFolder.GetStringList();
		}

		public void Save()
		{
			mFolder.SetList(mEntries);
		}

		private static string Key(string host, string directory)
		{
			return (host ?? "") + "|" + (directory ?? "") + "|";
		}

		/// <summary>Keeps the credential for the host and folder, in place of any kept before.</summary>
		public void AddCredential(string host, string directory, string user, string password)
		{
			string key = Key(host, directory);
			mEntries.RemoveAll(entry => entry.StartsWith(key, StringComparison.Ordinal));
			byte[] secret = ProtectedData.Protect(Encoding.UTF8.GetBytes(password ?? ""), null, DataProtectionScope.CurrentUser);
			mEntries.Add(key + Convert.ToBase64String(Encoding.UTF8.GetBytes(user ?? "")) + "|" + Convert.ToBase64String(secret));
		}

		public bool TryGetCredential(string host, string directory, out string user, out string password)
		{
			string key = Key(host, directory);
			foreach (string entry in mEntries)
			{
				if (entry.StartsWith(key, StringComparison.Ordinal))
				{
					string[] parts = entry.Substring(key.Length).Split('|');
					user = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0]));
					password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(parts[1]), null, DataProtectionScope.CurrentUser));
					return true;
				}
			}
			user = null;
			password = null;
			return false;
		}
	}
}
