/*
 * Event data that carries a single palette node, settable after construction.
 */
using System;

namespace TELTATRO.CapturePaletteViewerKit
{
	public class PaletteViewEventArgs : EventArgs
	{
		private ShapeNode mNode;
		
		public ShapeNode Node
		{
			get {return mNode;}
			set {mNode = value;}
		}

		public PaletteViewEventArgs() 
		{
		}
	}
}
