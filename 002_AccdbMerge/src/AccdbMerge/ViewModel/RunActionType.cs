/*
 * Two kinds of run: Compare and Scripting.
 */
namespace AccdbMerge.ViewModel
{
    public enum RunActionType
    {
        Compare,
        Scripting,
    }
}
