namespace AccdbMerge.ViewModel
{
	public partial class DiffProfileTab
	{
		/// <summary>
		/// Open argument for the diff profile tab.
		/// </summary>
		public class OpenArg
		{
		}
	}
}
