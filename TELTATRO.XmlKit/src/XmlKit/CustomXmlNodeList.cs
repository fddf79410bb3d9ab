using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace TELTATRO.XmlKit
{
	/// <summary>An XmlNodeList that is filled by hand (a snapshot: later edits don't change it).</summary>
	public class CustomXmlNodeList : XmlNodeList
	{
		private List<XmlNode> mNodes = new List<XmlNode>();

		public override int Count
		{
			get { return mNodes.Count; }
		}

		public override XmlNode Item(int index)
		{
			return index >= 0 && index < mNodes.Count ? mNodes[index] : null;
		}

		public override IEnumerator GetEnumerator()
		{
			return mNodes.GetEnumerator();
		}

		public void Add(XmlNode node)
		{
			mNodes.Add(node);
		}

		public void Reverse()
		{
			mNodes.Reverse();
		}
	}
}
