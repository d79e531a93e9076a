/*
 * Builds DataTables that compare the structure of two tables side by side: columns, constraints,
 * indexes, triggers and change tracking. For each list, every side's items become entries with a
 * match key and a script-like text. Match pairs them by key, ignoring case. State then labels each
 * pair as left only, right only, same text or different text, and one row is written per pair. All
 * runs the five lists in a fixed order. Summary counts the states per list, and SideText joins one
 * side's texts back into a single string. A null table yields no entries, so every item of the
 * other side shows as new.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using AccdbMerge.Common;
using AccdbMerge.ViewModel;

namespace MssqlMerge.Data
{
    /// <summary>
    /// The rows of a table structure diff; items of a list are matched by name (case ignored).
    /// </summary>
    internal static class TableStructureRows
    {
        /// <summary>
        /// These strings are both the State cell values and, in Summary, the names of its count
        /// columns, so renaming one changes both. LeftNew means the item exists only on the left
        /// side.
        /// </summary>
        internal const string StateLeftNew = "LeftNew";
        internal const string StateRightNew = "RightNew";
        internal const string StateChanged = "Changed";
        internal const string StateUnchanged = "Unchanged";

        /// <summary>
        /// Written to the Kind column of constraint rows only; the other lists have no such column.
        /// </summary>
        internal const string KindPrimaryKey = "PRIMARY KEY";
        internal const string KindUnique = "UNIQUE";
        internal const string KindCheck = "CHECK";
        internal const string KindDefault = "DEFAULT";
        internal const string KindForeignKey = "FOREIGN KEY";

        /// <summary>
        /// Column names shared with ViewDefinitionRows, which builds its own tables with State,
        /// Left and Right; SideText and Summary find their cells by these names.
        /// </summary>
        internal const string StateColumn = "State";
        internal const string NameColumn = "Name";
        internal const string KindColumn = "Kind";
        internal const string LeftColumn = "Left";
        internal const string RightColumn = "Right";
        /// <summary>
        /// These two columns exist only in the columns list, because NewTable gets withPositions
        /// true only from Columns.
        /// </summary>
        internal const string LeftPositionColumn = "LeftPosition";
        internal const string RightPositionColumn = "RightPosition";

        /// <summary>
        /// Key decides matching and Name is shown. Text is compared ordinally. Position orders
        /// rows: the 1-based column ordinal in the columns list, or a rank from 0 to 4 per
        /// constraint kind. Kind is set only for constraints.
        /// </summary>
        private class Entry
        {
            internal string Key;
            internal string Name;
            internal string Text;
            internal int Position;
            internal string Kind;
        }

        /// <summary>
        /// With checkColumnOrder, a column whose position differs counts as changed.
        /// </summary>
        internal static DataTable Columns(Table left, Table right, ColumnOrderType order, bool checkColumnOrder)
        {
            var table = NewTable(CompareConstants.ColumnsSheetName, true);
            // Matching is by column name, so a renamed column shows as one left-only row plus one
            // right-only row, never as a changed pair.
            var rows = Match(ColumnEntries(left), ColumnEntries(right));
            IEnumerable<Tuple<Entry, Entry>> sorted;
            // By position, the left entry's position wins when present. ThenBy places a right-only
            // column after a left entry with the same position. Example: left A(1), B(2) and right
            // A(1), C(2) give A, B, C. Ties on both keys keep the Match order because OrderBy is
            // stable.
            if (order == ColumnOrderType.AscendingName)
                sorted = rows.OrderBy(x => (x.Item1 ?? x.Item2).Name, StringComparer.OrdinalIgnoreCase);
            else
                sorted = rows.OrderBy(x => x.Item1 != null ? x.Item1.Position : x.Item2.Position)
                    .ThenBy(x => x.Item1 == null ? 1 : 0);
            foreach (var pair in sorted)
            {
                var state = State(pair.Item1, pair.Item2);
                // Only an unchanged pair can be promoted; in that state both entries are non-null.
                // Example: [Id] with equal text at left position 1 and right position 2 becomes
                // Changed when checkColumnOrder is set.
                if (state == StateUnchanged && checkColumnOrder && pair.Item1.Position != pair.Item2.Position)
                    state = StateChanged;
                var row = AddRow(table, state, pair.Item1, pair.Item2);
                // DataRow cells take DBNull, not null, so the side without the column gets DBNull
                // in its int position cell.
                row[LeftPositionColumn] = pair.Item1 == null ? (object)DBNull.Value : pair.Item1.Position;
                row[RightPositionColumn] = pair.Item2 == null ? (object)DBNull.Value : pair.Item2.Position;
            }
            return table;
        }

        /// <summary>
        /// The primary key is matched as the table's one primary key and a default by its column,
        /// whatever their names; the others by name. A name the server generated is left out of the text.
        /// </summary>
        internal static DataTable Constraints(Table left, Table right, Settings.TableStructureDiffSettings settings)
        {
            var table = NewTable(CompareConstants.ConstraintsSheetName, false);
            // SetOrdinal(1) moves Kind directly after State, ahead of Name, instead of leaving it
            // last.
            table.Columns.Add(KindColumn, typeof(string)).SetOrdinal(1);
            // Keys are "PK", "DF:" plus the column name, or "UQ:", "CK:" or "FK:" plus the
            // constraint name. Because of these prefixes, a unique and a check constraint with the
            // same name never pair with each other.
            var rows = Match(ConstraintEntries(left, settings), ConstraintEntries(right, settings));
            // Sorts by kind rank first, so rows run primary key, unique, check, default, foreign
            // key, and then by name ignoring case within a kind.
            foreach (var pair in rows.OrderBy(x => (x.Item1 ?? x.Item2).Position)
                .ThenBy(x => (x.Item1 ?? x.Item2).Name, StringComparer.OrdinalIgnoreCase))
                AddRow(table, State(pair.Item1, pair.Item2), pair.Item1, pair.Item2)[KindColumn]
                    = (pair.Item1 ?? pair.Item2).Kind;
            return table;
        }

        internal static DataTable Indexes(Table left, Table right, Settings.TableStructureDiffSettings settings)
        {
            // Null settings make the == false test false, so indexes are listed; only an explicit
            // false leaves them out. The text is the index's DiffText as given.
            Func<Table, IEnumerable<Entry>> entries = t => settings?.CheckIndexes == false || t == null
                ? Enumerable.Empty<Entry>()
                : t.IndexList.Select(x => new Entry { Key = x.Name, Name = x.Name, Text = x.DiffText });
            return ByName(CompareConstants.IndexesSheetName, entries(left), entries(right));
        }

        internal static DataTable Triggers(Table left, Table right, Settings.TableStructureDiffSettings settings)
        {
            // Trailing whitespace is trimmed so it alone does not mark a trigger changed. A
            // disabled trigger gets an extra marker line, so enabling or disabling it shows as
            // Changed.
            Func<Table, IEnumerable<Entry>> entries = t => settings?.CheckTriggers == false || t == null
                ? Enumerable.Empty<Entry>()
                : t.TriggerList.Select(x => new Entry { Key = x.Name, Name = x.Name,
                    Text = (x.Text ?? string.Empty).TrimEnd()
                    + (x.IsDisabled ? Environment.NewLine + "-- DISABLED" : string.Empty) });
            return ByName(CompareConstants.TriggersSheetName, entries(left), entries(right));
        }

        internal static DataTable ChangeTracking(Table left, Table right, Settings.TableStructureDiffSettings settings)
        {
            // At most one entry per side, under a fixed key. A side without tracking info gives
            // none, so tracking on one side only shows as LeftNew or RightNew.
            Func<Table, IEnumerable<Entry>> entries = t => settings?.CheckChangeTracking == false || t?.ChangeTrackingInfo == null
                ? Enumerable.Empty<Entry>()
                : new[] { new Entry { Key = "CHANGE_TRACKING", Name = "CHANGE_TRACKING",
                    Text = ChangeTrackingText(t.ChangeTrackingInfo) } };
            return ByName(CompareConstants.CtSheetName, entries(left), entries(right));
        }

        internal static DataTable[] All(Table left, Table right, ColumnOrderType order,
            Settings.TableStructureDiffSettings settings)
        {
            // The lists come back in this fixed order. Column order is checked unless settings say
            // otherwise, including when settings is null.
            return new[]
            {
                Columns(left, right, order, settings?.CheckColumnOrder ?? true),
                Constraints(left, right, settings),
                Indexes(left, right, settings),
                Triggers(left, right, settings),
                ChangeTracking(left, right, settings),
            };
        }

        /// <summary>
        /// A row per list with the count of rows in each state.
        /// </summary>
        internal static DataTable Summary(IEnumerable<DataTable> lists)
        {
            // The summary's column names are the state strings themselves; the List cell takes
            // each list's TableName.
            var table = new DataTable("Summary");
            table.Columns.Add("List", typeof(string));
            table.Columns.Add(StateLeftNew, typeof(int));
            table.Columns.Add(StateRightNew, typeof(int));
            table.Columns.Add(StateChanged, typeof(int));
            table.Columns.Add(StateUnchanged, typeof(int));
            // Null lists are skipped. A State value other than the four known ones is counted in
            // no column.
            foreach (var list in lists.Where(x => x != null))
            {
                var states = list.Rows.Cast<DataRow>().Select(x => x[StateColumn] as string).ToList();
                table.Rows.Add(list.TableName, states.Count(x => x == StateLeftNew), states.Count(x => x == StateRightNew),
                    states.Count(x => x == StateChanged), states.Count(x => x == StateUnchanged));
            }
            return table;
        }

        internal static string SideText(DataTable rows, bool right)
        {
            // Gives an empty string when there is no table or no such side column.
            if (rows == null || !rows.Columns.Contains(right ? RightColumn : LeftColumn))
                return string.Empty;
            // A cell holding DBNull becomes null through "as string" and is dropped, so only the
            // items present on that side are joined, in row order, one per line.
            return string.Join(Environment.NewLine, rows.Rows.Cast<DataRow>()
                .Select(x => x[right ? RightColumn : LeftColumn] as string)
                .Where(x => x != null));
        }

        /// <summary>
        /// Defaults are compared in the constraints list.
        /// </summary>
        private static string ColumnText(Table.TableColumn column)
        {
            // A computed column returns early, so its type, identity and nullability are left out.
            // Example: [Total] AS ([Qty]*[Price]) PERSISTED.
            var text = ProjectItemBase.QuoteName(column.Name) + " ";
            if (!string.IsNullOrEmpty(column.ComputedExpression))
                return text + "AS " + column.ComputedExpression
                    + (column.IsComputedPersisted == true ? " PERSISTED" : string.Empty);
            text += TypeText(column);
            // Seed and increment fall back to 1 when unknown and use invariant culture, so the
            // text never depends on locale. Example: [Id] with neither value known gives
            // "IDENTITY(1,1)".
            if (column.IsIdentity)
                text += " IDENTITY(" + (column.SeedValue ?? 1).ToString(CultureInfo.InvariantCulture) + ","
                    + (column.IncrementValue ?? 1).ToString(CultureInfo.InvariantCulture) + ")";
            return text + (column.IsNullable ? " NULL" : " NOT NULL");
        }

        private static string TypeText(Table.TableColumn column)
        {
            // The type comes from SqlType, else from the user type's name, else it is empty. A
            // type that already contains "(" is taken as fully formatted; otherwise FormatSqlType
            // adds length, precision and scale.
            var type = column.SqlType ?? column.UserType?.Name ?? string.Empty;
            return type.Contains("(") ? type : ProjectLoader.FormatSqlType(type, column.Length, column.Precision, column.Scale);
        }

        private static IEnumerable<Entry> ColumnEntries(Table table)
        {
            if (table?.Columns == null)
                return Enumerable.Empty<Entry>();
            // i + 1 makes Position the 1-based place of the column in Columns, which both ordering
            // and checkColumnOrder rely on.
            return table.Columns.Select((x, i) => new Entry
            {
                Key = x.Name,
                Name = x.Name,
                Text = ColumnText(x),
                Position = i + 1,
            });
        }

        private static IEnumerable<Entry> ConstraintEntries(Table table, Settings.TableStructureDiffSettings settings)
        {
            var entries = new List<Entry>();
            if (table == null)
                return entries;
            if (table.PrimaryKey != null)
            {
                // The fixed key "PK" pairs the two primary keys even when their names differ. When
                // the name is system generated, the CONSTRAINT clause is left out, so differing
                // generated names do not count as a change.
                var name = table.PrimaryKey.Name ?? table.PrimaryKeyName ?? "PRIMARY KEY";
                entries.Add(new Entry
                {
                    Key = "PK",
                    Kind = KindPrimaryKey,
                    Name = name,
                    Position = 0,
                    Text = (table.PrimaryKeyIsSystemNamed ? string.Empty
                        : "CONSTRAINT " + ProjectItemBase.QuoteName(name) + " ") + "PRIMARY KEY "
                        + (table.PrimaryKey.IsClustered ? "CLUSTERED" : "NONCLUSTERED")
                        + " (" + string.Join(", ", table.PrimaryKey.Columns.Select(x =>
                            ProjectItemBase.QuoteName(x.ColumnName) + (x.IsDescending ? " DESC" : " ASC"))) + ")",
                });
            }
            // The primary key above is always added; each later kind is left out only when its
            // setting is explicitly false.
            if (settings?.CheckUniqueConstraints != false)
                entries.AddRange(table.UniqueList.Select(x => new Entry
                {
                    Key = "UQ:" + x.Name,
                    Kind = KindUnique,
                    Name = x.Name,
                    Position = 1,
                    Text = "CONSTRAINT " + ProjectItemBase.QuoteName(x.Name) + " UNIQUE "
                        + (x.IsClustered || x.Options == IndexKind.Clustered ? "CLUSTERED" : "NONCLUSTERED")
                        + " (" + string.Join(", ", (x.Columns ?? new List<KeyColumn>()).Select(c =>
                            ProjectItemBase.QuoteName(c.ColumnName) + (c.IsDescending ? " DESC" : " ASC"))) + ")",
                }));
            if (settings?.CheckCheckConstraints != false)
                entries.AddRange(table.CheckList.Select(x => new Entry
                {
                    Key = "CK:" + x.Name,
                    Kind = KindCheck,
                    Name = x.Name,
                    Position = 2,
                    Text = "CONSTRAINT " + ProjectItemBase.QuoteName(x.Name) + " CHECK "
                        + (x.IsNotForReplication ? "NOT FOR REPLICATION " : string.Empty) + x.Expression
                        + (x.IsDisabled ? Environment.NewLine + "-- DISABLED" : string.Empty),
                }));
            if (settings?.CheckDefaultConstraints != false)
                entries.AddRange(table.DefaultConstraintList.Select(x => new Entry
                {
                    Key = "DF:" + x.ColumnName,
                    Kind = KindDefault,
                    Name = x.Name,
                    Position = 3,
                    Text = (x.IsSystemNamed ? string.Empty : "CONSTRAINT " + ProjectItemBase.QuoteName(x.Name) + " ")
                        + "DEFAULT " + x.Expression + " FOR " + ProjectItemBase.QuoteName(x.ColumnName),
                }));
            if (settings?.CheckFkConstraints != false)
                entries.AddRange(table.ForeignKeyList.Select(x => new Entry
                {
                    Key = "FK:" + x.Name,
                    Kind = KindForeignKey,
                    Name = x.Name,
                    Position = 4,
                    Text = ForeignKeyText(x),
                }));
            return entries;
        }

        /// <summary>
        /// "CONSTRAINT [FK_A_B] FOREIGN KEY ([BId]) REFERENCES [dbo].[B] ([Id]) ON DELETE CASCADE".
        /// </summary>
        private static string ForeignKeyText(ForeignKey key)
        {
            // Null ColumnPairs gives empty column lists. The referenced table comes from the
            // linked table's bracketed name, else from the first pair's referenced table name.
            var pairs = key.ColumnPairs ?? new List<ForeignKey.ForeignKeyColumnPair>();
            var text = "CONSTRAINT " + ProjectItemBase.QuoteName(key.Name) + " FOREIGN KEY ("
                + string.Join(", ", pairs.Select(x => ProjectItemBase.QuoteName(x.ParentColumnName))) + ") REFERENCES "
                + (key.ReferencedTable?.BracketName
                    ?? ProjectItemBase.QuoteName(pairs.Select(x => x.ReferencedTableName).FirstOrDefault()))
                + " (" + string.Join(", ", pairs.Select(x => ProjectItemBase.QuoteName(x.ReferencedColumnName))) + ")";
            // NO ACTION is never written, so a key with both actions at NoAction ends at its
            // column list, apart from replication and disabled markers.
            if (key.DeleteAction != ForeignKey.CascadeAction.NoAction)
                text += " ON DELETE " + ActionText(key.DeleteAction);
            if (key.UpdateAction != ForeignKey.CascadeAction.NoAction)
                text += " ON UPDATE " + ActionText(key.UpdateAction);
            if (key.IsNotForReplication)
                text += " NOT FOR REPLICATION";
            if (key.IsDisabled)
                text += Environment.NewLine + "-- DISABLED";
            return text;
        }

        /// <summary>
        /// Any value outside the three cases maps to "NO ACTION"; ForeignKeyText calls this only
        /// for actions other than NoAction.
        /// </summary>
        internal static string ActionText(ForeignKey.CascadeAction action)
        {
            switch (action)
            {
                case ForeignKey.CascadeAction.Cascade:
                    return "CASCADE";
                case ForeignKey.CascadeAction.SetNull:
                    return "SET NULL";
                case ForeignKey.CascadeAction.SetDefault:
                    return "SET DEFAULT";
                default:
                    return "NO ACTION";
            }
        }

        private static string ChangeTrackingText(TableChangeTracking tracking)
        {
            // Example: auto cleanup on and RetentionText "2 DAYS" give "CHANGE_TRACKING = ON
            // (AUTO_CLEANUP = ON, RETENTION = 2 DAYS)"; an empty RetentionText leaves out the
            // RETENTION part.
            var text = "CHANGE_TRACKING = ON (AUTO_CLEANUP = " + (tracking.IsAutoCleanup ? "ON" : "OFF");
            if (!string.IsNullOrEmpty(tracking.RetentionText))
                text += ", RETENTION = " + tracking.RetentionText;
            return text + ")";
        }

        private static DataTable ByName(string name, IEnumerable<Entry> left, IEnumerable<Entry> right)
        {
            var table = NewTable(name, false);
            // Sorting by name ignoring case discards the left-then-right order that Match
            // produces.
            foreach (var pair in Match(left, right).OrderBy(x => (x.Item1 ?? x.Item2).Name, StringComparer.OrdinalIgnoreCase))
                AddRow(table, State(pair.Item1, pair.Item2), pair.Item1, pair.Item2);
            return table;
        }

        /// <summary>
        /// The left entries in their order, then those only on the right.
        /// </summary>
        private static List<Tuple<Entry, Entry>> Match(IEnumerable<Entry> left, IEnumerable<Entry> right)
        {
            // Keys are compared ignoring case, and a null key counts as the empty string. Among
            // right entries with the same key, only the first is kept here; later ones stay
            // unmatched and end up as right-only rows.
            var rightByKey = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
            var rightList = right.ToList();
            foreach (var entry in rightList)
            {
                if (!rightByKey.ContainsKey(entry.Key ?? string.Empty))
                    rightByKey.Add(entry.Key ?? string.Empty, entry);
            }
            var pairs = new List<Tuple<Entry, Entry>>();
            var matched = new HashSet<Entry>();
            foreach (var entry in left)
            {
                Entry other;
                // The matched set stops two left entries with the same key from taking one right
                // entry. Example: left X and x, right X give (X, X) and then (x, null).
                if (rightByKey.TryGetValue(entry.Key ?? string.Empty, out other) && !matched.Contains(other))
                {
                    matched.Add(other);
                    pairs.Add(Tuple.Create(entry, other));
                }
                else
                {
                    pairs.Add(Tuple.Create(entry, (Entry)null));
                }
            }
            // Right entries no left entry took are appended in their own order. Entry does not
            // override Equals, so the set compares by reference.
            pairs.AddRange(rightList.Where(x => !matched.Contains(x)).Select(x => Tuple.Create((Entry)null, x)));
            return pairs;
        }

        private static string State(Entry left, Entry right)
        {
            if (right == null)
                return StateLeftNew;
            if (left == null)
                return StateRightNew;
            // The comparison is ordinal, so any difference in case or whitespace marks the pair
            // Changed, even though names match ignoring case.
            return string.Equals(left.Text, right.Text, StringComparison.Ordinal) ? StateUnchanged : StateChanged;
        }

        private static DataTable NewTable(string name, bool withPositions)
        {
            var table = new DataTable(name);
            table.Columns.Add(StateColumn, typeof(string));
            table.Columns.Add(NameColumn, typeof(string));
            // The resulting column order is State, Name, LeftPosition, Left, RightPosition, Right,
            // with the position columns present only when requested.
            if (withPositions)
                table.Columns.Add(LeftPositionColumn, typeof(int));
            table.Columns.Add(LeftColumn, typeof(string));
            if (withPositions)
                table.Columns.Add(RightPositionColumn, typeof(int));
            table.Columns.Add(RightColumn, typeof(string));
            return table;
        }

        private static DataRow AddRow(DataTable table, string state, Entry left, Entry right)
        {
            var row = table.NewRow();
            row[StateColumn] = state;
            // The name comes from the left entry when present, so a right name that differs only
            // in case is not shown.
            row[NameColumn] = (left ?? right).Name;
            row[LeftColumn] = (object)left?.Text ?? DBNull.Value;
            row[RightColumn] = (object)right?.Text ?? DBNull.Value;
            table.Rows.Add(row);
            return row;
        }
    }
}
