using System;
using System.Collections.Generic;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>An entry of a dialog list: the value the control stands for and the label it shows.</summary>
	public class DialogItem
	{
		private object mValue;
		private string mLabel;

		public DialogItem()
		{
		}

		public DialogItem(object value)
			: this(value, TELTATRO.CoreKit.Value.GetStringValue(value, ""))
		{
		}

		public DialogItem(object value, string label)
		{
			mValue = value;
			mLabel = label;
		}

		public object Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public string Label
		{
			get { return mLabel; }
			set { mLabel = value; }
		}

		/// <summary>True when the value's text starts with the prefix (effect lists match "Fade" in "Fade(2)").</summary>
		public bool StartsWith(string prefix)
		{
			string s = TELTATRO.CoreKit.Value.GetStringValue(mValue, null);
			return s != null && prefix != null && s.StartsWith(prefix);
		}

		public override string ToString()
		{
			return mLabel ?? "";
		}
	}

	/// <summary>The entries of a dialog list or of a command's drop-down list.</summary>
	public class DialogItemList : List<DialogItem>
	{
		public DialogItemList()
		{
		}

		/// <summary>Starts with the "(default)" and "(as is)" entries when asked for.</summary>
		public DialogItemList(bool includeDefault, bool includeAsIs)
		{
			if (includeDefault)
				Add(Dialog.DefaultValueString, SharedStrings.DefaultValue);
			if (includeAsIs)
				Add(MultiplePropertyValue.Shared, MultiplePropertyValue.Shared.ToString());
		}

		public DialogItem Add(object value, string label)
		{
			DialogItem item = new DialogItem(value, label);
			Add(item);
			return item;
		}
	}
}
