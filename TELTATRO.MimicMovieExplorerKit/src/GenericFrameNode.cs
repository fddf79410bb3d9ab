/*
 * Frame node whose InitText is empty, so Init leaves Text unchanged instead of copying EditName.
 */
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieExplorerKit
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
