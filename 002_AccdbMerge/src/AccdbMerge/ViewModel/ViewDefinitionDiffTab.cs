/*
 * Shows the difference between two views, one per side, as expandable lists: definition, indexes,
 * triggers and columns. Assigning _openArg runs Open, which resolves the two views from passed
 * objects or by name in the left and right projects, names the tab, and builds the definition rows
 * and their text preview. Each list is built from ViewDefinitionRows (or, for columns, read
 * through a project) when first expanded, and the list built last replaces the TextDiff preview.
 * Collapsing the indexes or triggers list drops its data and the preview. BatchSelectTables and
 * ExportData gather all four lists for export, and the commands open data, query or text diffs of
 * the same pair.
 */
using MssqlMerge.Data;
using AccdbMerge.ElementExtensions;
using MssqlMerge.Resources;
using MssqlMerge.Diff.Data;
using MssqlMerge.Diff.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataRowView = System.Data.DataRowView;

namespace AccdbMerge.ViewModel
{
    public partial class ViewDefinitionDiffTab : TabBase, IDialogWindow
    {

        /// <summary>
        /// Names the view pair to open. TabKey here is the pluralized type only; Open appends the
        /// two view names to it.
        /// </summary>
        public class OpenArg
        {
            public ProjectItemType ProjectItemType { get; private set; }

            public string TableName { get; private set; }

            public CompareSelectedNames SelectedNames { get; set; }
            public CompareSelectedObjects SelectedObjects { get; set; }

            /// <summary>The two views go in SelectedObjects (Item1 left, Item2 right) or, by name, in SelectedNames.</summary>
            public OpenArg(ProjectItemType projectItemType, string tableName)
            {
                ProjectItemType = projectItemType;
                TableName = tableName;
            }

            public string TabKey
            {
                get
                {
                    return $"{this.ProjectItemType.Pluralize()}";
                }
            }
        }

        public override string IconPath
        {
            get
            {
                // Any missing link in the chain gives false and the plain table icon; the name
                // comparison ignores case.
                bool differs = Config.Left?.ObjectListTables?.IsProjectItemDifferent(this._openArg?.TableName, StringComparison.OrdinalIgnoreCase) == true;
                return differs ? "/Images/TableDifferent_16.ico" : "/Images/Table_16.ico";
            }
        }

        public ImageBrush ScrollBackground
        {
            get
            {
                return this._scrollBackground;
            }
            set
            {
                this._scrollBackground = value;
                this.OnPropertyChanged(nameof(this.ScrollBackground));
            }
        }

        // Giving the open argument opens the tab on its two views (see Open).
        internal OpenArg _openArg { get => _openArgValue; set { _openArgValue = value; Open(); } }
        private OpenArg _openArgValue;
        private ImageBrush _scrollBackground;
        /// <summary>
        /// Set while ColumnOrder rebuilds FieldDataRow.
        /// </summary>
        private bool _isInitializing;
        private Func<bool, bool> _canShowOrHide;
        private Action<bool, bool> _doShowOrHide;
        private Action _onApply;


        /// <summary>
        /// The two compared views; either one is null when Open could not resolve it.
        /// </summary>
        internal MssqlMerge.Data.View LeftTable
        {
            get;
            private set;
        }

        internal MssqlMerge.Data.View RightTable
        {
            get;
            private set;
        }

        private TextDiffTab _textDiff;
        public TextDiffTab TextDiff
        {
            get
            {
                return this._textDiff;
            }
            set
            {
                this._textDiff = value;
            }
        }

        private System.Threading.Timer _forceShowTextPreviewTimer;
        private GridLength _showTextPreviewHeight;
        public GridLength ObjectListShowTextPreviewHeight
        {
            get
            {
                return this._showTextPreviewHeight;
            }
            set
            {
                this._showTextPreviewHeight = value;
            }
        }

        private const int ForceShowTextPreviewDelayTime = 500;

        private RelayCommand _cmdCompareData;
        public ICommand CmdCompareData
        {
            get
            {
                if (this._cmdCompareData == null)
                {
                    this._cmdCompareData = new RelayCommand(arg => this.CompareData());
                }
                return this._cmdCompareData;
            }
        }
        /// <summary>
        /// Both views are needed; CanOpenInQrd applies the same rule.
        /// </summary>
        public bool CanCompareData
        {
            get
            {
                return this.LeftTable != null && this.RightTable != null;
            }
        }

