/*
 * Turns a condition expression into a tree of nodes and evaluates it against an element's tag
 * list. The Parser constructor splits the text into tokens, and Parse builds the tree by recursive
 * descent (ParseOr calls ParseAnd, which calls ParseNot), keeping it as RootNode. Evaluate walks
 * that tree, and tag nodes match names case-insensitively. ToString rebuilds the text, adding
 * parentheses only where precedence needs them. Parse must run before Dispose, which empties the
 * token list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TELTATRO.XmlConditionsKit
{
	/// <summary>A word of a condition expression: a tag name, an operator or a parenthesis.</summary>
	public class Token
	{
		private string mText;

		public Token(string text)
		{
			mText = text;
		}

		public string Text
		{
			get { return mText; }
			// Nodes read Text on every Evaluate and ToString, so setting it changes an already
			// parsed tree; a BinaryOperatorNode whose text turns from "and" to "or" then evaluates
			// as or.
			set { mText = value; }
		}
	}

	/// <summary>A node of a parsed condition expression; Evaluate tells whether a tag list satisfies it.</summary>
	public abstract class Node
	{
		private Token mToken;

		protected Node(Token token)
		{
			mToken = token;
		}

		public Token Token
		{
			get { return mToken; }
		}

		// or 1, and 2, not and tags 3: a child of lower precedence is written in parentheses.
		internal abstract int Precedence { get; }

		public abstract bool Evaluate(ICollection<string> tags);

		internal string ToString(int parentPrecedence)
		{
			string s = ToString();
			// Example: an or node (1) under an and node (2) prints as "(a | b)"; a tag node (3)
			// never gets parentheses.
			return Precedence < parentPrecedence ? "(" + s + ")" : s;
		}
	}

	public class TagReferenceNode : Node
	{
		public TagReferenceNode(Token token) : base(token)
		{
		}

		internal override int Precedence
		{
			get { return 3; }
		}

		public override bool Evaluate(ICollection<string> tags)
		{
			// An empty tag list matches no tag, so a bare tag evaluates false for it.
			foreach (string tag in tags)
				if (string.Equals(tag, Token.Text, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		public override string ToString()
		{
			return Token.Text;
		}
	}

	public abstract class UnaryOperatorNode : Node
	{
		private Node mOperand;

		protected UnaryOperatorNode(Token token, Node operand) : base(token)
		{
			mOperand = operand;
		}

		public Node Operand
		{
			get { return mOperand; }
		}

		internal override int Precedence
		{
			get { return 3; }
		}
	}

	public class NotUnaryOperatorNode : UnaryOperatorNode
	{
		public NotUnaryOperatorNode(Token token, Node operand) : base(token, operand)
		{
		}

		public override bool Evaluate(ICollection<string> tags)
		{
			return !Operand.Evaluate(tags);
		}

		public override string ToString()
		{
			return Token.Text + " " + Operand.ToString(Precedence);
		}
	}

	/// <summary>"and" or "or" (also written &amp; and |).</summary>
	public class BinaryOperatorNode : Node
	{
		private Node mOperand1;
		private Node mOperand2;

		public BinaryOperatorNode(Token token, Node operand1, Node operand2) : base(token)
		{
			mOperand1 = operand1;
			mOperand2 = operand2;
		}

		public Node Operand1
		{
			get { return mOperand1; }
		}

		public Node Operand2
		{
			get { return mOperand2; }
		}

		internal bool IsAnd
		{
			get { return Parser.IsAnd(Token.Text); }
		}

		internal override int Precedence
		{
			get { return IsAnd ? 2 : 1; }
		}

		public override bool Evaluate(ICollection<string> tags)
		{
			// && and || stop early, so Operand2 is not evaluated once Operand1 decides the result.
			return IsAnd ? mOperand1.Evaluate(tags) && mOperand2.Evaluate(tags) : mOperand1.Evaluate(tags) || mOperand2.Evaluate(tags);
		}

		public override string ToString()
		{
			// The right side gets Precedence + 1 because the parser groups equal operators from
			// the left. A right child with the same operator can only come from parentheses, so "a
			// | (b | c)" keeps them.
			return mOperand1.ToString(Precedence) + " " + Token.Text + " " + mOperand2.ToString(Precedence + 1);
		}
	}

	/// <summary>
	/// Parses a condition expression: tag names (Set.Tag) joined by "or"/"|", "and"/"&amp;",
	/// "not"/"!" and parentheses; and binds tighter than or.
	/// </summary>
	public class Parser : IDisposable
	{
		private List<Token> mTokens = new List<Token>();
		private int mPos;
		private Node mRootNode;

		Parser(string expression)
		{
			StringBuilder word = new StringBuilder();
			foreach (char c in expression ?? "")
			{
				// Only whitespace and these five characters break words. "a&b" gives three tokens
				// and "Set.Tag" stays one, but "and", "or" and "not" need spaces around them.
				if (char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '!' || c == '&' || c == '|')
				{
					Flush(word);
					if (!char.IsWhiteSpace(c))
						mTokens.Add(new Token(c.ToString()));
				}
				else
					word.Append(c);
			}
			Flush(word);
		}

		void Flush(StringBuilder word)
		{
			if (word.Length > 0)
				mTokens.Add(new Token(word.ToString()));
			word.Length = 0;
		}

		public static Parser Create(string expression)
		{
			return new Parser(expression);
		}

		/// <summary>The parsed expression; null for an empty one.</summary>
		public Node RootNode
		{
			get { return mRootNode; }
		}

		internal static bool IsAnd(string s)
		{
			return s == "&" || string.Equals(s, "and", StringComparison.OrdinalIgnoreCase);
		}

		static bool IsOr(string s)
		{
			return s == "|" || string.Equals(s, "or", StringComparison.OrdinalIgnoreCase);
		}

		static bool IsNot(string s)
		{
			return s == "!" || string.Equals(s, "not", StringComparison.OrdinalIgnoreCase);
		}

		Token Peek
		{
			get { return mPos < mTokens.Count ? mTokens[mPos] : null; }
		}

		public Node Parse()
		{
			mPos = 0;
			// An empty or all-whitespace expression gives a null root, which ConditionApplyer
			// treats as no condition.
			mRootNode = mTokens.Count == 0 ? null : ParseOr();
			// Leftover tokens mean two operands without an operator between them, as in "a b", or
			// a stray ")".
			if (Peek != null)
				throw new FormatException("Unexpected '" + Peek.Text + "' in condition expression");
			return mRootNode;
		}

		Node ParseOr()
		{
			Node node = ParseAnd();
			while (Peek != null && IsOr(Peek.Text))
			{
				Token op = mTokens[mPos++];
				// The loop groups from the left: "a | b | c" becomes or(or(a, b), c).
				node = new BinaryOperatorNode(op, node, ParseAnd());
			}
			return node;
		}

		Node ParseAnd()
		{
			Node node = ParseNot();
			while (Peek != null && IsAnd(Peek.Text))
			{
				Token op = mTokens[mPos++];
				node = new BinaryOperatorNode(op, node, ParseNot());
			}
			return node;
		}

		Node ParseNot()
		{
			Token token = Peek;
			if (token == null)
				throw new FormatException("Condition expression ends too early");
			mPos++;
			if (IsNot(token.Text))
				return new NotUnaryOperatorNode(token, ParseNot());
			if (token.Text == "(")
			{
				Node node = ParseOr();
				if (Peek == null || Peek.Text != ")")
					throw new FormatException("Missing ')' in condition expression");
				mPos++;
				return node;
			}
			// An operator word in operand position fails here, so no tag can be named and, or or
			// not, in any letter case.
			if (token.Text == ")" || IsAnd(token.Text) || IsOr(token.Text))
				throw new FormatException("Unexpected '" + token.Text + "' in condition expression");
			return new TagReferenceNode(token);
		}

		public void Dispose()
		{
			// Parse afterwards finds no tokens and returns null.
			mTokens.Clear();
		}
	}
}
