/*
 * Two tables can be compared exactly when neither side is null.
 */
namespace MssqlMerge.Data
{
    public static class Compare
    {
        public static bool CanCompareTables(Table left, Table right)
        {
            return left != null && right != null;
        }
    }
}
