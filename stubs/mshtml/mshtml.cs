// Stand-in for mshtml, the interop assembly of Internet Explorer's document object model, with the
// members that 027 (InternetExplorer.cs) uses. Internet Explorer can't be had here. The interfaces
// are plain .NET interfaces, not COM imports, so no browser object ever casts to them and the
// recorder finds no page; IHTMLDocument keeps its real interface id, which 027 asks for.
using System.Runtime.InteropServices;

namespace mshtml
{
	[Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
	public interface IHTMLDocument
	{
	}

	public interface IHTMLDocument2 : IHTMLDocument
	{
		IHTMLElement activeElement { get; }
		IHTMLElement body { get; }
	}

	public interface IHTMLDocument3
	{
		IHTMLElement documentElement { get; }
	}

	public interface IHTMLElement
	{
		string tagName { get; }
		string innerText { get; }
		int offsetLeft { get; }
		int offsetTop { get; }
		int offsetWidth { get; }
		int offsetHeight { get; }
		IHTMLElement offsetParent { get; }
		object getAttribute(string strAttributeName, int lFlags);
	}

	public interface IHTMLElement2
	{
		int clientLeft { get; }
		int clientTop { get; }
		int scrollLeft { get; }
		int scrollTop { get; }
	}
}
