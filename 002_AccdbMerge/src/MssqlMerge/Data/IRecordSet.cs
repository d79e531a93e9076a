/*
 * Declares the IRecordSet interface, which has no members.
 */
namespace MssqlMerge.Data
{
    public interface IRecordSet
    {
    }
}
