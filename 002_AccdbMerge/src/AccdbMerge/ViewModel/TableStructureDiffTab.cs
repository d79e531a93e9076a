/*
 * Tab view model that compares the structure of two tables. Setting _openArg runs Open, which
 * resolves the left and right Table from the two projects, sets the tab key and caption, fills
 * five DataTables (columns, constraints, indexes, triggers, change tracking) through
 * RowData.FillRows, and expands the column list. The view hands in three callbacks through
 * JoinView; the row-selection setters and the text-diff command invoke them without a null check,
 * so JoinView must run before either is used. Selecting rows in a list builds a TextDiffTab of
 * those rows' two sides, and the commands open a whole-table text diff, a data diff or an all-rows
 * query.
 */
using System;
using System.ComponentModel;
using MssqlMerge.Data;
using MssqlMerge.UI.Controls;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using MssqlMerge.UI;
using MssqlMerge.Data.Queries;

namespace AccdbMerge.ViewModel
{
	public partial class TableStructureDiffTab : TabBase, IDialogWindow
	{
		// Giving the open argument opens the tab on its table pair (see Open).
		internal OpenArg _openArg { get => _openArgValue; set { _openArgValue = value; Open(); } }
		/// <summary>
		/// Backing store only: write through _openArg so that Open runs, because setting this field
		/// alone loads nothing.
		/// </summary>
		private OpenArg _openArgValue;

		private ImageBrush _scrollBackgroundBrush;

		// Table information
		internal Table LeftTable
		{
			get;
			private set;
		}
		internal Table RightTable
		{
			get;
			private set;
		}
		/// <summary>
		/// True only when both tables were found; it gates CmdOpenInQrd.
		/// </summary>
		private bool _haveTables;

		// Callbacks for parent UI
		private Func<bool, bool, bool>  _selectTable;
		/// <summary>
		/// Set by JoinView. The row setters pass false as the first argument only for the column
		/// list, and pass as the second argument whether their own list is expanded.
		/// </summary>
		private Action<bool, bool>      _selectField;
		private Action                  _updateTableCaption;

		// DiffPlex TextDiff for matching columns with differences 
		public TextDiffTab TextDiff
		{
			get;
			set;
		}

		// Data for WPF list views form data table
		private DataTable _FieldData;
		private DataTable _FieldDataRow;
		private DataTable _ConstraintData;
		private DataTable _ConstraintDataRow;
		private DataTable _IndexData;
		private DataTable _IndexDataRow;
		private DataTable _TriggerData;
		private DataTable _TriggerDataRow;
		private DataTable _ChangeTrackingData;
		private DataTable _ChangeTrackingDataRow;

		// Column sort order  which changes how the data table is built
		private ColumnOrderType _columnOrder;

		// Fold out state
		private bool _listColumnsExpanded;
		private bool _listConstraintsExpanded;
		private bool _listIndexesExpanded;
		private bool _listTriggersExpanded;
		private bool _listChangeTrackingExpanded;

