namespace AccdbMerge.Scripting
{
	/// <summary>
	/// A plain class with no members; instances differ only by reference.
	/// </summary>
	public class ScriptError
	{
	}
}
