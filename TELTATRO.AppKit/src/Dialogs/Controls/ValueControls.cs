using System;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.AppKit
{
	/// <summary>Raised by a value control when the user changed its value.</summary>
	public delegate void ValueEventHandler(object sender, EventArgs e);
}

namespace TELTATRO.DataKit
{
	/// <summary>A control with one value, which a dialog binds like its standard controls.</summary>
	public interface IValueControl
	{
		object Value { get; set; }
		event ValueEventHandler ValueChanged;
	}
}
