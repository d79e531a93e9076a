using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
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

    internal DelimitedExporter(TextWriter writer, string separator = null)
    {
        _writer = writer;
        _separator = separator ?? DelimitedText.DefaultSeparator;
    }

    /// <summary>
    /// Delimited text has no layout, so center and narrow are not kept.
    /// </summary>
    public override void AddColumn(string header, bool center, bool narrow, Func<T, object> getValue,
        Func<T, object> getExtra, Func<T, object> getStyle)
    {
        if (_columns == null)
            _columns = new List<ColumnSpec>();
        _columns.Add(new ColumnSpec
        {
            Name = header,
            Formatters = new[] { getValue, getExtra, getStyle },
        });
    }

    public override void AddRows(IList<T> rows, bool flag)
    {
        var columns = _columns ?? new List<ColumnSpec>();
        WriteLines(columns.Select(x => x.Name), columns.Select(x => x.Formatters[0]), rows, flag, _separator);
    }

    public void Dispose()
    {
        _writer?.Dispose();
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

internal partial class DelimitedExporter<T> : DelimitedExporterBase<T>
{
}

/// <summary>
/// What the delimited exporters share: the short AddColumn overloads and the writing of lines to
/// a text writer (a comma between fields unless another separator is given).
/// </summary>
internal abstract class DelimitedExporterBase<T>
{
    protected TextWriter _writer;

    public void AddColumn(string header, Func<T, object> getValue)
    {
        AddColumn(header, false, false, getValue, null, null);
    }

    public void AddColumn(string header, ColumnOptions options, Func<T, object> getValue) { }

    public void AddColumn(string header, Func<T, object> getValue, Func<T, object> getExtra) { }

    public void AddColumn(string header, ColumnOptions options, Func<T, object> getValue, Func<T, object> getExtra) { }

    public abstract void AddColumn(string header, bool center, bool narrow, Func<T, object> getValue,
        Func<T, object> getExtra, Func<T, object> getStyle);

    public abstract void AddRows(IList<T> rows, bool flag);

    public void AddRowsWithShell(IEnumerable<T> rows, bool flag, IShellActions shell, long count) { }

    /// <summary>
    /// With flag the line of headers first, then a line per row of each column's value; returns
    /// the number of rows written.
    /// </summary>
    protected int WriteLines(IEnumerable<string> names, IEnumerable<Func<T, object>> values, IList<T> rows,
        bool flag, string separator)
    {
        if (flag)
            _writer.WriteLine(DelimitedText.Line(names, separator));
        foreach (var row in rows)
            _writer.WriteLine(DelimitedText.Line(values.Select(x => x?.Invoke(row)), separator));
        _writer.Flush();
        return rows.Count;
    }
}

internal static class DelimitedText
{
    internal const string DefaultSeparator = ",";

    /// <summary>A table to a CSV file: a line of column captions, then a line per row.</summary>
    internal static void WriteFile(string path, DataTable table)
    {
        using (var exporter = new DelimitedExporter<DataRow>(new StreamWriter(path)))
        {
            foreach (DataColumn column in table.Columns)
                exporter.AddColumn(column.Caption, r => r[column]);
            exporter.AddRows(table.Rows.Cast<DataRow>().ToList(), true);
        }
    }

    internal static string Line(IEnumerable<object> values, string separator)
    {
        return string.Join(separator, values.Select(x => Field(x, separator)));
    }

    /// <summary>
    /// A field holding the separator, a quote or a line break is put in quotes, its quotes doubled.
    /// </summary>
    internal static string Field(object value, string separator)
    {
        string text;
        if (value == null || value is DBNull)
            text = string.Empty;
        else if (value is DateTime date)
            text = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        else
            text = Convert.ToString(value, CultureInfo.InvariantCulture);
        if (text.Contains(separator) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        return text;
    }
}