		// Commands
		private RelayCommand _cmdCompareData;
		private RelayCommand _cmdOpenInQrd;
		private RelayCommand _cmdTableTextCompare;
		private RelayCommand _cmdDrillDown;

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Resources/Icons/20-dbdiff.png";
			}
		}

		public ImageBrush ScrollBackground
		{
			get
			{
				return _scrollBackgroundBrush;
			}
			set
			{
				_scrollBackgroundBrush = value;
				OnChanged(nameof(ScrollBackground));
			}
		}

		public System.Windows.Input.ICommand CmdCompareData
		{
			get
			{
				if (_cmdCompareData == null)
					_cmdCompareData = new RelayCommand(
						obj => CmdCompareDataExecuted(),
						canExecute => CanCompareData
					);
				return _cmdCompareData;
			}
		}
		public bool CanCompareData
		{
			get
			{
				// CmdTableTextDiff uses the same CanCompareTables rule, so both commands are
				// enabled for the same table pairs.
				return MssqlMerge.Data.Compare.CanCompareTables(this.LeftTable, this.RightTable);
			}
		}

		public System.Windows.Input.ICommand CmdOpenInQrd
		{
			get
			{
				if (_cmdOpenInQrd == null)
					_cmdOpenInQrd = new RelayCommand(
						obj => CmdOpenInQrdExecuted(),
						canExecute => CanOpenInQrd
					);
				return _cmdOpenInQrd;
			}
		}
		public bool CanOpenInQrd
		{
			get
			{
				return _haveTables;
			}
		}

		/// <summary>
		/// Input arguments to open this tab with
		/// </summary>
		public class OpenArg
		{
			public string TableName { get; private set; }
			public CompareSelectedNames SelectedNames { get; set; }

			/// <summary>
			/// Key for the Diffkey that uniquely identifies a tab in the tab collection.
			/// Different versions of the diff and use cases may require opening several tables
			/// for the same table name.
			/// </summary>
			public string TabKey
			{
				get
				{
					// With no selected names the key is the bare table name, so two opens of one
					// name share a tab; with names the key is built from both names, so different
					// pairs get different tabs.
					if (SelectedNames == null)
					{
						return TableName;
					}

					// Generate a unique diffkey from the diffkeys of the left and right tables
					return Diffkey.CreateDiffkey(
						ProjectItemType.TablesStructure,
						SelectedNames.Name1,
						SelectedNames.Name2);
				}
			}
		};

		public enum ListType
		{
			Columns,
			Constraints,
			Indexes,
			Triggers,
			ChangeTracking,
		}

		/// <summary>
		/// Triggers WPF callback to select the current tab
		/// </summary>
		public bool SelectTableTab(bool makeCurrent, bool focusControl)
		{
			// Invokes the view's callback directly, so it needs JoinView to have run first.
			return _selectTable(makeCurrent, focusControl);
		}
		public void UpdateTableCaption()
		{
			_updateTableCaption();
		}

		/// <summary>
		/// Updates the column order display
		/// </summary>
		public ColumnOrderType ColumnOrder
		{
			get
			{
				return _columnOrder;
			}
			set
			{
				// FillRows runs after SetProperty whatever its result, so every set refills all
				// five lists, even when the value is unchanged.
				SetProperty(ref _columnOrder, value);

				// Regenerate the rows as they are sorted based on this property
				RowData.FillRows(this);
			}
		}

		#region Support for listview row selections

		public DataTable FieldData
		{
			get
			{
				return _FieldData;
			}
			set
			{
				SetProperty(ref _FieldData, value);
			}
		}
		public DataTable FieldDataRow
		{
			get
			{
				return _FieldDataRow;
			}
			set
			{
				// The view is told about the selection before the new row table is stored.
				_selectField(false, IsColumnsExpanded);

				DataTable v = value;
				SetProperty(ref _FieldDataRow, v);

				// Each selection replaces TextDiff with a diff of just the selected rows, or with
				// null when no rows are selected (see InitTextDiff).
				TextDiff = InitTextDiff(v);
			}
		}
		public DataTable ConstraintsData
		{
			get
			{
				return _ConstraintData;
			}
			set
			{
				SetProperty(ref _ConstraintData, value);
			}
		}
		public DataTable ConstraintsDataRow
		{
			get
			{
				return _ConstraintDataRow;
			}
			set
			{
				_selectField(true, IsConstraintsExpanded);

				DataTable v = value;
				SetProperty(ref _ConstraintDataRow, v);

				TextDiff = InitTextDiff(v);
			}
		}
		public DataTable IndexData
		{
			get
			{
				return _IndexData;
			}
			set
			{
				SetProperty(ref _IndexData, value);
			}
		}
		public DataTable IndexDataRow
		{
			get
			{
				return _IndexDataRow;
			}
			set
			{
				_selectField(true, IsIndexesExpanded);

				DataTable v = value;
				SetProperty(ref _IndexDataRow, v);

				TextDiff = InitTextDiff(v);
			}
		}

		public DataTable TriggersData
		{
			get
			{
				return _TriggerData;
			}
			set
			{
				SetProperty(ref _TriggerData, value);
			}
		}
		public DataTable TriggersDataRow
		{
			get
			{
				return _TriggerDataRow;
			}
			set
			{
				_selectField(true, IsTriggersExpanded);

				DataTable v = value;
				SetProperty(ref _TriggerDataRow, v);

				TextDiff = InitTextDiff(v);
			}
		}

		public DataTable ChangeTrackingData
		{
			get
			{
				return _ChangeTrackingData;
			}
			set
			{
				SetProperty(ref _ChangeTrackingData, value);
			}
		}
		public DataTable ChangeTrackingDataRow
		{
			get
			{
				return _ChangeTrackingDataRow;
			}
			set
			{
				_selectField(true, IsChangeTrackingExpanded);

				DataTable v = value;
				SetProperty(ref _ChangeTrackingDataRow, v);

				TextDiff = InitTextDiff(v);
			}
		}


		#endregion

		#region Show/hide controls

		public bool IsColumnsExpanded
		{
			get
			{
				return _listColumnsExpanded;
			}
			set
			{
				SetProperty(ref _listColumnsExpanded, value);

				// Expanding one list collapses the other four, so at most one list is open; the
				// nested sets pass false and so do not cascade back. Collapsing a list changes
				// nothing else.
				if (_listColumnsExpanded)
				{
					IsConstraintsExpanded = false;
					IsIndexesExpanded = false;
					IsTriggersExpanded = false;
					IsChangeTrackingExpanded = false;
				}
			}
		}
		public bool IsConstraintsExpanded
		{
			get
			{
				return _listConstraintsExpanded;
			}
			set
			{
				SetProperty(ref _listConstraintsExpanded, value);

				if (_listConstraintsExpanded)
				{
					IsColumnsExpanded = false;
					IsIndexesExpanded = false;
					IsTriggersExpanded = false;
					IsChangeTrackingExpanded = false;
				}
			}
		}
		public bool IsIndexesExpanded
		{
			get
			{
				return _listIndexesExpanded;
			}
			set
			{
				SetProperty(ref _listIndexesExpanded, value);

				if (_listIndexesExpanded)
				{
					IsColumnsExpanded = false;
					IsConstraintsExpanded = false;
					IsTriggersExpanded = false;
					IsChangeTrackingExpanded = false;
				}
			}
		}
		public bool IsTriggersExpanded
		{
			get
			{
				return _listTriggersExpanded;
			}
			set
			{
				SetProperty(ref _listTriggersExpanded, value);

				if (_listTriggersExpanded)
				{
					IsColumnsExpanded = false;
					IsConstraintsExpanded = false;
					IsIndexesExpanded = false;
					IsChangeTrackingExpanded = false;
				}
			}
		}
		public bool IsChangeTrackingExpanded
		{
			get
			{
				return _listChangeTrackingExpanded;
			}
			set
			{
				SetProperty(ref _listChangeTrackingExpanded, value);

				if (_listChangeTrackingExpanded)
				{
					IsColumnsExpanded = false;
					IsConstraintsExpanded = false;
					IsIndexesExpanded = false;
					IsTriggersExpanded = false;
				}
			}
		}
		#endregion

		#region Commands

		public System.Windows.Input.ICommand CmdTableTextDiff
		{
			get
			{
				// Command to invoke a diff on two selected table names
				if (_cmdTableTextCompare == null)
					_cmdTableTextCompare = new RelayCommand(
						obj =>
						{
							// The caption is refreshed through the parent callback first.
							_updateTableCaption();
							// The tab then opens the text diff of the two tables' scripts.
							OpenTableTextDiff();
						},
						canExecute => CanTableTextDiff
					);
				return _cmdTableTextCompare;
			}
		}
		public bool CanTableTextDiff
		{
			get
			{
				return MssqlMerge.Data.Compare.CanCompareTables(this.LeftTable, this.RightTable);
			}
		}

		public System.Windows.Input.ICommand CmdDrillDown
		{
			get
			{
				// Command to invoke a diff on two selected table names
				if (_cmdDrillDown == null)
					_cmdDrillDown = new RelayCommand(
						obj => CmdDrillDownExecuted()
					);
				return _cmdDrillDown;
			}
		}

		/// <summary>
		/// The five list tables in the order columns, change tracking, indexes, constraints,
		/// triggers; this differs from the order of ExportData.
		/// </summary>
		private DataTable[] BatchSelectTables
		{
			get
			{
				return new DataTable[] {
					_FieldData,
					_ChangeTrackingData,
					_IndexData,
					_ConstraintData,
					_TriggerData,
				};
			}
		}

		/// <summary>
		/// Sheet-name and table pairs in the order columns, constraints, indexes, triggers, change
		/// tracking; a list that has not been filled yet goes in as null.
		/// </summary>
		internal List<Tuple<string, DataTable>> ExportData
		{
			get
			{
				var data = new List<Tuple<string, DataTable>>();
				data.Add(new Tuple<string, DataTable>(CompareConstants.ColumnsSheetName, FieldData));
				data.Add(new Tuple<string, DataTable>(CompareConstants.ConstraintsSheetName, ConstraintsData));
				data.Add(new Tuple<string, DataTable>(CompareConstants.IndexesSheetName, IndexData));
				data.Add(new Tuple<string, DataTable>(CompareConstants.TriggersSheetName, TriggersData));
				data.Add(new Tuple<string, DataTable>(CompareConstants.CtSheetName, ChangeTrackingData));
				return data;
			}
		}

		#endregion