        private RelayCommand _cmdOpenInQrd;
        public ICommand CmdOpenInQrd
        {
            get
            {
                if (this._cmdOpenInQrd == null)
                {
                    this._cmdOpenInQrd = new RelayCommand(arg => this.OpenInQrd());
                }
                return this._cmdOpenInQrd;
            }
        }

        public bool CanOpenInQrd
        {
            get
            {
                return this.LeftTable != null && this.RightTable != null;
            }
        }

        private System.Data.DataTable _viewDefinitionData;
        public System.Data.DataTable ViewDefinitionData
        {
            get
            {
                return this._viewDefinitionData;
            }
            set
            {
                this._viewDefinitionData = value;
            }
        }

        private System.Data.DataTable _indexData;
        public System.Data.DataTable IndexData
        {
            get
            {
                return this._indexData;
            }
            set
            {
                this._indexData = value;
            }
        }

        private System.Data.DataTable _indexDataRow;
        public System.Data.DataTable IndexDataRow
        {
            get
            {
                return this._indexDataRow;
            }
            set
            {
                this._indexDataRow = value;
            }
        }

        private System.Data.DataTable _triggersData;
        public System.Data.DataTable TriggersData
        {
            get
            {
                return this._triggersData;
            }
            set
            {
                this._triggersData = value;
            }
        }

        private System.Data.DataTable _fieldData;
        public System.Data.DataTable FieldData
        {
            get
            {
                return this._fieldData;
            }
            set
            {
                this._fieldData = value;
            }
        }

        private System.Data.DataTable _fieldDataRow;
        public System.Data.DataTable FieldDataRow
        {
            get
            {
                return this._fieldDataRow;
            }
            set
            {
                this._fieldDataRow = value;
            }
        }

        private ColumnOrderType _columnOrder;
        public ColumnOrderType ColumnOrder
        {
            get
            {
                return this._columnOrder;
            }
            // Every assignment rebuilds FieldDataRow, even when the value is unchanged, and
            // IsColumnsExpanded relies on this to re-sort. Nothing is rebuilt before FieldData has
            // been read.
            set
            {
                this._columnOrder = value;
                if (this.FieldData != null)
                {
                    this._isInitializing = true;
                    try
                    {
                        switch (this.ColumnOrder)
                        {
                            case ColumnOrderType.AscendingName:
                                // Rows are ordered by column name and copied into a new table,
                                // leaving FieldData in its read order. For example, columns Id,
                                // Amount, Name come out as Amount, Id, Name.
                                var sortedResults = from originalRow in this.FieldData.AsEnumerable()
                                                    orderby (string)originalRow[MssqlColumnMetadata.ColumnName]
                                                    select originalRow;
                                var dataView = sortedResults.AsDataView();
                                this.FieldDataRow = dataView.ToTable();
                                break;
                            case ColumnOrderType.AscendingOrdinalPosition:
                                // Ordinal order shows the read table itself, unsorted.
                                this.FieldDataRow = this.FieldData;
                                break;
                        }
                    }
                    finally
                    {
                        // Reset in finally, so an exception while sorting does not leave the flag
                        // set.
                        this._isInitializing = false;
                    }
                }
            }
        }


