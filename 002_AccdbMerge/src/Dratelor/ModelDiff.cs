using System;
using System.Collections.Generic;
using System.Linq;
using AccdbMerge.ViewModel;
using GarmeZo.Data;
using MssqlMerge.Data;

namespace Dratelor
{
    /// <summary>
    /// Database engine the compared projects run on.
    /// </summary>
    public enum RdbmsType
    {
        SQLSERVER,
        POSTGRESQL,
    }

    /// <summary>
    /// Column names of a table pair: ColumnsColl pairs a left column with its right counterpart;
    /// LeftCol and RightCol list the names of each side.
    /// </summary>
    public class LeftRightColumns
    {
        public List<Tuple<string, string>> ColumnsColl { get; } = new List<Tuple<string, string>>();
        public List<string> LeftCol { get; } = new List<string>();
        public List<string> RightCol { get; } = new List<string>();
    }

    /// <summary>
    /// The data compare context of the active text diff: the table pair its selected names give,
    /// the databases it comes from and the compare modes.
    /// </summary>
    public static class ModelDiff
    {
        /// <summary>
        /// Names of the left and right database.
        /// </summary>
        public class DbNames
        {
            public string Left => AppState.Instance?.Left?.OpenInfo?.Database;
            public string Right => AppState.Instance?.Right?.OpenInfo?.Database;
        }

        public static DbNames DbName { get; } = new DbNames();

        /// <summary>
        /// The projects are opened through SQL Server connections.
        /// </summary>
        public static RdbmsType Rdbms { get; set; } = RdbmsType.SQLSERVER;

        /// <summary>
        /// While a compare or a report runs, no data compare is started from a text diff.
        /// </summary>
        public static bool IsInCompareMode { get; set; }
        public static bool IsInReportMode { get; set; }

        /// <summary>
        /// Number of table pairs the active text diff names: 1 when both selected names are tables
        /// of their side, otherwise 0.
        /// </summary>
        public static int NewCount => GetTablePair(out _, out _) ? 1 : 0;

        /// <summary>
        /// Pairs the columns of the table pair by name, in left column order. newOnly keeps the
        /// primary key columns (they tell new rows), changedOnly the columns whose type differs,
        /// neither keeps all common columns. transposeRows puts the right column first.
        /// </summary>
        public static LeftRightColumns GetSortedLeftRightColumns(bool transposeRows, bool newOnly, bool changedOnly)
        {
            var result = new LeftRightColumns();
            if (!GetTablePair(out var left, out var right))
                return result;
            foreach (var pair in PairColumns(left, right))
            {
                if (newOnly && !(left.PrimaryKeyFields ?? new List<string>())
                    .Contains(pair.Item1.Name, StringComparer.OrdinalIgnoreCase))
                    continue;
                if (changedOnly && string.Equals(pair.Item1.SqlType, pair.Item2.SqlType, StringComparison.OrdinalIgnoreCase)
                    && pair.Item1.Length == pair.Item2.Length)
                    continue;
                result.ColumnsColl.Add(transposeRows
                    ? Tuple.Create(pair.Item2.Name, pair.Item1.Name)
                    : Tuple.Create(pair.Item1.Name, pair.Item2.Name));
                result.LeftCol.Add(pair.Item1.Name);
                result.RightCol.Add(pair.Item2.Name);
            }
            return result;
        }

        /// <summary>
        /// All columns of the left table and of the right table that have a namesake on the other
        /// side.
        /// </summary>
        public static LeftRightColumns GetComparableColumnsLeftRight() => GetSortedLeftRightColumns(false, false, false);

        private static IEnumerable<Tuple<Table.TableColumn, Table.TableColumn>> PairColumns(Table left, Table right)
        {
            var rightColumns = right.Columns ?? new List<Table.TableColumn>();
            foreach (var l in (left.Columns ?? new List<Table.TableColumn>()).OrderBy(c => c.Ordinal))
            {
                var r = rightColumns.FirstOrDefault(c => string.Equals(c.Name, l.Name, StringComparison.OrdinalIgnoreCase));
                if (r != null)
                    yield return Tuple.Create(l, r);
            }
        }

        /// <summary>
        /// The tables the active text diff carries or, where it carries none, those its selected
        /// names stand for, found in the loaded projects.
        /// </summary>
        private static bool GetTablePair(out Table left, out Table right)
        {
            left = null;
            right = null;
            var openArg = ((MainWindow.Instance.ActiveTab as TextDiffTab)
                ?? (MainWindow.Instance.ActiveTab as ObjectListDiffTab)?.TextDiff) // also the object list's preview
                ?._openArg;
            var names = openArg?.SelectedNames;
            if (names == null)
                return false;
            if (openArg.SelectedObjects != null)
            {
                // The diffed objects themselves, so a table is taken from its own schema.
                left = openArg.SelectedObjects.Item1 as Table;
                right = openArg.SelectedObjects.Item2 as Table;
                return left != null && right != null;
            }
            left = FindTable(names.IsRight1 ? AppState.Instance?.Right : AppState.Instance?.Left, names.Name1);
            // The second entry comes from the right unless the first one does and it is not marked.
            right = FindTable(names.IsRight2 || !names.IsRight1 ? AppState.Instance?.Right : AppState.Instance?.Left,
                names.Name2);
            return left != null && right != null;
        }

        private static Table FindTable(Project project, string name)
        {
            if (project == null || string.IsNullOrEmpty(name))
                return null;
            return project.Tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
