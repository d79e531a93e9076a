/*
 * Builds a grid of rows of T. Columns are added with a header and a value getter, optionally with
 * layout options, an extra value or a style. Rows are then added directly, or together with shell
 * actions and a row count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using AccdbMerge.Common;

interface IGridBuilder<T> : IDisposable
{
	void AddColumn(string header, System.Func<T, object> getValue);
	void AddColumn(string header, ColumnOptions options, System.Func<T, object> getValue);
	void AddColumn(string header, System.Func<T, object> getValue, System.Func<T, object> getExtra);
	void AddColumn(string header, ColumnOptions options, System.Func<T, object> getValue, System.Func<T, object> getExtra);
	void AddColumn(string header, bool center, bool narrow, System.Func<T, object> getValue, System.Func<T, object> getExtra, System.Func<T, object> getStyle);
	void AddRows(System.Collections.Generic.IList<T> rows, bool flag);
	void AddRowsWithShell(System.Collections.Generic.IEnumerable<T> rows, bool flag, IShellActions shell, long count);
}

static class TextBuffers
{
	class TextBuffer
	{
		System.Text.StringBuilder builder;
	}
}
