/*
 * A FrameNode whose empty InitText means Init skips the Text assignment.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	public class GenericFrameNode : FrameNode
	{
		public GenericFrameNode()
		{

		}

		public override void Init1()
		{
			base.Init1();
		}

		public override void InitText()
		{
		}
	}

}