        private bool _isViewDefinitionExpanded;
        public bool IsViewDefinitionExpanded
        {
            get
            {
                return this._isViewDefinitionExpanded;
            }
            set
            {
                this._isViewDefinitionExpanded = value;
                // The preview is cleared only when no definition rows exist; when rows exist, the
                // current preview is left alone.
                if (this.ViewDefinitionData == null)
                {
                    this.PopulateQueryTextDiff(null);
                }
            }
        }
        private bool _isIndexesExpanded;
        public bool IsIndexesExpanded
        {
            get
            {
                return this._isIndexesExpanded;
            }
            set
            {
                this._isIndexesExpanded = value;
                if (this.IsIndexesExpanded)
                {
                    // Index rows are built once per expansion and previewed; a second expand
                    // without a collapse keeps the existing rows and preview.
                    if (this.IndexData == null)
                    {
                        this.IndexData = ViewDefinitionRows.Indexes(this.LeftTable, this.RightTable,
                            Common.Settings.Instance.ViewDefinitionDiff);
                        this.PopulateQueryTextDiff(this.IndexData);
                    }
                }
                else
                {
                    // Collapsing drops the rows, so the next expand rebuilds them, and clears
                    // whatever preview is showing.
                    this.IndexData = null;
                    this.PopulateQueryTextDiff(null);
                }
            }
        }
        private bool _isTriggersExpanded;
        public bool IsTriggersExpanded
        {
            get
            {
                return this._isTriggersExpanded;
            }
            set
            {
                // Triggers follow the same rule as indexes: built once on expand, dropped on
                // collapse.
                this._isTriggersExpanded = value;
                if (this.IsTriggersExpanded)
                {
                    if (this.TriggersData == null)
                    {
                        this.TriggersData = ViewDefinitionRows.Triggers(this.LeftTable, this.RightTable,
                            Common.Settings.Instance.ViewDefinitionDiff);
                        this.PopulateQueryTextDiff(this.TriggersData);
                    }
                }
                else
                {
                    this.TriggersData = null;
                    this.PopulateQueryTextDiff(null);
                }
            }
        }
        private bool _isColumnsExpanded;
        public bool IsColumnsExpanded
        {
            get
            {
                return this._isColumnsExpanded;
            }
            set
            {
                this._isColumnsExpanded = value;
                if (this.IsColumnsExpanded)
                {
                    // The first expansion reads the columns. FieldData is then kept across
                    // collapses, and only FieldDataRow is cleared.
                    if (this.FieldData == null)
                    {
                        this.FieldData = this.ReadFieldData();
                        if (this.ColumnOrder == ColumnOrderType.AscendingOrdinalPosition
                            ||
                            this.ColumnOrder == ColumnOrderType.AscendingName)
                        {
                            // Assigning ColumnOrder runs its setter, which now has FieldData to
                            // sort; the last assignment restores the chosen order and leaves
                            // FieldDataRow built for it.
                            var order = this.ColumnOrder;
                            this.ColumnOrder = ColumnOrderType.AscendingName;
                            this.ColumnOrder = order;
                        }
                        else if (this.FieldData != null)
                        {
                            this.FieldDataRow = this.FieldData;
                        }
                        return;
                    }
                    if (this.ColumnOrder == ColumnOrderType.AscendingOrdinalPosition)
                    {
                        this.FieldDataRow = this.FieldData;
                        return;
                    }
                    // Assigning the current value reruns the setter, which rebuilds the sorted
                    // copy.
                    this.ColumnOrder = this.ColumnOrder;
                }
                else
                {
                    this.FieldDataRow = null;
                }
            }
        }

        private DataTable ReadFieldData()
        {
            // IsReady is false while the columns are read.
            this.Apply.IsReady = false;
            // Without a connection, the record limit is 50.
            var limit = App.AppInst.MainPage.Tabs.Connection?.PageSize ?? 50;
            // The right view's columns (the left's where the right has none) are read
            // through the side it comes from.
            var view = this.RightTable ?? this.LeftTable;
            var names = this._openArg?.SelectedNames;
            // For the right view this is the right project unless SelectedNames puts the second
            // name on the left. For the left view it is the left project unless SelectedNames puts
            // the first name on the right. This matches the lookups in Open.
            var project = (this.RightTable != null ? names == null || names.IsRight2 : names != null && names.IsRight1)
                ? Project.Right : Project.Left;
            var columns = project.SelectTableColumns(
                options: new MssqlOptions()
                {
                    ApplicationName = App.ApplicationName,
                    RecordLimit = limit
                },
                schemaName: view.OwnerSchema,
                tableName: view.Name,
                throwOnErrors: true,
                postPopulate: rowCount =>
                {
                    // Reaching the limit is reported as truncation; for example, with a limit of
                    // 50, a result of 50 rows shows 'First 50 fields shown.'
                    if (rowCount >= limit)
                    {
                        this.Apply.StatusMessage = $"First {limit} fields shown.";
                    }
                }
            );
            this.Apply.IsReady = true;
            return columns;
        }

        private RelayCommand _cmdTableTextDiff;
        public ICommand CmdTableTextDiff
        {
            get
            {
                if (this._cmdTableTextDiff == null)
                {
                    this._cmdTableTextDiff = new RelayCommand(arg =>
                    {
                        this.TableTextDiff();
                    });
                }
                return this._cmdTableTextDiff;
            }
        }

