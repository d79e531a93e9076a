global using DiffItem = DiffSession.DiffItem;

public class DiffSession
{
	/// <summary>
	/// One difference between the sides; also reached as DiffItem.
	/// </summary>
	public class DiffItem
	{
	}
}
