namespace TELTATRO
{
	// In the bare TELTATRO namespace: its implementers (005, 017) share no other namespace.
	/// <summary>Answers the variables that are computed rather than stored (System.FrameCount …).</summary>
	public interface IVariableSource
	{
		string GetVariableValue(string longname);
		string LookupVariable(string set, string name);
	}
}
