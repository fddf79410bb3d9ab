/*
 * A FrameNode subclass with no state of its own; Init1 defers to the base class.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;
	using XmlKit = TELTATRO.XmlKit;
    using ProjectKit = TELTATRO.MimicProjectKit;

	public class GenericFrameNode : FrameNode
	{
		public GenericFrameNode()
		{
		}

		public override void Init1()
		{
			base.Init1();
		}

		/// <summary>
		/// The body is empty, so this node runs no text setup of its own.
		/// </summary>
		public override void InitText()
		{
		}
	}
}
