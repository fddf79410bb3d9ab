using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// Interface strings by number: each part's S class passes its own type, whose assembly's
	/// "&lt;type&gt;.resources" (and satellite assemblies for other languages) hold them under
	/// their numbers. The given text is used where no resource has the number.
	/// </summary>
	public abstract class StringManager
	{
		static readonly Dictionary<Type, ResourceManager> smManagers = new Dictionary<Type, ResourceManager>();

		protected StringManager()
		{
		}

		// The type's resource manager, or null where its assembly has no such resources.
		static ResourceManager Manager(Type type)
		{
			lock (smManagers)
			{
				ResourceManager rm;
				if (!smManagers.TryGetValue(type, out rm))
				{
					if (Array.IndexOf(type.Assembly.GetManifestResourceNames(), type.FullName + ".resources") >= 0)
						rm = new ResourceManager(type);
					smManagers[type] = rm;
				}
				return rm;
			}
		}

		static string Lookup(Type type, int id, string s, CultureInfo culture)
		{
			ResourceManager rm = Manager(type);
			if (rm == null)
				return s;
			try
			{
				return rm.GetString(id.ToString(CultureInfo.InvariantCulture), culture) ?? s;
			}
			catch (MissingManifestResourceException)
			{
				return s;
			}
		}

		/// <summary>The string in the user interface language.</summary>
		public static string Get(Type type, int id, string s)
		{
			return Lookup(type, id, s, CultureInfo.CurrentUICulture);
		}

		/// <summary>The string in the first of the languages (culture names) that has it.</summary>
		public static string Get(StringList langs, Type type, int id, string s)
		{
			if (langs != null)
			{
				foreach (string lang in langs)
				{
					string found = Lookup(type, id, null, CultureInfo.GetCultureInfo(lang));
					if (found != null)
						return found;
				}
			}
			return Get(type, id, s);
		}

		/// <summary>The string in the source language (the neutral resources).</summary>
		public static string GetSL(Type type, int id, string s)
		{
			return Lookup(type, id, s, CultureInfo.InvariantCulture);
		}
	}
}
