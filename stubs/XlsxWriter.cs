// Stand-in for the LargeXlsx streaming spreadsheet writer, which no package registry here serves;
// it writes a real .xlsx file through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace LargeXlsx
{
	/// <summary>
	/// BeginWorksheet, then BeginRow and Write for each row; Dispose finishes the workbook.
	/// </summary>
	public sealed class XlsxWriter : IDisposable
	{
		const int MaxSheetNameLength = 31;

		readonly Stream stream;
		readonly SpreadsheetDocument document;
		readonly Sheets sheets;
		readonly HashSet<string> sheetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		OpenXmlWriter sheetWriter;
		bool rowOpen;
		int rowNumber;
		int columnNumber;
		bool disposed;

		public XlsxWriter(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));
			this.stream = stream;
			document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);
			WorkbookPart workbookPart = document.AddWorkbookPart();
			sheets = new Sheets();
			workbookPart.Workbook = new Workbook(sheets);
		}

		public XlsxWriter BeginWorksheet(string name)
		{
			CheckNotDisposed();
			CheckSheetName(name);
			EndWorksheet();

			WorkbookPart workbookPart = document.WorkbookPart;
			WorksheetPart part = workbookPart.AddNewPart<WorksheetPart>();
			sheetNames.Add(name);
			sheets.Append(new Sheet
			{
				Id = workbookPart.GetIdOfPart(part),
				SheetId = (uint)sheetNames.Count,
				Name = name
			});

			sheetWriter = OpenXmlWriter.Create(part);
			sheetWriter.WriteStartElement(new Worksheet());
			sheetWriter.WriteStartElement(new SheetData());
			rowNumber = 0;
			return this;
		}

		public XlsxWriter BeginRow()
		{
			CheckNotDisposed();
			if (sheetWriter == null)
				throw new InvalidOperationException("BeginWorksheet must be called before BeginRow.");
			EndRow();
			rowNumber++;
			columnNumber = 0;
			sheetWriter.WriteStartElement(new Row { RowIndex = (uint)rowNumber });
			rowOpen = true;
			return this;
		}

		/// <summary>
		/// Leaves the next cell of the row empty.
		/// </summary>
		public XlsxWriter Write()
		{
			CheckRowOpen();
			columnNumber++;
			return this;
		}

		public XlsxWriter Write(string value)
		{
			if (value == null)
				return Write();
			Cell cell = NextCell();
			cell.DataType = CellValues.InlineString;
			cell.InlineString = new InlineString(new Text(RemoveInvalidXmlChars(value))
				{ Space = SpaceProcessingModeValues.Preserve });
			sheetWriter.WriteElement(cell);
			return this;
		}

		/// <summary>
		/// NaN and infinity are written as text.
		/// </summary>
		public XlsxWriter Write(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
				return Write(value.ToString(CultureInfo.InvariantCulture));
			Cell cell = NextCell();
			cell.CellValue = new CellValue(value.ToString("R", CultureInfo.InvariantCulture));
			sheetWriter.WriteElement(cell);
			return this;
		}

		/// <summary>
		/// An empty workbook gets one empty sheet.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
				return;
			try
			{
				if (sheetNames.Count == 0)
					BeginWorksheet("Sheet1");
				EndWorksheet();
				document.WorkbookPart.Workbook.Save();
			}
			finally
			{
				disposed = true;
				document.Dispose();
				stream.Dispose();
			}
		}

		Cell NextCell()
		{
			CheckRowOpen();
			columnNumber++;
			return new Cell { CellReference = ColumnName(columnNumber) + rowNumber.ToString(CultureInfo.InvariantCulture) };
		}

		void EndRow()
		{
			if (!rowOpen)
				return;
			sheetWriter.WriteEndElement(); // row
			rowOpen = false;
		}

		void EndWorksheet()
		{
			if (sheetWriter == null)
				return;
			EndRow();
			sheetWriter.WriteEndElement(); // sheetData
			sheetWriter.WriteEndElement(); // worksheet
			sheetWriter.Close();
			sheetWriter = null;
		}

		void CheckNotDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(nameof(XlsxWriter));
		}

		void CheckRowOpen()
		{
			CheckNotDisposed();
			if (!rowOpen)
				throw new InvalidOperationException("BeginRow must be called before Write.");
		}

		void CheckSheetName(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Length > MaxSheetNameLength)
				throw new ArgumentException("A worksheet name has 1 to " + MaxSheetNameLength + " characters.", nameof(name));
			if (name.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
				throw new ArgumentException("A worksheet name cannot contain : \\ / ? * [ or ].", nameof(name));
			if (sheetNames.Contains(name))
				throw new ArgumentException("The workbook already has a worksheet named '" + name + "'.", nameof(name));
		}

		/// <summary>
		/// 1 is A, 26 is Z, 27 is AA.
		/// </summary>
		static string ColumnName(int number)
		{
			string name = string.Empty;
			while (number > 0)
			{
				int rest = (number - 1) % 26;
				name = (char)('A' + rest) + name;
				number = (number - 1) / 26;
			}
			return name;
		}

		static string RemoveInvalidXmlChars(string value)
		{
			StringBuilder builder = null;
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				bool valid = XmlConvert.IsXmlChar(c)
					|| (i + 1 < value.Length && XmlConvert.IsXmlSurrogatePair(value[i + 1], c));
				if (valid && char.IsHighSurrogate(c))
				{
					builder?.Append(c).Append(value[i + 1]);
					i++;
					continue;
				}
				if (valid)
				{
					builder?.Append(c);
					continue;
				}
				if (builder == null)
					builder = new StringBuilder(value, 0, i, value.Length);
			}
			return builder == null ? value : builder.ToString();
		}
	}
}
