/*
 * Holds filter and order clauses and a schema used to find a table. FindTableName wraps
 * INFORMATION_SCHEMA.TABLES in a subquery named c with nspname and relname columns. It passes the
 * schema as a parameter, appends the clauses as SQL text and opens the connection if needed. It
 * returns the first row as schema.name, or null when no row comes back.
 */
using System.Collections.Generic;

namespace AccdbMerge.ViewModel
{
    public class ConnectionInfo
    {
        public string WhereClause { get; set; }

        public string OrderByClause { get; set; }

        /// <summary>The schema of the diffed object; null finds the name in any schema.</summary>
        public string Schema { get; set; }

        /// <summary>
        /// The clauses name the catalog's tables as "c" (relname, nspname); they run on INFORMATION_SCHEMA.TABLES.
        /// </summary>
        internal string FindTableName(System.Data.Common.DbConnection connection)
        {
            string sql = "SELECT c.[nspname], c.[relname] FROM (SELECT t.[TABLE_SCHEMA] AS [nspname],"
                + " t.[TABLE_NAME] AS [relname] FROM [INFORMATION_SCHEMA].[TABLES] t) c";
            // With a schema, the WHERE clause is ANDed inside parentheses, so an OR in it stays
            // within the schema test: "c.relname LIKE 'A%'" gives WHERE c.[nspname] = @schema AND
            // (c.relname LIKE 'A%').
            if (Schema != null)
                sql += " WHERE c.[nspname] = @schema"
                    + (string.IsNullOrWhiteSpace(WhereClause) ? string.Empty : " AND (" + WhereClause + ")");
            else if (!string.IsNullOrWhiteSpace(WhereClause))
                sql += " WHERE " + WhereClause;
            if (!string.IsNullOrWhiteSpace(OrderByClause))
                sql += " ORDER BY " + OrderByClause;
            // A connection that is already open is reused; one opened here is still open when the
            // method returns.
            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (Schema != null)
                    DataTableRecordSet.AddParameters(command, new Dictionary<string, object> { ["@schema"] = Schema });
                using (var reader = command.ExecuteReader())
                {
                    // Only the first row counts; without ORDER BY, which row comes first is up to
                    // the server.
                    if (!reader.Read())
                        return null;
                    // The two parts are joined with a dot and no brackets: dbo and Orders give
                    // "dbo.Orders".
                    return reader.GetString(0) + "." + reader.GetString(1);
                }
            }
        }
    }
}
