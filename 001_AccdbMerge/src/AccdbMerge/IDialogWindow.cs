/*
 * An interface with no members, so any class may implement it.
 */
namespace AccdbMerge
{
	public interface IDialogWindow
	{
	}
}
