/*
 * Nests an OpenArg class without members inside the partial DiffProfileTab.
 */
namespace AccdbMerge.ViewModel
{
	public partial class DiffProfileTab
	{
		public class OpenArg
		{
		}
	}
}
