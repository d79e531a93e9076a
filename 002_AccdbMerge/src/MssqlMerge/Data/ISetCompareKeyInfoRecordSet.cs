namespace MssqlMerge.Data
{
    /// <summary>
    /// A record set whose key fields for matching rows (GarmeZo.Data.CompareKeyInfo) can be chosen,
    /// as the query key-fields dialog does.
    /// </summary>
    public interface ISetCompareKeyInfoRecordSet
    {
    }
}
