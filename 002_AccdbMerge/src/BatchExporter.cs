using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    private TextWriter _writer;

    /// <summary>
    /// Rows of the batch go to the writer as delimited text, fields separated by the separator
    /// (a comma unless given).
    /// </summary>
    internal BatchExporter(TextWriter writer, string separator = null)
    {
        _writer = writer;
        _separator = separator ?? DelimitedText.DefaultSeparator;
    }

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

    /// <summary>
    /// Runs the before hooks, writes a line per row (hidden columns left out), with flag the line
    /// of column headers first, then runs the after hooks.
    /// </summary>
    public void AddRows(IList<T> rows, bool flag)
    {
        _beforeActions?.ForEach(x => x());
        var columns = (_columns ?? new List<BatchColumnSpec>()).Where(x => !x.IsHidden).ToList();
        if (flag)
            _writer.WriteLine(DelimitedText.Line(columns.Select(x => (object)x.Name), _separator));
        foreach (var row in rows)
        {
            _writer.WriteLine(DelimitedText.Line(columns.Select(x => x.Formatters[0]?.Invoke(row)), _separator));
            _rowCount++;
        }
        _writer.Flush();
        _afterActions?.ForEach(x => x());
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
        _writer?.Dispose();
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
