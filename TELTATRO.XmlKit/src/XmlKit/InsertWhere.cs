namespace TELTATRO.XmlKit
{
	/// <summary>
	/// Where a node goes relative to a target. The names the views use for the same place share
	/// one value: before or after the target as its sibling, or in as its last child.
	/// </summary>
	public enum InsertWhere
	{
		None = 0,
		Unspecified = 0,
		Before = 1,
		BeforeSibling = 1,
		AsChildBeforeTarget = 1,
		After = 2,
		AfterSibling = 2,
		AfterTarget = 2,
		LastChild = 3,
		AppendUnder = 3,
		Inside = 3,
		Child = 3,
		AsChildAfterTarget = 3,
		Root = 4
	}
}
