/*
 * A source that lists its diff items against another source and names itself, plus combinable
 * flags for export column layout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MssqlMerge.Scripting;
using LargeXlsx;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.Resources;

interface IDiffSource
{
	List<DiffSession.DiffItem> GetDiffItems(IDiffSource other, out bool hasChanges);
	string GetDisplayName();
}

[Flags]
enum ColumnOptions : int
{
	None = 0,
	Center = 0x01,
	Narrow = 0x02,
	AsText = 0x04,
}
