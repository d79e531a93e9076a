using System;
using System.Collections.Generic;
using MssqlMerge.Data;

internal partial class BatchExporter<T> : IDisposable, IColumnMapper<T>
{
    private ProjectSession _session;
    private ProjectTarget _target;
    private string _title;
    private ProjectOpenInfo _leftOpenInfo;
    private ProjectOpenInfo _rightOpenInfo;
    private string _tableName;
    private string _schemaName;
    /// <summary>
    /// Padding added to a column's width when laying out batch output.
    /// </summary>
    private const int WidthPadding = 5;
    /// <summary>
    /// Smallest width a column may take, even when its values are shorter.
    /// </summary>
    private const int MinWidth = 3;
    private static string _separator;
    private List<BatchColumnSpec> _columns;
    private int _rowCount;
    /// <summary>
    /// Hooks run before and after the export, kept in separate lists.
    /// </summary>
    private List<Action> _beforeActions;
    private List<Action> _afterActions;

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
    /// A narrow column takes the smallest width; any other is as wide as its header, plus the
    /// padding.
    /// </summary>
    public void AddColumn(string header, bool center, bool narrow, Func<T, object> getValue, Func<T, object> getExtra, Func<T, object> getStyle)
    {
        if (_columns == null)
            _columns = new List<BatchColumnSpec>();
        _columns.Add(new BatchColumnSpec
        {
            Name = header,
            Width = (narrow ? MinWidth : Math.Max(header?.Length ?? 0, MinWidth)) + WidthPadding,
            Formatters = new[] { getValue, getExtra, getStyle },
        });
    }

    public void AddRows(IList<T> rows, bool flag)
    {
        // Writing the rows out is not part of this class yet.
        throw new NotImplementedException("BatchExporter.AddRows: batch output is not written yet.");
    }

    public void AddRowsWithShell(IEnumerable<T> rows, bool flag, IShellActions shell, long count)
    {
        AddRows(new List<T>(rows), flag);
    }

    /// <summary>
    /// The exporter owns its session and its target.
    /// </summary>
    public void Dispose()
    {
        _target?.Dispose();
        _session?.Dispose();
    }

    /// <summary>
    /// A batch column adds a width and required/hidden flags to the name and formatters.
    /// </summary>
    private class BatchColumnSpec
    {
        private string _name;
        private int _width;
        private Func<T, object>[] _formatters;
        private bool _isRequired;
        private bool _isHidden;

        internal string Name { get; set; }
        internal int Width { get; set; }
        internal Func<T, object>[] Formatters { get; set; }
        internal bool IsRequired { get; set; }
        internal bool IsHidden { get; set; }
    }
}