#region SelectableListItem for WPF databinding

		/// <summary>
		/// IsSelectable mirrors IsVisible, and IsReadOnly is its negation, so a hidden item is
		/// read-only and cannot be selected.
		/// </summary>
		internal class SelectableListItem<T> where T : Enum
		{
			public T Kind { get; set; }
			public string Name { get; set; }

			public bool IsSelected { get; set; }
			public bool IsSelectable
			{
				get
				{
					return IsVisible;
				}
			}

			public bool IsVisible { get; set; }
			public bool IsExpanded { get; set; }

			public string Description { get; set; }
			public object Tag { get; set; }
			public object Data { get; set; }
			public bool IsReadOnly
			{
				get
				{
					return !IsSelectable;
				}
			}
		}
#endregion

		internal static class RowData
		{
			/// <summary>
			/// The model's lists are taken by position 0 to 4, so TableStructureRows.All must keep
			/// that order. They are built from the current ColumnOrder and the table-structure
			/// settings.
			/// </summary>
			internal static void FillRows(TableStructureDiffTab tab)
			{
				// The lists come from the model (TableStructureRows), in export order.
				var lists = TableStructureRows.All(tab.LeftTable, tab.RightTable, tab.ColumnOrder,
					AccdbMerge.Common.Settings.Instance.TableStructureDiff);
				tab.FieldData = lists[0];
				tab.ConstraintsData = lists[1];
				tab.IndexData = lists[2];
				tab.TriggersData = lists[3];
				tab.ChangeTrackingData = lists[4];
			}
		}

		/// <summary>
		/// The last selection handed to InitTextDiff, kept so that CmdDrillDown can rebuild the
		/// same diff later.
		/// </summary>
		private DataTable _selectedRows;

		private TextDiffTab InitTextDiff(DataTable selectedRows)
		{
			// The selection is stored before the empty check, so clearing the selection also
			// clears what drill-down will use.
			_selectedRows = selectedRows;
			if (selectedRows == null || selectedRows.Rows.Count == 0)
				return null;
			// Rows named Id and Name give "Id, Name", which is appended to both the caption and
			// the diff key, so different selections of the same pair become different tabs.
			var names = string.Join(", ",
				selectedRows.Rows.Cast<DataRow>().Select(x => x[TableStructureRows.NameColumn] as string));
			var tab = new TextDiffTab
			{
				_openArg = new TextDiffTab.OpenArg(ProjectItemType.TablesStructure, TableCaption + ": " + names)
				{
					Diffkey = Diffkey.CreateDiffkey(ProjectItemType.TablesStructure, LeftTable?.BracketName,
						RightTable?.BracketName) + ": " + names,
				},
				TextLeft = TableStructureRows.SideText(selectedRows, false),
				TextRight = TableStructureRows.SideText(selectedRows, true),
			};
			// The diff is computed right away; CreateDiff also takes the tab key and display name
			// from the open argument.
			tab.CreateDiff();
			return tab;
		}

		private void Open()
		{
			var names = _openArg?.SelectedNames;
			// Without selected names both sides use TableName, with the left side looked up in the
			// left project and the right side in the right project. With names, IsRight1 and
			// IsRight2 pick the project for each side, so both sides can come from the same
			// project.
			LeftTable = FindTable(names != null && names.IsRight1, names != null ? names.Name1 : _openArg?.TableName);
			RightTable = FindTable(names == null || names.IsRight2, names != null ? names.Name2 : _openArg?.TableName);
			_haveTables = LeftTable != null && RightTable != null;
			TabKey = _openArg?.TabKey;
			DisplayName = TableCaption;
			RowData.FillRows(this);
			// Opening always ends with the column list expanded, which collapses the other lists.
			IsColumnsExpanded = true;
		}

		private static Table FindTable(bool right, string name)
		{
			var project = right ? Project.Right : Project.Left;
			// A missing project or an empty name gives null instead of a lookup.
			return project == null || string.IsNullOrEmpty(name) ? null : FindByName(project.Tables, name);
		}

		private string TableCaption
		{
			get
			{
				// Each side falls back from the found table's name to the selected name and then
				// to the bare table name, so the caption still shows what was asked for when a
				// table is not found.
				var left = LeftTable?.Name ?? _openArg?.SelectedNames?.Name1 ?? _openArg?.TableName;
				var right = RightTable?.Name ?? _openArg?.SelectedNames?.Name2 ?? _openArg?.TableName;
				return PairCaption(left, right);
			}
		}

		/// <summary>
		/// Must run before any row is selected or the text-diff command is used, since those invoke
		/// these delegates directly.
		/// </summary>
		internal void JoinView(Func<bool, bool, bool> selectTable, Action<bool, bool> selectField, Action updateTableCaption)
		{
			_selectTable = selectTable;
			_selectField = selectField;
			_updateTableCaption = updateTableCaption;
		}

		internal void RefreshCaption()
		{
			DisplayName = TableCaption;
		}

		private void OpenTableTextDiff()
		{
			// The whole-table diff compares the two tables' Text. Selected names are passed on
			// only when this tab was opened with them, and their IsRight flags are copied over.
			var tab = new TextDiffTab
			{
				_openArg = new TextDiffTab.OpenArg(ProjectItemType.TablesStructText, TableCaption)
				{
					// Text diffs name their tables bare, as their data compare reads them.
					SelectedNames = _openArg?.SelectedNames == null ? null
						: new CompareSelectedNames { Name1 = LeftTable?.Name, Name2 = RightTable?.Name,
						IsRight1 = _openArg.SelectedNames.IsRight1, IsRight2 = _openArg.SelectedNames.IsRight2 },
					SelectedObjects = new CompareSelectedObjects { Item1 = LeftTable, Item2 = RightTable },
					Diffkey = Diffkey.CreateTabkey(ProjectItemType.TablesStructText, LeftTable?.BracketName,
						RightTable?.BracketName),
				},
				TextLeft = LeftTable?.Text,
				TextRight = RightTable?.Text,
			};
			tab.CreateDiff();
			// CreateDiff has already run, so the new tab has its key and name before the parent
			// opens it.
			Parent.OpenTab(tab);
		}

		private void CmdCompareDataExecuted()
		{
			OpenDataDiff(MssqlMerge.Data.BatchTableComparison.GetDisplayName(LeftTable),
				MssqlMerge.Data.BatchTableComparison.GetDisplayName(RightTable));
		}

		private void CmdOpenInQrdExecuted()
		{
			// Both tables are dereferenced without a check; CanOpenInQrd keeps the command
			// disabled unless both were found.
			OpenAllRowsQuery(TableCaption, LeftTable.BracketName, RightTable.BracketName);
		}

		private void CmdDrillDownExecuted()
		{
			// Rebuilds the diff of the last selected rows; with no rows selected it falls back to
			// the whole-table text diff.
			var tab = InitTextDiff(_selectedRows);
			if (tab == null)
			{
				OpenTableTextDiff();
				return;
			}
			Parent.OpenTab(tab);
		}

	} // TableStructureDiffTab
}
