/*
 * Builds the object element with the Flash class id and a download codebase, plus movie, quality
 * and bgcolor params, and nests an embed element inside it carrying the same movie, size and
 * settings. The element is returned without being inserted, so the caller places it.
 */
using System.Xml;

namespace TELTATRO.SwfKit
{
	/// <summary>
	/// The markup that plays a Flash movie in a web page: an object element for Internet Explorer
	/// with an embed element inside for the other browsers.
	/// </summary>
	public static class FlashPlayerTag
	{
		public static XmlNode CreateFlashPlayer(XmlDocument document, string movie, int width, int height)
		{
			// The new elements take the root element's namespace so they match it, for example
			// XHTML. A document with no root gives the empty namespace.
			string ns = document.DocumentElement == null ? "" : document.DocumentElement.NamespaceURI;
			XmlElement player = document.CreateElement("object", ns);
			player.SetAttribute("classid", "clsid:D27CDB6E-AE6D-11cf-96B8-444553540000");
			player.SetAttribute("codebase", "http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab");
			player.SetAttribute("width", width.ToString());
			player.SetAttribute("height", height.ToString());
			foreach (string[] pair in new string[][] { new string[] { "movie", movie }, new string[] { "quality", "high" }, new string[] { "bgcolor", "#ffffff" } })
			{
				XmlElement param = document.CreateElement("param", ns);
				param.SetAttribute("name", pair[0]);
				param.SetAttribute("value", pair[1]);
				player.AppendChild(param);
			}
			// The embed element repeats the param values as attributes, so both forms carry the
			// same movie, size and colour.
			XmlElement embed = document.CreateElement("embed", ns);
			embed.SetAttribute("src", movie);
			embed.SetAttribute("quality", "high");
			embed.SetAttribute("bgcolor", "#ffffff");
			embed.SetAttribute("width", width.ToString());
			embed.SetAttribute("height", height.ToString());
			embed.SetAttribute("type", "application/x-shockwave-flash");
			embed.SetAttribute("pluginspage", "http://www.adobe.com/go/getflashplayer");
			player.AppendChild(embed);
			return player;
		}
	}
}
