using System;
using System.Collections.Generic;
using MssqlMerge.Data;

internal partial class DelimitedExporter<T> : IDisposable, IColumnMapper<T>
{
    private ProjectSession _session;
    private ProjectSource _source;
    private string _title;
    private ProjectOpenInfo _leftOpenInfo;
    private ProjectOpenInfo _rightOpenInfo;
    private string _tableName;
    private string _schemaName;
    private static string _separator;
    private List<ColumnSpec> _columns;

    /// <summary>
    /// One exported column: its header name and the formatters that produce its cell values from a
    /// row of type T.
    /// </summary>
    private class ColumnSpec
    {
        private string _name;
        private Func<T, object>[] _formatters;

        internal string Name { get; set; }
        internal Func<T, object>[] Formatters { get; set; }
    }
}
