/*
 * An interface with no members, so implementing it requires nothing.
 */
namespace AccdbMerge.Common
{
    public interface IRecentSingle
    {
    }
}
