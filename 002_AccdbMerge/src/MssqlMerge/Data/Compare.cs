namespace MssqlMerge.Data
{
    /// <summary>
    /// Checks made before two project items are compared.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// Two tables can be compared when both sides have one.
        /// </summary>
        public static bool CanCompareTables(Table left, Table right)
        {
            return left != null && right != null;
        }
    }
}
