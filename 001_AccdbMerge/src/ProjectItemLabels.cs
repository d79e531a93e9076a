using System.Collections.Generic;
using Antlr4.Runtime;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Data.Common;
using GarmeZo.Data;
using GarmeZo.Updates;

static class ProjectItemLabels
{
	/// <summary>
	/// Display label for each project item type.
	/// </summary>
	internal static Dictionary<MssqlMerge.Data.ProjectItemType, string> ProjectItemLabelMap;
}
