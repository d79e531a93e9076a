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

    public void AddColumn(string header, Func<T, object> getValue)
    {
        AddColumn(header, false, false, getValue, null, null);
    }

    public void AddColumn(string header, ColumnOptions options, Func<T, object> getValue)
    {
        AddColumn(header, (options & ColumnOptions.Center) != 0, (options & ColumnOptions.Narrow) != 0, getValue, null, null);
    }

    public void AddColumn(string header, Func<T, object> getValue, Func<T, object> getExtra)
    {
        AddColumn(header, false, false, getValue, getExtra, null);
    }

    public void AddColumn(string header, ColumnOptions options, Func<T, object> getValue, Func<T, object> getExtra)
    {
        AddColumn(header, (options & ColumnOptions.Center) != 0, (options & ColumnOptions.Narrow) != 0, getValue, getExtra, null);
    }

    /// <summary>
    /// Delimited text has no layout, so center and narrow are not kept.
    /// </summary>
    public void AddColumn(string header, bool center, bool narrow, Func<T, object> getValue, Func<T, object> getExtra, Func<T, object> getStyle)
    {
        if (_columns == null)
            _columns = new List<ColumnSpec>();
        _columns.Add(new ColumnSpec
        {
            Name = header,
            Formatters = new[] { getValue, getExtra, getStyle },
        });
    }

    public void AddRows(IList<T> rows, bool flag)
    {
        // Writing the rows out is not part of this class yet.
        throw new NotImplementedException("DelimitedExporter.AddRows: delimited output is not written yet.");
    }

    public void AddRowsWithShell(IEnumerable<T> rows, bool flag, IShellActions shell, long count)
    {
        AddRows(new List<T>(rows), flag);
    }

    /// <summary>
    /// The exporter owns its session.
    /// </summary>
    public void Dispose()
    {
        _session?.Dispose();
    }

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
