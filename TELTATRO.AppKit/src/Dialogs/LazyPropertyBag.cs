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
		private PropertyBag mInherited;

		public LazyPropertyBag(IPropertyHolder holder)
		{
			mHolder = holder;
		}

		public LazyPropertyBag(IPropertyHolder holder, char delimiter)
			: base(delimiter)
		{
			mHolder = holder;
		}

		/// <summary>Values the holder doesn't have come from the inherited bag (a target's from its collection's).</summary>
		public LazyPropertyBag(PropertyBag inherited, IPropertyHolder holder)
			: base(inherited != null ? inherited.Delimiter : '/')
		{
			mInherited = inherited;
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
				if (!Contains(path) && (mHolder != null || mInherited != null))
				{
					object v = mHolder != null ? mHolder.TryGetProperty(path, null) : null;
					base[path] = v ?? (mInherited != null ? mInherited[path] : null);
				}
				return base[path];
			}
			set { base[path] = value; }
		}
	}
}
