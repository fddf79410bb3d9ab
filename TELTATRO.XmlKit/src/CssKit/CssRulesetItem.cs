using System;
using System.Collections.Generic;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CssKit
{
	/// <summary>The declarations of a CSS rule, here those of an element's style attribute.</summary>
	public static class CssRulesetItem
	{
		/// <summary>
		/// Sets (or, for null, removes) one declaration of the element's style attribute. Numbers
		/// are lengths in pixels.
		/// </summary>
		public static void SetStyleProperty(XmlNode node, string name, object value)
		{
			List<KeyValuePair<string, string>> declarations = new List<KeyValuePair<string, string>>();
			foreach (string declaration in XmlNodeWrapper.GetAttributeString(node, "style", "").Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon > 0 && declaration.Substring(0, colon).Trim() != name)
					declarations.Add(new KeyValuePair<string, string>(declaration.Substring(0, colon).Trim(), declaration.Substring(colon + 1).Trim()));
			}
			if (value != null)
			{
				string text = XmlNodeWrapper.ToAttributeString(value);
				if (value is int || value is float || value is double)
					text += "px";
				declarations.Add(new KeyValuePair<string, string>(name, text));
			}
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, string> d in declarations)
				parts.Add(d.Key + ": " + d.Value);
			XmlNodeWrapper.SetAttributeString(node, "style", parts.Count == 0 ? null : string.Join("; ", parts.ToArray()));
		}

		/// <summary>The url as a CSS url() value.</summary>
		public static string ToCssUrl(this IUrl url)
		{
			return "url('" + url.ToString().Replace('\\', '/') + "')";
		}
	}
}
