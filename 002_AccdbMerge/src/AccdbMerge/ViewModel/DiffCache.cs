/*
 * Declares DiffCache as a public class with no members.
 */
namespace AccdbMerge.ViewModel
{
    public class DiffCache
    {
    }
}
