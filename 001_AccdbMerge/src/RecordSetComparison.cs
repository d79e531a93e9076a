/*
 * Compares the rows of two DataTableRecordSets. Compare builds one DataDiffRow per distinct key:
 * left rows go into a dictionary under their normalized key text, then right rows fill the
 * matching entry or add a new one. Each key ends up left-only, right-only, changed or unchanged.
 * Values compare column by column by position: numbers by decimal value, and text with the same
 * case and whitespace options as the keys. The result is sorted by the raw key values.
 */
using AccdbMerge.DataHandler;
using AccdbMerge.Scripting;
using AccdbMerge.View;
using GarmeZo.Data;
using GarmeZo.Resources;
using MssqlMerge;
using MssqlMerge.Data;
using GarmeZo.Updates;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the two record sets a comparison works on, typed by data type, open info and item type.
/// </summary>
abstract class RecordSetComparison<TDataType, TOpenInfo, TItemType> : ComparisonBase
	where TOpenInfo : XProjectOpenInfo
	where TItemType : struct
{
	protected IRecordSet<TDataType, TOpenInfo, TItemType> LeftRecords;
	protected IRecordSet<TDataType, TOpenInfo, TItemType> RightRecords;
}

internal enum DataDiffRowState
{
	Unchanged,
	Changed,
	LeftNew,
	RightNew,
}

/// <summary>
/// One row of a data diff; a side's values are null where the row is missing on that side.
/// </summary>
internal class DataDiffRow
{
	internal string Key { get; set; }
	internal object[] KeyValues { get; set; }
	internal object[] Left { get; set; }
	internal object[] Right { get; set; }
	internal DataDiffRowState State { get; set; }
	/// <summary>
	/// Set only for rows present on both sides, with one flag per compared column.
	/// </summary>
	internal bool[] ChangedColumns { get; set; }

	internal bool HasLeft => Left != null;
	internal bool HasRight => Right != null;
	internal bool IsNew => State == DataDiffRowState.LeftNew || State == DataDiffRowState.RightNew;
}

/// <summary>
/// Matches the rows of two DataTableRecordSets by their key fields; columns pair by position.
/// </summary>
internal class DataRecordSetComparison : RecordSetComparison<DataType, ProjectOpenInfo, ProjectItemType>
{
	/// <summary>
	/// The unit separator joins the key parts, so ("a","bc") and ("ab","c") give different texts
	/// unless a value itself contains the separator.
	/// </summary>
	const char KeySeparator = '\u001f';

	internal DataRecordSetComparison(DataTableRecordSet left, DataTableRecordSet right)
	{
		LeftRecords = left;
		RightRecords = right;
	}

	internal DataTableRecordSet Left => (DataTableRecordSet)LeftRecords;
	internal DataTableRecordSet Right => (DataTableRecordSet)RightRecords;

	internal bool IgnoreCase { get; set; }
	internal bool IgnoreWhitespace { get; set; }

	/// <summary>
	/// Rows whose key an earlier row of that side already had; only the first is compared.
	/// </summary>
	internal int LeftDuplicateCount { get; private set; }
	internal int RightDuplicateCount { get; private set; }

	internal List<DataDiffRow> Compare()
	{
		// Columns pair by position up to the narrower table; for example, 5 left and 4 right
		// columns compare the first 4 and ignore the fifth.
		int columnCount = System.Math.Min(Left.Table.Columns.Count, Right.Table.Columns.Count);
		int[] leftKeys = KeyOrdinals(Left);
		int[] rightKeys = KeyOrdinals(Right);
		// Keys must exist and match in count for their texts to line up; their types may differ,
		// since keys are matched as text.
		if (leftKeys.Length == 0 || leftKeys.Length != rightKeys.Length)
			throw new System.InvalidOperationException(
				"The rows can't be matched: choose the same number of key fields on both sides.");

		var rows = new Dictionary<string, DataDiffRow>();
		// Reset so that a repeated Compare reports only its own duplicates.
		LeftDuplicateCount = 0;
		RightDuplicateCount = 0;
		foreach (System.Data.DataRow row in Left.Table.Rows)
		{
			object[] keyValues = leftKeys.Select(i => row[i]).ToArray();
			string key = KeyText(keyValues);
			// A key met twice on one side keeps its first row.
			if (!rows.ContainsKey(key))
				rows[key] = new DataDiffRow { Key = key, KeyValues = keyValues, Left = row.ItemArray,
					State = DataDiffRowState.LeftNew };
			else
				LeftDuplicateCount++;
		}
		foreach (System.Data.DataRow row in Right.Table.Rows)
		{
			object[] keyValues = rightKeys.Select(i => row[i]).ToArray();
			string key = KeyText(keyValues);
			if (rows.TryGetValue(key, out DataDiffRow found))
			{
				// A second right row with an already matched key is counted and skipped, so the
				// first match is kept.
				if (found.Right != null)
				{
					RightDuplicateCount++;
					continue;
				}
				found.Right = row.ItemArray;
				found.ChangedColumns = new bool[columnCount];
				for (int i = 0; i < columnCount; i++)
					found.ChangedColumns[i] = !ValuesEqual(found.Left[i], found.Right[i]);
				found.State = found.ChangedColumns.Any(c => c) ? DataDiffRowState.Changed : DataDiffRowState.Unchanged;
			}
			else
				rows[key] = new DataDiffRow { Key = key, KeyValues = keyValues, Right = row.ItemArray,
					State = DataDiffRowState.RightNew };
		}
		var result = rows.Values.ToList();
		// Sorting uses the raw key values rather than the text, so numbers order by value: 2 comes
		// before 10.
		result.Sort((a, b) => CompareKeys(a.KeyValues, b.KeyValues));
		return result;
	}