        /// <summary>
        /// False while no definition rows exist, because null compared with 0 is false.
        /// </summary>
        public bool CanTableTextDiff
        {
            get
            {
                return this.ViewDefinitionData?.Rows.Count > 0;
            }
        }
        private RelayCommand _cmdDrillDown;
        public ICommand CmdDrillDown
        {
            get
            {
                if (this._cmdDrillDown == null)
                {
                    this._cmdDrillDown = new RelayCommand(arg => this.DrillDown());
                }
                return this._cmdDrillDown;
            }
        }

        private DataTable[] BatchSelectTables
        {
            get
            {
                if (this.ViewDefinitionData == null)
                {
                    return null;
                }
                // One timestamp variable is passed by ref through all four WithExportCellNames
                // calls.
                var created = DateTime.UtcNow;
                // Lists not expanded yet are built for the export; the read columns are kept.
                var settings = Common.Settings.Instance.ViewDefinitionDiff;
                // Tables are returned in the order Data, Indexes, Triggers, Columns.
                return new[] {
                    this.ViewDefinitionData.WithExportCellNames("Data", App.AppInst.ExportOptions, Config.AlwaysAutoWidthExport(), ref created, getTitle: null),
                    (this.IndexData ?? ViewDefinitionRows.Indexes(this.LeftTable, this.RightTable, settings))
                        .WithExportCellNames("Indexes", App.AppInst.ExportOptions, Config.AlwaysAutoWidthExport(), ref created, getTitle: null),
                    (this.TriggersData ?? ViewDefinitionRows.Triggers(this.LeftTable, this.RightTable, settings))
                        .WithExportCellNames("Triggers", App.AppInst.ExportOptions, Config.AlwaysAutoWidthExport(), ref created, getTitle: null),
                    (this.FieldData ?? (this.FieldData = this.ReadFieldData()))
                        .WithExportCellNames("Columns", App.AppInst.ExportOptions, Config.AlwaysAutoWidthExport(), ref created, getTitle: null)
                };
            }
        }

        internal List<Tuple<string, DataTable>> ExportData
        {
            get
            {
                // Each export entry is paired with the table name that WithExportCellNames set;
                // null, as BatchSelectTables, before the definition data is loaded.
                return this.BatchSelectTables?
                    .Select(t => new Tuple<string, DataTable>(t.TableName, t))
                    .ToList();
            }
        }

        /// <summary>
        /// Replaces the preview. Null clears it; any other table becomes a diff of its left and
        /// right side text, titled with the table's name.
        /// </summary>
        internal void PopulateQueryTextDiff(DataTable selectedRows)
        {
            if (selectedRows == null)
            {
                this.TextDiff = null;
                return;
            }
            this.TextDiff = this.CreateTextDiff(selectedRows.TableName,
                TableStructureRows.SideText(selectedRows, false),
                TableStructureRows.SideText(selectedRows, true));
        }

        private void Open()
        {
            var names = this._openArg?.SelectedNames;
            // A passed object is used when it is a View; otherwise the view is looked up by name.
            // Without SelectedNames, both sides look up TableName, the left view in the left
            // project and the right view in the right one.
            this.LeftTable = this._openArg?.SelectedObjects?.Item1 as MssqlMerge.Data.View
                ?? FindView(names != null && names.IsRight1, names != null ? names.Name1 : this._openArg?.TableName);
            this.RightTable = this._openArg?.SelectedObjects?.Item2 as MssqlMerge.Data.View
                ?? FindView(names == null || names.IsRight2, names != null ? names.Name2 : this._openArg?.TableName);
            // The key joins the type key with both bracketed names; a missing view leaves its part
            // empty, so the key can end in a dash.
            this.TabKey = this._openArg == null ? null
                : this._openArg.TabKey + "-" + this.LeftTable?.BracketName + "-" + this.RightTable?.BracketName;
            this.DisplayName = this.ViewCaption;
            this.ViewDefinitionData = ViewDefinitionRows.Definition(this.LeftTable, this.RightTable);
            // The field is set directly, so the IsViewDefinitionExpanded setter, which can clear
            // the preview, does not run before the preview is built.
            this._isViewDefinitionExpanded = true;
            this.PopulateQueryTextDiff(this.ViewDefinitionData);
        }

