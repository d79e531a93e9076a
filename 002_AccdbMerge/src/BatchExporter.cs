/*
 * Collects column definitions and writes rows of T as delimited text through WriteLines, which it
 * inherits from DelimitedExporterBase. AddColumn builds BatchColumnSpec entries, each with a
 * padded width and three formatter delegates. AddRows writes the visible columns, uses only the
 * first formatter of each, and adds the written count to a running row total. Columns must be
 * added before rows, because AddRows reads the column list as it stands at that moment. Dispose
 * releases the target first and then the writer.
 */
using System;
using System.Collections.Generic;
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
    private const int WidthPadding = 5;
    private const int MinWidth = 3;
    private static string _separator;
    private List<BatchColumnSpec> _columns;
    private int _rowCount;
    private List<Action> _beforeActions;
    private List<Action> _afterActions;

    /// <summary>
    /// Width is the header length, at least MinWidth, plus WidthPadding: header "Name" gives 4 + 5
    /// = 9. A narrow column is always 3 + 5 = 8, and a null header counts as length zero.
    /// </summary>
    public override void AddColumn(string header, bool center, bool narrow, Func<T, object> getValue,
        Func<T, object> getExtra, Func<T, object> getStyle) =>
        (_columns ??= new List<BatchColumnSpec>()).Add(new BatchColumnSpec
        {
            Name = header,
            Width = (narrow ? MinWidth : Math.Max(header?.Length ?? 0, MinWidth)) + WidthPadding,
            Formatters = new[] { getValue, getExtra, getStyle },
        });

    public override void AddRows(IList<T> rows, bool flag)
    {
        // With no columns added, the list is empty, so each row still produces an empty line.
        var columns = (_columns ?? new List<BatchColumnSpec>()).Where(x => !x.IsHidden).ToList();
        // Hidden columns are dropped from both the names and the values, which keeps headers and
        // fields aligned. _rowCount accumulates across calls and is never reset.
        _rowCount += WriteLines(columns.Select(x => x.Name), columns.Select(x => x.Formatters[0]), rows, flag, _separator);
    }

    public void Dispose()
    {
        _target?.Dispose();
        _writer?.Dispose();
    }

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

internal partial class BatchExporter<T> : DelimitedExporterBase<T>
{
}
