using System.Collections.Generic;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlConditionsKit
{
	/// <summary>
	/// Applies a condition tag expression "include[expr] exclude[expr]" to elements that carry
	/// their tags in a Conditions attribute ("Set.Tag,Set.Tag"). A tagged element is excluded when
	/// the exclude expression holds for its tags, or when there is an include expression and it
	/// doesn't. Untagged elements always stay.
	/// </summary>
	public class ConditionApplyer
	{
		const string ConditionsAttribute = "Conditions";

		private Node mInclude;
		private Node mExclude;

		public ConditionApplyer(string expression)
		{
			string include = "";
			string exclude = "";
			GetExpressions(expression, ref include, ref exclude);
			mInclude = ParseExpression(include);
			mExclude = ParseExpression(exclude);
		}

		static Node ParseExpression(string expression)
		{
			using (Parser parser = Parser.Create(expression))
				return parser.Parse();
		}

		/// <summary>
		/// The bracketed parts of "include[…] exclude[…]"; an expression without either keyword is
		/// all include. A missing part is "".
		/// </summary>
		public static void GetExpressions(string expression, ref string include, ref string exclude)
		{
			expression = expression ?? "";
			string inc = Bracketed(expression, "include[");
			string exc = Bracketed(expression, "exclude[");
			if (inc == null && exc == null)
				inc = expression.Trim();
			include = inc ?? "";
			exclude = exc ?? "";
		}

		static string Bracketed(string expression, string keyword)
		{
			int start = expression.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase);
			if (start < 0)
				return null;
			start += keyword.Length;
			int end = expression.IndexOf(']', start);
			return (end < 0 ? expression.Substring(start) : expression.Substring(start, end - start)).Trim();
		}

		static StringList GetConditions(XmlNode node)
		{
			StringList tags = new StringList();
			foreach (string tag in XmlNodeWrapper.GetAttributeString(node, ConditionsAttribute, "").Split(','))
				if (tag.Trim() != "")
					tags.Add(tag.Trim());
			return tags;
		}

		/// <summary>Whether the expression leaves the element out.</summary>
		public bool Exclude(XmlNode node)
		{
			StringList tags = GetConditions(node);
			if (tags.Count == 0)
				return false;
			if (mExclude != null && mExclude.Evaluate(tags))
				return true;
			return mInclude != null && !mInclude.Evaluate(tags);
		}

		/// <summary>Removes the excluded elements (with everything in them) from the document.</summary>
		public void ApplyConditions(XmlDocument doc)
		{
			Apply(doc.DocumentElement);
		}

		void Apply(XmlNode node)
		{
			List<XmlNode> children = new List<XmlNode>();
			foreach (XmlNode child in node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element)
					children.Add(child);
			foreach (XmlNode child in children)
			{
				if (Exclude(child))
					node.RemoveChild(child);
				else
					Apply(child);
			}
		}
	}
}