        /// <summary>
        /// Returns null when that side has no project or no name is given; otherwise searches the
        /// project's Queries by name.
        /// </summary>
        private static MssqlMerge.Data.View FindView(bool right, string name)
        {
            var project = right ? Project.Right : Project.Left;
            return project == null || string.IsNullOrEmpty(name) ? null : FindByName(project.Queries, name);
        }

        /// <summary>"Orders_View" for one name, "V1 / V2" when the sides differ.</summary>
        private string ViewCaption
        {
            get
            {
                var left = this.LeftTable?.Name ?? this._openArg?.SelectedNames?.Name1 ?? this._openArg?.TableName;
                var right = this.RightTable?.Name ?? this._openArg?.SelectedNames?.Name2 ?? this._openArg?.TableName;
                return PairCaption(left, right);
            }
        }

        /// <summary>The names the text diff's data compare reads the two views by.</summary>
        private CompareSelectedValues SelectedViews => this.LeftTable == null || this.RightTable == null ? null
            : new CompareSelectedValues { Value1 = this.LeftTable.Name, Value2 = this.RightTable.Name };

        /// <summary>
        /// Builds a text diff for one list without opening it. The caption and key get ': ' plus
        /// the list name, so each list's preview is told apart.
        /// </summary>
        private TextDiffTab CreateTextDiff(string listName, string left, string right)
        {
            var tab = new TextDiffTab
            {
                _openArg = new TextDiffTab.OpenArg(ProjectItemType.ViewsDbo, this.ViewCaption + ": " + listName)
                {
                    SelectedValues = this.SelectedViews,
                    SelectedObjects = new CompareSelectedObjects { Item1 = this.LeftTable, Item2 = this.RightTable },
                    Diffkey = Diffkey.CreateDiffkey(ProjectItemType.ViewsDbo, this.LeftTable?.BracketName,
                        this.RightTable?.BracketName) + ": " + listName,
                },
                TextLeft = left,
                TextRight = right,
            };
            // Called after the initializer, so both texts are set when the view diff is built.
            tab.CreateViewDiff();
            return tab;
        }

        /// <summary>
        /// Opens a data comparison using the display names of both views.
        /// </summary>
        private void CompareData()
        {
            this.OpenDataDiff(MssqlMerge.Data.BatchTableComparison.GetDisplayName(this.LeftTable),
                MssqlMerge.Data.BatchTableComparison.GetDisplayName(this.RightTable));
        }

        private void OpenInQrd()
        {
            // Dereferences both views, so both must be set, which is what CanOpenInQrd reports.
            this.OpenAllRowsQuery(this.ViewCaption, this.LeftTable.BracketName, this.RightTable.BracketName);
        }

        private void TableTextDiff()
        {
            // Unlike the list previews, this diff compares the full view text, is keyed by
            // CreateTabkey without a list suffix, and is opened in the parent.
            var tab = new TextDiffTab
            {
                _openArg = new TextDiffTab.OpenArg(ProjectItemType.ViewsDbo, this.ViewCaption)
                {
                    SelectedNames = this._openArg?.SelectedNames,
                    SelectedObjects = new CompareSelectedObjects { Item1 = this.LeftTable, Item2 = this.RightTable },
                    SelectedValues = this.SelectedViews,
                    Diffkey = Diffkey.CreateTabkey(ProjectItemType.ViewsDbo, this.LeftTable?.BracketName,
                        this.RightTable?.BracketName),
                },
                TextLeft = this.LeftTable?.Text,
                TextRight = this.RightTable?.Text,
            };
            tab.CreateViewDiff();
            this.Parent.OpenTab(tab);
        }

        /// <summary>Without a preview, the diff of the definitions.</summary>
        private void DrillDown()
        {
            if (this.TextDiff == null)
            {
                this.TableTextDiff();
                return;
            }
            // An existing preview is opened as a tab of its own in the parent.
            this.Parent.OpenTab(this.TextDiff);
        }

        /// <summary>
        /// The numbering follows the order of the tables in BatchSelectTables.
        /// </summary>
        public enum ListType
        {
            ViewDefinition = 0,
            Indexes = 1,
            Triggers = 2,
            Columns = 3
        }
    }
}
