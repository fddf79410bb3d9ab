using System;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A split container that, with AutoChangeLayout, puts its panels side by side when it is wider
	/// than tall and one above the other otherwise.
	/// </summary>
	public class CustomSplitContainer : SplitContainer
	{
		private bool mAutoChangeLayout = true;

		public bool AutoChangeLayout
		{
			get { return mAutoChangeLayout; }
			set { mAutoChangeLayout = value; }
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (mAutoChangeLayout && Width > 0 && Height > 0)
			{
				Orientation o = Width > Height ? Orientation.Vertical : Orientation.Horizontal;
				if (o != Orientation)
					Orientation = o;
			}
		}
	}
}
