namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Row restriction for one side of a data diff: the condition of the rows read and their
    /// order, as SQL fragments.
    /// </summary>
    public class ConnectionInfo
    {
        public string WhereClause { get; set; }

        public string OrderByClause { get; set; }

        /// <summary>
        /// The table the restriction names. The clauses are written against the catalog's tables
        /// as "c" with the columns relname (table name) and nspname (schema name), so they run on
        /// INFORMATION_SCHEMA.TABLES seen under those names. Gives the first table found as
        /// "schema.name", or null when none matches.
        /// </summary>
        internal string FindTableName(System.Data.Common.DbConnection connection)
        {
            string sql = "SELECT c.[nspname], c.[relname] FROM (SELECT t.[TABLE_SCHEMA] AS [nspname], t.[TABLE_NAME] AS [relname] FROM [INFORMATION_SCHEMA].[TABLES] t) c";
            if (!string.IsNullOrWhiteSpace(WhereClause))
                sql += " WHERE " + WhereClause;
            if (!string.IsNullOrWhiteSpace(OrderByClause))
                sql += " ORDER BY " + OrderByClause;
            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    return reader.GetString(0) + "." + reader.GetString(1);
                }
            }
        }
    }
}
