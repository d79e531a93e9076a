/*
 * Holds two row limits, 500 and 250, and a row's diff states: unchanged, new on either side,
 * changed, and the batch and expand states.
 */
using AccdbMerge.Common;
using AccdbMerge.Model;
using AccdbMerge.Properties;
using AccdbMerge.View;
using GarmeZo.Data;
using GarmeZo.Resources;
using GarmeZo.View;
using DiffPlex.DiffBuilder.Model;
using MssqlMerge;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Windows;
using System.Windows.Controls;
using GarmeZo.Updates;

static class DiffLimits
{
	const int UpperLimit = 500;
	const int LowerLimit = 250;

	enum DiffState : int {
		Unchanged = 0,
		NewOnLeft = 1,
		NewOnRight = 2,
		Changed = 3,
		BatchNew = 4,
		BatchNewAndChanged = 5,
		Expand = 6,
	}
}
