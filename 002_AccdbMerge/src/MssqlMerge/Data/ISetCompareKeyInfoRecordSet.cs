/*
 * Declares the ISetCompareKeyInfoRecordSet interface, which has no members.
 */
namespace MssqlMerge.Data
{
    public interface ISetCompareKeyInfoRecordSet
    {
    }
}
