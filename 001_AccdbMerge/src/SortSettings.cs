/*
 * Key strings for a column type and the sort column.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

class SortSettings
{
	internal const string ColumnTypeKey = "NE";
	internal const string SortColumnKey = "SortColumn";
}
