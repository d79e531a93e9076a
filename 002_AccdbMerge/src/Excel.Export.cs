/*
 * Writes DataTables to an .xlsx workbook through LargeXlsx, one worksheet per table. Export
 * creates a ProjectTarget, whose Open makes the file stream and XlsxWriter, and then calls
 * AddSheet for each pair. AddSheet feeds every cell through a SheetWriter. SheetWriter writes
 * numeric values as doubles and all other values as the text a CellValue prepares. Open must run
 * before AddSheet, because AddSheet uses the writer that Open creates; Dispose releases the writer
 * and then the stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Globalization;
using LargeXlsx;

internal partial class ProjectTarget : IDisposableView, IDisposable
{
	private string filePath;

	private bool? headerOption;

	private Stream stream;

	private XlsxWriter writer;

	private bool isOpen;

	private int rowCount;

	private bool disposed;

	private SheetWriter sheet;

	internal bool IsOpen { get; private set; }

	internal SheetWriter Sheet { get; private set; }

	/// <summary>
	/// Excel's limit on worksheet name length; AddSheet cuts longer names down to it.
	/// </summary>
	private const int MaxSheetNameLength = 31;

	internal ProjectTarget(string filePath)
	{
		this.filePath = filePath;
	}

	/// <summary>
	/// One sheet per table, named as paired; a missing table gives an empty sheet.
	/// </summary>
	internal static void Export(string filePath, IEnumerable<Tuple<string, DataTable>> tables)
	{
		// Leaving the using block disposes the writer and then the stream, also when an AddSheet
		// call throws.
		using (var target = new ProjectTarget(filePath))
		{
			target.Open();
			foreach (var table in tables)
				target.AddSheet(table.Item1 ?? table.Item2?.TableName, table.Item2);
		}
	}

	internal void Open()
	{
		// FileMode.Create overwrites any file already at this path.
		stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
		writer = new XlsxWriter(stream);
	}

	internal void AddSheet(string name, DataTable table)
	{
		// Example: a 40-character name keeps its first 31 characters, while a null name passes
		// through unchanged.
		if (name != null && name.Length > MaxSheetNameLength)
			name = name.Substring(0, MaxSheetNameLength);
		// Sheet always points at the writer of the most recently added worksheet.
		Sheet = new SheetWriter(writer, name);
		if (table == null)
			return;
		// The first row holds the column captions, tagged CellStyle.Bold; each data row follows
		// with its cells in the same column order.
		Sheet.BeginRow();
		foreach (DataColumn column in table.Columns)
			Sheet.Write(new CellValue(column.Caption, CellStyle.Bold));
		foreach (DataRow row in table.Rows)
		{
			Sheet.BeginRow();
			foreach (DataColumn column in table.Columns)
				Sheet.Write(new CellValue(row[column], CellStyle.None));
		}
	}

	public void Dispose()
	{
		// Calls after the first do nothing.
		if (disposed)
			return;
		// The writer is disposed before the stream it writes into.
		writer?.Dispose();
		stream?.Dispose();
		disposed = true;
	}

	/// <summary>
	/// Holds one cell's value, with DBNull turned into null, together with the invariant-culture
	/// text that is written for non-numeric values.
	/// </summary>
	internal class CellValue
	{
		private object value;

		private string text;

		private CellStyle style;

		internal object Value { get; private set; }

		internal string Text { get; private set; }

		internal CellStyle Style { get; private set; }

		/// <summary>
		/// A date leaves out the time at midnight.
		/// </summary>
		internal CellValue(object value, CellStyle style)
		{
			// DBNull from a DataRow becomes null, which SheetWriter writes as an empty cell.
			Value = value is DBNull ? null : value;
			// A time of midnight gives yyyy-MM-dd, and any other time adds 24-hour HH:mm:ss; byte
			// arrays become hex, so bytes {1, 171} give 0x01AB.
			if (Value is DateTime date)
				Text = date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss",
					CultureInfo.InvariantCulture);
			else if (Value is byte[] bytes)
				Text = "0x" + BitConverter.ToString(bytes).Replace("-", string.Empty);
			else
				Text = Convert.ToString(Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Covers every built-in integer and floating type and decimal; SheetWriter converts these
		/// to double before writing them.
		/// </summary>
		internal bool IsNumber
		{
			get
			{
				return Value is byte || Value is short || Value is int || Value is long || Value is float
					|| Value is double || Value is decimal || Value is sbyte
					|| Value is ushort || Value is uint || Value is ulong;
			}
		}
	}

	/// <summary>
	/// Writes into one worksheet: the constructor begins the sheet, and each Write adds the next
	/// cell to the row most recently begun.
	/// </summary>
	internal class SheetWriter
	{
		private XlsxWriter writer;

		private List<Point> cells;

		private int row;

		private int column;

		internal SheetWriter(XlsxWriter writer, string name)
		{
			this.writer = writer;
			writer.BeginWorksheet(name);
		}

		internal void BeginRow()
		{
			writer.BeginRow();
		}

		internal void Write(CellValue cell)
		{
			// A null value still writes an empty cell, so later cells in the row keep their
			// columns.
			if (cell.Value == null)
			{
				writer.Write();
				return;
			}
			// Numbers become numeric cells via double; all other values, dates and byte arrays
			// included, are written as their prepared text.
			if (cell.IsNumber)
				writer.Write(Convert.ToDouble(cell.Value, CultureInfo.InvariantCulture));
			else
				writer.Write(cell.Text);
		}
	}

	/// <summary>
	/// Bit flags, so styles combine; for example, Bold | Center is 3.
	/// </summary>
	[Flags]
	internal enum CellStyle
	{
		None = 0,
		Bold = 1,
		Center = 2,
		WrapText = 4,
		FormatAsText = 8
	}

	private enum BorderSide
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3
	}
}
