using System.Drawing;
using TELTATRO.CoreKit;

namespace TELTATRO
{
	// In the bare TELTATRO namespace: its implementers (005, 017) share no other namespace.
	/// <summary>The condition tags ("Set.Tag") a document offers, and how they are shown.</summary>
	public interface IConditionTagProvider
	{
		StringList GetConditionTags();
		Color GetConditionTagBackgroundColor(string longname);
		bool GetConditionTagDefaultState(string longname);
	}
}
