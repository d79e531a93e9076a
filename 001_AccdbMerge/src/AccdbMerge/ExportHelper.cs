/*
 * A static class with no members, so nothing can be called on it.
 */
namespace AccdbMerge
{
	public static class ExportHelper
	{
	}
}
