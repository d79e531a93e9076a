using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using LargeXlsx;

internal partial class ProjectTarget : IDisposableView, IDisposable
{
	private string filePath;

	/// <summary>
	/// Nullable, so an unset header option stays distinct from true and false.
	/// </summary>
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
	/// Closes the workbook and its file; a second call does nothing.
	/// </summary>
	public void Dispose()
	{
		if (disposed)
			return;
		writer?.Dispose();
		stream?.Dispose();
		IsOpen = false;
		disposed = true;
	}

	/// <summary>
	/// Pairs a cell value with its display text and style flags.
	/// </summary>
	internal class CellValue
	{
		private object value;

		private string text;

		private CellStyle style;

		internal object Value { get; private set; }

		internal string Text { get; private set; }

		internal CellStyle Style { get; private set; }
	}

	internal class SheetWriter
	{
		private XlsxWriter writer;

		private List<Point> cells;

		private int row;

		private int column;
	}

	/// <summary>
	/// Flags can be combined; for example, Bold | Center is 3.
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
