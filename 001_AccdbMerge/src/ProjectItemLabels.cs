/*
 * Builds the display label for every project item type once, in a static constructor. Listed types
 * get fixed labels, and several share one label so that they appear under the same heading. Every
 * other enum value has its name split into words. The map is assigned to the public field only
 * after it is complete.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Data.Common;
using GarmeZo.Data;
using GarmeZo.Updates;

static class ProjectItemLabels
{
	internal static Dictionary<MssqlMerge.Data.ProjectItemType, string> ProjectItemLabelMap;

	/// <summary>
	/// A type not named here gets its name split into words.
	/// </summary>
	static ProjectItemLabels()
	{
		// Query shares Views, StoredProcedure shares Stored Procedures with Procedure, and
		// ForeignKeys shares ForeignKey's label, so a lookup by either value gives the same text.
		var labels = new Dictionary<MssqlMerge.Data.ProjectItemType, string>
		{
			[MssqlMerge.Data.ProjectItemType.Schema] = "Schemas",
			[MssqlMerge.Data.ProjectItemType.Table] = "Tables",
			[MssqlMerge.Data.ProjectItemType.View] = "Views",
			[MssqlMerge.Data.ProjectItemType.Procedure] = "Stored Procedures",
			[MssqlMerge.Data.ProjectItemType.Query] = "Views",
			[MssqlMerge.Data.ProjectItemType.StoredProcedure] = "Stored Procedures",
			[MssqlMerge.Data.ProjectItemType.Function] = "Functions",
			[MssqlMerge.Data.ProjectItemType.TableTrigger] = "Table Triggers",
			[MssqlMerge.Data.ProjectItemType.ViewTrigger] = "View Triggers",
			[MssqlMerge.Data.ProjectItemType.DdlTrigger] = "DDL Triggers",
			[MssqlMerge.Data.ProjectItemType.Index] = "Indexes",
			[MssqlMerge.Data.ProjectItemType.ViewIndex] = "View Indexes",
			[MssqlMerge.Data.ProjectItemType.UniqueConstraint] = "Unique Constraints",
			[MssqlMerge.Data.ProjectItemType.CheckConstraint] = "Check Constraints",
			[MssqlMerge.Data.ProjectItemType.DefaultConstraint] = "Default Constraints",
			[MssqlMerge.Data.ProjectItemType.ForeignKey] = "Foreign Keys",
			[MssqlMerge.Data.ProjectItemType.UdDataType] = "User-Defined Data Types",
			[MssqlMerge.Data.ProjectItemType.UdTableType] = "User-Defined Table Types",
			[MssqlMerge.Data.ProjectItemType.TableChangeTracking] = "Change Tracking",
			[MssqlMerge.Data.ProjectItemType.Sequence] = "Sequences",
			[MssqlMerge.Data.ProjectItemType.XmlSchemaCollection] = "XML Schema Collections",
			[MssqlMerge.Data.ProjectItemType.ProceduresAndFunctions] = "Procedures and Functions",
			[MssqlMerge.Data.ProjectItemType.ForeignKeys] = "Foreign Keys",
		};
		foreach (MssqlMerge.Data.ProjectItemType type in System.Enum.GetValues(typeof(MssqlMerge.Data.ProjectItemType)))
		{
			// The pattern inserts a space at each lowercase-to-uppercase boundary; for example,
			// PartitionScheme becomes Partition Scheme, while a run of capitals such as XMLIndex
			// is not split.
			if (!labels.ContainsKey(type))
				labels[type] = System.Text.RegularExpressions.Regex.Replace(type.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
		}
		ProjectItemLabelMap = labels;
	}
}
