/*
 * A view handled as SQL text, together with its columns, its indexes and its triggers.
 * DDLForIndexes and DDLForTriggers produce one script each: entries sorted by name without regard
 * to case and separated by GO lines. Through IDiffSource a view is compared by text only, and it
 * is shown by its parent-prefixed display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarmeZo.Data;
using GarmeZo.Util;
using GarmeZo.MergeUtil;
using GarmeZo.Dox;
using GarmeZo.Updates;
using GarmeZo.Sql;
using AccdbMerge.Data;
using static AccdbMerge.Common.Settings;
using MssqlMerge.App;

namespace MssqlMerge.Data
{
    public partial class View : TextProjectItem, ISetCompareKeyInfoRecordSet, IRecordSet, GarmeZo.Data.IRecordSet<DataType, ProjectOpenInfo, ProjectItemType>, GarmeZo.Data.IName, IIndexList, ITriggerList, IDiffSource
    {
        bool isLoaded;
        IDictionary<string, DataType> dataTypes;
        List<ViewColumn> columns;
        List<Index> viewIndexes;
        List<Trigger> triggers;
        ProjectOpenInfo openInfo;
        ViewSettings settings;
        CompareKeyInfo compareKeyInfo;
        internal List<ViewColumn> Columns { get; set; } = new List<ViewColumn>();
        internal List<Index> ViewIndexList { get; private set; } = new List<Index>();
        internal List<Trigger> TriggerList { get; set; } = new List<Trigger>();

        internal class ViewColumn
        {
            string name;
            DataType type;
            internal string Name
            {
                get => name;
                set => name = value;
            }
            internal DataType Type
            {
                get => type;
                set => type = value;
            }
        }

        static ViewDefinitionDiffSettings DefinitionDiffSettings { get; } = new ViewDefinitionDiffSettings();

        /// <summary>
        /// Each view gets its own settings object, which cannot be replaced from outside.
        /// </summary>
        internal ViewSettings Settings { get; private set; } = new ViewSettings();
        List<Index> IIndexList.Indexes => ViewIndexList;
        List<Trigger> ITriggerList.Triggers => TriggerList;

        public View()
        {
            // Marks the item as a view.
            ProjectItemType = ProjectItemType.View;
        }

        /// <summary>
        /// Index scripts use DiffText, while trigger scripts below use Text. Sorting by name makes
        /// the output independent of load order.
        /// </summary>
        internal string DDLForIndexes() =>
            JoinScripts(ViewIndexList.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).Select(x => x.DiffText));

        internal string DDLForTriggers() =>
            JoinScripts(TriggerList.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).Select(x => x.Text));

        /// <summary>
        /// Skips null and empty scripts and trims trailing whitespace. Scripts "A" and "B" become
        /// A, a newline, GO, a newline, then B, with no GO after the last one. An empty input gives
        /// an empty string.
        /// </summary>
        static string JoinScripts(IEnumerable<string> scripts) => string.Join(Environment.NewLine + "GO"
            + Environment.NewLine, scripts.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.TrimEnd()));

        /// <summary>
        /// Any difference in the view's text counts as a change, as does a missing counterpart.
        /// </summary>
        List<DiffItem> IDiffSource.GetDiffItems(IDiffSource other, out bool hasChanges) =>
            GetDiffItemsByText(other, out hasChanges);

        string IDiffSource.GetDisplayName() => GetItemDisplayName();
    }
}
