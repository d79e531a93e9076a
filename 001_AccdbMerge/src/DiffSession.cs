global using DiffItem = DiffSession.DiffItem;

/// <summary>
/// One comparison of two sides; its items are the differences found.
/// </summary>
public class DiffSession
{
	/// <summary>
	/// One difference between the sides; also reached as DiffItem.
	/// </summary>
	public class DiffItem
	{
	}
}