	static int[] KeyOrdinals(DataTableRecordSet side)
	{
		return side.KeyColumns.Select(k =>
		{
			int ordinal = side.Table.Columns.IndexOf(k);
			if (ordinal < 0)
				throw new System.InvalidOperationException($"The key field {k} is not among the columns read from {side.Name}.");
			return ordinal;
		}).ToArray();
	}

	string KeyText(object[] keyValues)
	{
		// Null and DBNull both map to one marker, so they match each other. Other values are
		// converted with the invariant culture, so numbers and dates give one text whatever the UI
		// culture, and are then normalized.
		return string.Join(KeySeparator.ToString(), keyValues.Select(v => v == null || v is System.DBNull ? "\0"
			: Normalize(System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
	}

	string Normalize(string text)
	{
		// Whitespace runs collapse to one space after trimming; for example, " a \t b " becomes "a
		// b".
		if (IgnoreWhitespace)
			text = System.Text.RegularExpressions.Regex.Replace(text.Trim(), @"\s+", " ");
		if (IgnoreCase)
			text = text.ToUpperInvariant();
		return text;
	}

	/// <summary>
	/// Numbers compare by value whatever their types; binary by content.
	/// </summary>
	bool ValuesEqual(object left, object right)
	{
		bool leftNull = left == null || left is System.DBNull;
		bool rightNull = right == null || right is System.DBNull;
		if (leftNull || rightNull)
			return leftNull && rightNull;
		// Text gets the same normalization as the keys, so the case and whitespace options apply
		// to values too.
		if (left is string leftText && right is string rightText)
			return Normalize(leftText) == Normalize(rightText);
		if (left is byte[] leftBytes && right is byte[] rightBytes)
			return leftBytes.SequenceEqual(rightBytes);
		// Numbers and bools convert to decimal, so int 1, long 1, 1.0 and true are equal; a double
		// outside decimal's range makes ToDecimal throw OverflowException.
		if (IsNumber(left) && IsNumber(right))
			return System.Convert.ToDecimal(left) == System.Convert.ToDecimal(right);
		// Any other pair, such as DateTime or Guid, uses Equals, which is false between values of
		// different types.
		return left.Equals(right);
	}

	static bool IsNumber(object value)
	{
		return value is int || value is long || value is short || value is byte || value is decimal || value is double
			|| value is float || value is bool;
	}

	static int CompareKeys(object[] a, object[] b)
	{
		for (int i = 0; i < a.Length; i++)
		{
			int result = CompareValues(a[i], b[i]);
			if (result != 0)
				return result;
		}
		return 0;
	}

	static int CompareValues(object a, object b)
	{
		bool aNull = a == null || a is System.DBNull;
		bool bNull = b == null || b is System.DBNull;
		// Nulls sort first, and two nulls are equal.
		if (aNull || bNull)
			return aNull == bNull ? 0 : aNull ? -1 : 1;
		if (IsNumber(a) && IsNumber(b))
			return System.Convert.ToDecimal(a).CompareTo(System.Convert.ToDecimal(b));
		// Values of the same comparable type use their own order; mixed types fall back to an
		// ordinal comparison of their text.
		if (a.GetType() == b.GetType() && a is System.IComparable comparable)
			return comparable.CompareTo(b);
		return string.CompareOrdinal(a.ToString(), b.ToString());
	}
}
