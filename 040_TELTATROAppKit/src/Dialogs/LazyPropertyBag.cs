using System;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A property bag over a holder (a selection, an editor, a file): a value is read from the
	/// holder the first time it is asked for, then kept. Setting a value keeps it in the bag only;
	/// the dialog's accepted changes reach the holder through an operation.
	/// </summary>
	public class LazyPropertyBag : PropertyBag
	{
		private IPropertyHolder mHolder;

		public LazyPropertyBag(IPropertyHolder holder)
		{
			mHolder = holder;
		}

		public LazyPropertyBag(IPropertyHolder holder, char delimiter)
			: base(delimiter)
		{
			mHolder = holder;
		}

		public IPropertyHolder Holder
		{
			get { return mHolder; }
		}

		public override object this[PropertyPath path]
		{
			get
			{
				if (!Contains(path) && mHolder != null)
					base[path] = mHolder.TryGetProperty(path, null);
				return base[path];
			}
			set { base[path] = value; }
		}
	}
}
