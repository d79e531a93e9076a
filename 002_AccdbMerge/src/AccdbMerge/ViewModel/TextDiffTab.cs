/*
 * Tab view model for a side-by-side text diff. Callers set _openArg, TextLeft and TextRight, then
 * call CreateDiff or CreateViewDiff. That builds a SideBySideTextDiff from the current compare
 * options and custom normalizers, copies its counts into bindable properties, wraps it in a TdDiff
 * and invokes the view's refresh callback. The ignore-option setters and ApplyCompareOptions
 * rebuild the diff whenever an option changes, and TrySave writes the options back to the
 * settings. Commands open follow-on tabs for data, table structure, view definitions and compare
 * settings, using the names, objects and values in the open argument. The navigation methods move
 * the selected row from change to change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using DiffPlex;
using DiffPlex.DiffBuilder;
using System.Windows.Media;
using DiffPlex.DiffBuilder.Model;
using AccdbMerge.Model;
using MssqlMerge.Data;
using System.Windows.Threading;
using Dratelor;
using AccdbMerge.Common;

namespace AccdbMerge.ViewModel
{
	public partial class TextDiffTab : TabBase, IDialogWindow, IResultsetPaged, ISplitViewable
	{
		/// <summary>
		/// Read by CreateDiff to fill a missing tab key and name. Many members dereference it
		/// without a check, so it must be set before they are used.
		/// </summary>
		public OpenArg _openArg;
		/// <summary>
		/// 1-based row in the side-by-side view; navigation subtracts one before asking the diff
		/// for positions.
		/// </summary>
		private int _selectedLineNo;
		/// <summary>
		/// Set by the view. scrollToLineAction runs after navigation and refreshDiffAction after
		/// each rebuild; both are invoked null-safely, so the model also works without a view.
		/// </summary>
		internal Action<int> scrollToLineAction;
		internal Action refreshDiffAction;
		internal Action focusLeftAction;
		internal Action focusRightAction;
		private int _leftTotalCount;
		private int _rightTotalCount;
		private int _leftNewCount;
		private int _rightNewCount;
		private int _changedCount;
		private int _unchangedCount;
		private int _addLinesCount;
		private double _lineNoWidth;
		private IDiffer _diffPlex;
		private ISideBySideDiffBuilder _diffPlexSideBySide;
		private bool _showTotals;
		private bool _showSelectedLine;
		private bool _showLineNumbers;
		private ImageBrush _scrollBackLeft;
		private ImageBrush _scrollBackRight;
		private bool _isFromObjectList;
		/// <summary>
		/// Model of the last diff built; Items returns nothing while it is null.
		/// </summary>
		internal SideBySideDiffModel sideBySideModel;
		private TdDiff _tdDiff;
		private string _leftInput;
		private string _rightInput;
		private RelayCommand _cmdCompareDataNew;
		private RelayCommand _cmdCompareDataNewOrChanged;
		private RelayCommand _cmdCompareTableStructure;
		private RelayCommand _cmdCompareViewDefinition;
		private RelayCommand _cmdCompareOptions;
		private bool _buttonIgnoreCase;
		private bool _buttonIgnoreWhitespace;
		private bool _buttonIgnoreAllWhitespace;
		private bool _buttonIgnoreEmptyLine;
		private bool _buttonIgnoreMysqlFuncParams;



		private Func<CanExecuteWithReason> _func;
		private Action _action;
		private ItemListDiffType _itemListDiffType;
		private bool _buttonShowTabsAndWhitespaces;
		private bool _buttonLayoutNoBinary;
		private bool _buttonLayoutNoVersion;
		/// <summary>
		/// Only CreateViewDiff sets this, and nothing here clears it. Once a view diff is built,
		/// option changes rebuild through CreateViewDiff and the layout flags take effect.
		/// </summary>
		private bool _isViewDiff;

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Resources/Icons/20-comparedata.png";
			}
		}

		#region Properties

		/// <summary>
		/// Row of the side-by-side view selected in the UI (1-based, padding rows included)
		/// </summary>
		public int SelectedLineNo
		{
			get
			{
				return _selectedLineNo;
			}
			set
			{
				SetProperty(ref _selectedLineNo, value);
			}
		}

		/// <summary>
		/// 1-based rows of the next and previous change from the selected row; NavigateChange and
		/// CanNavigateChange treat 0 or less as no such change.
		/// </summary>
		private int _nextChangeLineNo { get; set; }

		private int _prevChangeLineNo { get; set; }

		public int LeftTotalCount
		{
			get
			{
				return this._leftTotalCount;
			}
			private set
			{
				SetProperty(ref this._leftTotalCount, value);
			}
		}
		public int RightTotalCount
		{
			get
			{
				return this._rightTotalCount;
			}
			private set
			{
				SetProperty(ref this._rightTotalCount, value);
			}
		}
		public int LeftNewCount
		{
			get
			{
				return this._leftNewCount;
			}
			private set
			{
				SetProperty(ref this._leftNewCount, value);
			}
		}
		public int RightNewCount
		{
			get
			{
				return this._rightNewCount;
			}
			private set
			{
				SetProperty(ref this._rightNewCount, value);
			}
		}
		public int ChangedCount
		{
			get
			{
				return this._changedCount;
			}
			private set
			{
				SetProperty(ref this._changedCount, value);
			}
		}
		public int UnchangedCount
		{
			get
			{
				return this._unchangedCount;
			}
			private set
			{
				SetProperty(ref this._unchangedCount, value);
			}
		}
		/// <summary>
		/// With 2 new left lines and 3 changed lines this gives 5. It has no setter, so CreateDiff
		/// raises it after each rebuild.
		/// </summary>
		public int LeftNewPlusChangedCount
		{
			get
			{
				return this._leftNewCount + _changedCount;
			}
		}
		public int RightNewPlusChangedCount
		{
			get
			{
				return this._rightNewCount + _changedCount;
			}
		}
		/// <summary>
		/// Each Show* flag needs ShowTotals plus a positive count. CreateDiff raises them after a
		/// rebuild, but changing ShowTotals alone raises only ShowTotals.
		/// </summary>
		public bool ShowLeftTotalCount
		{
			get
			{
				return LeftTotalCount > 0 && ShowTotals;
			}
		}
		public bool ShowRightTotalCount
		{
			get
			{
				return RightTotalCount > 0 && ShowTotals;
			}
		}
		public bool ShowOtherTotalCounts
		{
			get
			{
				return (LeftNewCount > 0 ||
						RightNewCount > 0
						|| ChangedCount > 0
						|| AdditionalLinesCount > 0)
						&& ShowTotals;
			}
		}
		public bool ShowUnchangedCounts
		{
			get
			{
				return UnchangedCount > 0 && ShowTotals;
			}
		}
		public bool ShowAdditionalLinesCount
		{
			get
			{
				return AdditionalLinesCount > 0 && ShowTotals;
			}
		}
		public int AdditionalLinesCount
		{
			get
			{
				return _addLinesCount;
			}
			set
			{
				SetProperty(ref _addLinesCount, value);
			}
		}
		public double LineNoWidth
		{
			get
			{
				return _lineNoWidth;
			}
			set
			{
				SetProperty(ref _lineNoWidth, value);
			}
		}
		public bool IsFromObjectList
		{
			set
			{
				SetProperty(ref this._isFromObjectList, value);
			}
			get
			{
				return this._isFromObjectList;
			}
		}
		public bool ShowTotals
		{
			get
			{
				return _showTotals;
			}
			set
			{
				SetProperty(ref _showTotals, value);
			}
		}
		public bool ShowSelectedLine
		{
			get
			{
				return _showSelectedLine;
			}
			set
			{
				SetProperty(ref _showSelectedLine, value);
			}
		}
		public ImageBrush ScrollBackgroundLeft
		{
			get
			{
				return _scrollBackLeft;
			}
			set
			{
				// Unlike SetProperty, this raises the change even when the same brush is set
				// again.
				_scrollBackLeft = value;
				OnChanged(nameof(ScrollBackgroundLeft));
			}
		}
		public ImageBrush ScrollBackgroundRight
		{
			get
			{
				return _scrollBackRight;
			}
			set
			{
				_scrollBackRight = value;
				OnChanged(nameof(ScrollBackgroundRight));
			}
		}
		public TdDiff Diff
		{
			get
			{
				return _tdDiff;
			}
			private set
			{
				SetProperty(ref _tdDiff, value);
			}
		}
		public string TextLeft
		{
			get
			{
				return _leftInput;
			}
			set
			{
				SetProperty(ref _leftInput, value);
			}
		}
		public string TextRight
		{
			get
			{
				return _rightInput;
			}
			set
			{
				SetProperty(ref _rightInput, value);
			}
		}

		public int? LeftSelectedLinePos
		{
			get;
		}
		public string LeftSelectedLineText { get; }

		public DiffPiece LeftSelectedLine { get; }

		public int? RightSelectedLinePos { get; }
		public string RightSelectedLineText { get; }
		public DiffPiece RightSelectedLine { get; }

		#endregion

		#region Commands

		public System.Windows.Input.ICommand CmdCompareData
		{
			get
			{
				if (_cmdCompareDataNew == null)
					_cmdCompareDataNew = new RelayCommand(
						obj =>
						{
							// Stops early in compare or report mode, the same condition that
							// CanCompareData checks.
							if (Dratelor.ModelDiff.IsInCompareMode || Dratelor.ModelDiff.IsInReportMode)
								return;

							string fileLeft = null;
							string fileRight = null;
							bool transpose = false;
							bool newOnly = true;
							bool changedOnly = false;
							// NewCount picks the path. Exactly 1 builds a relname filter and an
							// export file name per side; 0 shows a message and stops; any other
							// count opens the data tab with null connections and file names.
							int count = ModelDiff.NewCount;

							LeftRightColumns lr = ModelDiff.GetSortedLeftRightColumns(
								transposeRows: transpose,
								newOnly: newOnly,
								changedOnly: changedOnly);
							var leftColumns = new CommaDelimitedStringCollection();
							var rightColumns = new CommaDelimitedStringCollection();
							// Item1 of each column pair goes to the left list and Item2 to the
							// right list, so the two lists keep the same order.
							foreach (var f in lr.ColumnsColl)
							{
								leftColumns.Add(f.Item1);
							}
							foreach (var f in lr.ColumnsColl)
							{
								rightColumns.Add(f.Item2);
							}

							ConnectionInfo connLeft = null, connRight = null;
							if (count == 1)
							{
								// Single quotes in the name are doubled for the SQL literal, so
								// a'b becomes a''b.
								connLeft = new ConnectionInfo
								{
									WhereClause = $"c.relname = '{_openArg.SelectedNames.Name1?.Replace("'", "''")}'",
									OrderByClause = "1",
									Schema = _openArg.SelectedObjects?.Item1?.OwnerSchema,
								};
								connRight = new ConnectionInfo
								{
									WhereClause = $"c.relname = '{_openArg.SelectedNames.Name2?.Replace("'", "''")}'",
									OrderByClause = "1",
									Schema = _openArg.SelectedObjects?.Item2?.OwnerSchema,
								};

								fileLeft = $"TableData_{_openArg.SelectedNames.Name1}_Left_{ModelDiff.DbName.Left}.csv";
								fileRight = $"TableData_{_openArg.SelectedNames.Name2}_Right_{ModelDiff.DbName.Right}.csv";
							}
							else if (count == 0)
							{
								AppMessageBox.BlockButOk(Dratelor.DratelorResources.Localized.NoNewDataFound());
								return;
							}

							MergeModel.OpenTabs(new ViewModelBase[] {
								ViewModelBase.Construct<TablesDataDiffTab>(t =>
								{
									t._connLeft = connLeft;
									t._connRight = connRight;
									t._selectedLeft = leftColumns.ToString();
									t._selectedRight = rightColumns.ToString();
									t.FileToExportLeft = fileLeft;
									t.FileToExportRight = fileRight;
									// t.TabKey here is the key of the new data tab, not of this
									// tab.
									t._tableName = t.TabKey;
								}),
							});
						},
						canExecute => CanCompareData
					);
				return _cmdCompareDataNew;
			}
		}
		public bool CanCompareData
		{
			get
			{
				return !Dratelor.ModelDiff.IsInCompareMode
					&& !Dratelor.ModelDiff.IsInReportMode;
			}
		}
		public ICommand CmdCompareDataNewOrChanged
		{
			get
			{
				if (_cmdCompareDataNewOrChanged == null)
					_cmdCompareDataNewOrChanged = new RelayCommand(
						obj =>
						{
							// Three early stops, each with a message: no changed lines, a blank
							// side, or compare or report mode.
							if (Items.Count() == 0)
							{
								AppMessageBox.BlockButOk( ApplicationDratelorMergeResource.Localized.NoNewDataFound());
								return;
							}
							else if (String.IsNullOrWhiteSpace(_leftInput) || String.IsNullOrWhiteSpace(_rightInput))
							{
								AppMessageBox.BlockButOk( ApplicationDratelorMergeResource.Localized.NoNewDataFound());
								return;
							}
							else if (ModelDiff.IsInCompareMode
								|| ModelDiff.IsInReportMode)
							{
								AppMessageBox.Block(ApplicationDratelorMergeResource.Localized.TitleDataCompare(), ApplicationDratelorMergeResource.Localized.DataCompareNotAvailableInThisMode());
								return;
							}

							// Convert strings into collections
							var leftvalues = new CommaDelimitedStringCollection();
							// Each side's whole text is split as comma-delimited values, and empty
							// entries are then removed.
							leftvalues.AddRange(this._leftInput);
							var rightvalues = new CommaDelimitedStringCollection();
							rightvalues.AddRange(this._rightInput);

							// now remove empty strings from the array
							leftvalues = MssqlMerge.Data.CommaDelimitedStringCollection.RemoveEmptyStrings(leftvalues);
							rightvalues = MssqlMerge.Data.CommaDelimitedStringCollection.RemoveEmptyStrings(rightvalues);

							LeftRightColumns lr = ModelDiff.GetSortedLeftRightColumns(
								transposeRows: false,
								newOnly: false,
								changedOnly: true);


							// With changed-only columns present, both value counts must equal the
							// column count. Otherwise every comparable column must appear among
							// the values, and any column left over gives the same warning. The
							// warnings do not stop the command.
							if (lr.ColumnsColl.Count > 0)
							{
								// Make sure these are in the same order for both versions
								if ((lr.ColumnsColl.Count != leftvalues.Count)
									|| (lr.ColumnsColl.Count != rightvalues.Count))
								{
									AppMessageBox.Block(ApplicationDratelorMergeResource.Localized.TitleDataCompare(),ApplicationDratelorMergeResource.Localized.DataCompareColumnCountDifferentWarning());
								}
							}
							else
							{
								LeftRightColumns lrComparable = ModelDiff.GetComparableColumnsLeftRight();
								foreach (var l in leftvalues)
								{
									if (lrComparable.LeftCol.Contains(l))
									{
										// The loop enumerates leftvalues and removes from LeftCol,
										// so the collection being enumerated is not modified.
										lrComparable.LeftCol.Remove(l);
									}  
								}
								foreach (var r in rightvalues)
								{
									if (lrComparable.RightCol.Contains(r))
									{
										lrComparable.RightCol.Remove(r);
									}
								}

								if (lrComparable.LeftCol.Count > 0 || lrComparable.RightCol.Count > 0)
								{
									AppMessageBox.Block(ApplicationDratelorMergeResource.Localized.TitleDataCompare(),ApplicationDratelorMergeResource.Localized.DataCompareColumnCountDifferentWarning());
								}
							}

							ConnectionInfo connLeft, connRight = null;

							// Convert strings into collections
							var left = new CommaDelimitedStringCollection();
							// SelectedValues supply the table names; only the first entry on each
							// side is used.
							left.AddRange(this._openArg.SelectedValues.Value1?.ToString());
							var right = new CommaDelimitedStringCollection();
							right.AddRange(this._openArg.SelectedValues.Value2?.ToString());

							// now remove empty strings from the array
							left = MssqlMerge.Data.CommaDelimitedStringCollection.RemoveEmptyStrings(left);
							right = MssqlMerge.Data.CommaDelimitedStringCollection.RemoveEmptyStrings(right);

							// An empty selected value names no table to compare.
							if (left.Count == 0 || right.Count == 0)
							{
								AppMessageBox.BlockButOk(ApplicationDratelorMergeResource.Localized.NoNewDataFound());
								return;
							}
							connLeft = new ConnectionInfo
							{
								WhereClause = $"c.relname = '{left[0]?.Replace("'", "''")}'",
								OrderByClause = "1",
								Schema = _openArg.SelectedObjects?.Item1?.OwnerSchema,
							};
							connRight = new ConnectionInfo
							{
								WhereClause = $"c.relname = '{right[0]?.Replace("'", "''")}'",
								OrderByClause = "1",
								Schema = _openArg.SelectedObjects?.Item2?.OwnerSchema,
							};

							MergeModel.OpenTabs(new ViewModelBase[] {
								new TablesDataDiffTab {
									_connLeft = connLeft,
									_connRight = connRight,
									// The texts compared are definitions, not column lists: both
									// sides read the columns they share.
									FileToExportLeft = $"TableData_{left[0]}_Left_{ModelDiff.DbName.Left}.csv",
									FileToExportRight = $"TableData_{right[0]}_Right_{ModelDiff.DbName.Right}.csv",
									_tableName = TabKey,
								},
							});
						},
						canExecute => _isViewDiff
							&& _openArg.SelectedValues != null // the two names to compare come only from SelectedValues
					);
				return _cmdCompareDataNewOrChanged;
			}
		}

		public System.Windows.Input.ICommand CmdTableStructureDiff
		{
			get
			{
				// Command to invoke a diff on two selected table names
				if (_cmdCompareTableStructure == null)
					_cmdCompareTableStructure = new RelayCommand(
						obj =>
						{
							MergeModel.OpenTabs(new ViewModelBase[] {
								ViewModelBase.Construct<TableStructureDiffTab>(t => {
									// When selected objects are present, both names are rebuilt
									// from them with GetDisplayName while the IsRight flags come
									// from SelectedNames. CanTableStructureDiff guarantees that
									// SelectedNames is not null here.
									var objects = this._openArg.SelectedObjects;
									var names = this._openArg.SelectedNames;
									// The compared tables' own schemas, where the opener handed them on.
									t._openArg = new TableStructureDiffTab.OpenArg {
										SelectedNames = objects == null ? names : new CompareSelectedNames {
											Name1 = BatchTableComparison.GetDisplayName(objects.Item1),
											Name2 = BatchTableComparison.GetDisplayName(objects.Item2),
											IsRight1 = names.IsRight1, IsRight2 = names.IsRight2 }
									};
								}),
							});
						},
						canExecute => CanTableStructureDiff
					);
				return _cmdCompareTableStructure;
			}
		}

		public bool CanTableStructureDiff
		{
			get
			{
				var selectedNames = this._openArg.SelectedNames;
				if (selectedNames == null)
				{
					return false;
				}
				// Only Table, Tables and TablesStructText items qualify, and both names must be
				// non-blank.
				if (this._openArg.ProjectItemType != ProjectItemType.Table
					&& this._openArg.ProjectItemType != ProjectItemType.Tables
					&& this._openArg.ProjectItemType != ProjectItemType.TablesStructText)
					return false;

				return !string.IsNullOrWhiteSpace(selectedNames.Name1)
					&& !string.IsNullOrWhiteSpace(selectedNames.Name2);
			}
		}

		public System.Windows.Input.ICommand CmdViewDefinitionDiff
		{
			get
			{
				if (_cmdCompareViewDefinition == null)
					_cmdCompareViewDefinition = new RelayCommand(
						obj =>
						{
							MergeModel.OpenTabs(new ViewModelBase[] {
								ViewModelBase.Construct<ViewDefinitionDiffTab>(delegate(ViewDefinitionDiffTab t) {
									t._openArg = new ViewDefinitionDiffTab.OpenArg(ProjectItemType.View,
										_openArg.SelectedNames.Name1) { SelectedNames = _openArg.SelectedNames,
										SelectedObjects = _openArg.SelectedObjects };
								}),
							});
						},
						canExecute => CanViewDefinitionDiff
					);
				return _cmdCompareViewDefinition;
			}
		}
		public bool CanViewDefinitionDiff
		{
			get
			{
				var selectedNames = this._openArg.SelectedNames;
				if (selectedNames == null)
				{
					return false;
				}
				// Only ViewsDbo, View and Views items qualify, and both names must be non-blank.
				if (this._openArg.ProjectItemType != ProjectItemType.ViewsDbo
					&& this._openArg.ProjectItemType != ProjectItemType.View
					&& this._openArg.ProjectItemType != ProjectItemType.Views)
					return false;

				return !string.IsNullOrWhiteSpace(selectedNames.Name1)
					&& !string.IsNullOrWhiteSpace(selectedNames.Name2);
			}
		}

		public bool HasTextCompareOptions
		{
			get
			{
				return true;
			}
		}

		public bool ButtonStateIgnoreCase
		{
			get { return _buttonIgnoreCase; }
			protected set
			{
				if (value != _buttonIgnoreCase)
				{
					_buttonIgnoreCase = value;

					// Each ignore setter rebuilds the diff only on a real change and raises
					// nothing itself; CreateDiff raises the property afterwards.
					CreateDiff();
				}
			}
		}
		public bool ButtonStateIgnoreWhitespace
		{
			get { return _buttonIgnoreWhitespace; }
			protected set
			{
				if (value != _buttonIgnoreWhitespace)
				{
					_buttonIgnoreWhitespace = value;

					CreateDiff();
				}
			}
		}
		public bool ButtonStateIgnoreWhitespaceAll
		{
			get { return _buttonIgnoreAllWhitespace; }
			protected set
			{
				if (value != _buttonIgnoreAllWhitespace)
				{
					_buttonIgnoreAllWhitespace = value;

					CreateDiff();
				}
			}
		}
		public bool ButtonStateIgnoreEmptyLine
		{
			get { return _buttonIgnoreEmptyLine; }
			protected set
			{
				if (value != _buttonIgnoreEmptyLine)
				{
					_buttonIgnoreEmptyLine = value;

					CreateDiff();
				}
			}
		}
		/// <summary>
		/// This option is neither read from nor saved to the settings; it goes straight to
		/// SideBySideTextDiff.Create.
		/// </summary>
		public bool ButtonStateIgnoreMysqlFuncParams
		{
			get { return _buttonIgnoreMysqlFuncParams; }
			protected set
			{
				if (value != _buttonIgnoreMysqlFuncParams)
				{
					_buttonIgnoreMysqlFuncParams = value;

					CreateDiff();
				}
			}
		}
		public bool ButtonStateShowTabsAndWhitespaces
		{
			get { return _buttonShowTabsAndWhitespaces; }
			set { SetProperty(ref _buttonShowTabsAndWhitespaces, value); }
		}
		public bool ButtonStateShowLineNumbers
		{
			get { return _showLineNumbers; }
			set { SetProperty(ref _showLineNumbers, value); }
		}
		public List<Func<string, string>> CustomNormalizers { get; }

		public ICommand CmdTextCompareOptions
		{
			get
			{
				if (_cmdCompareOptions == null)
					_cmdCompareOptions = new RelayCommand(
						obj =>
						{
							// The current options are saved before the settings tab opens, so that
							// tab starts from what this tab shows.
							this.TrySave();

							MergeModel.OpenTabs(new ViewModelBase[] {
								ViewModelBase.Construct<TextCompareSettingsTab>(t => {
									// The settings tab gets this tab, its compare options and its
									// layout states.
									t._textDiffTab = this;
									t._currentCompareOptions = this.CompareOptions;

									t._hasLayoutOptions = this.HasLayoutOptions;
									t.ButtonStateLayoutNoBinary = this.ButtonStateLayoutNoBinary;
									t.ButtonStateLayoutNoVersion = this.ButtonStateLayoutNoVersion;
								}),
							});
						},
						canExecute => true
					);
				return _cmdCompareOptions;
			}
		}

		public bool ButtonStateLayoutNoBinary {
			get { return _buttonLayoutNoBinary; }
			protected set
			{
				if (value != _buttonLayoutNoBinary)
				{
					_buttonLayoutNoBinary = value;

					// Layout options rebuild through the view diff when _isViewDiff is set, and through
					// the plain diff otherwise.
					if (_isViewDiff)
						CreateViewDiff();
					else
						CreateDiff();
				}
			}
		}

		public bool ButtonStateLayoutNoVersion
		{
			get { return _buttonLayoutNoVersion; }
			protected set
			{
				if (value != _buttonLayoutNoVersion)
				{
					_buttonLayoutNoVersion = value;

					if (_isViewDiff)
						CreateViewDiff();
					else
						CreateDiff();
				}
			}
		}

		public bool ButtonStateIndented {
			get
			{
				// Reads the open argument directly, so _openArg must be set.
				return _openArg.Indented;
			}
		}

		#endregion

		#region Ui states etc

		public bool HasFormReportMode
		{
			get
			{
				return this._openArg.ProjectItemType == ProjectItemType.ViewsDbo;
			}
		}

		public bool HasLayoutOptions
		{
			get
			{
				return _openArg.ProjectItemType == ProjectItemType.ViewsDbo;
			}
		}
		public bool HasLayoutNoBinary
		{
			get
			{
				return false;
			}
		}
		public bool HasLayoutNoVersion
		{
			get
			{
				return false;
			}
		}
		public bool HasIndent
		{
			get
			{
				return HasLayoutOptions;
			}
		}
		public string IndentTooltip
		{
			get
			{
				return ButtonStateIndented ? "Show original layout" : "Show indented";
			}
		}

        #endregion

        #region Nested data classes

        /// <summary>
        /// Input argument object
        /// </summary>
        public class OpenArg
        {
			public ProjectItemType ProjectItemType { get; private set; }
			public string Name { get; private set; }

			public OpenArg(ProjectItemType projectItemType, string name)
			{
				ProjectItemType = projectItemType;
				Name = name;
			}

			public string Diffkey { get; set; }

			public CompareSelectedNames SelectedNames { get; set; }

			public CompareSelectedObjects SelectedObjects { get; set; }
			public CompareSelectedValues SelectedValues { get; set; }

			public NavigateLine NavigateLine { get; set; }

			public bool ShowCreateTableForTables { get; set; }
			public bool Indented { get; set; }

			/// <summary>
			/// Key for the Diffkey that uniquely identifies a tab in the tab collection.
			/// Different versions of the diff and use cases may require opening several tables
			/// for the same Table name.
			/// </summary>
			public string TabKey
			{
				get
				{
					// The rule lives with the other diff keys, where it needs no view model.
					return MssqlMerge.Data.Diffkey.CreateTextDiffTabkey(ProjectItemType, Name, SelectedNames, Diffkey);
				}
			}
		}

		/// <summary>
		/// For navigating to a line
		/// </summary>
		public class NavigateLine
		{
			/// <summary>
			/// A 1-based line number, and which side it belongs to.
			/// </summary>
			public int LineNo;
			public bool IsRight;
		}

		#endregion

		#region Internal helper classes

		/// <summary>
		/// Data class summary of the DRATELOR SideBySideDiff
		/// </summary>
		public class TdDiff
		{
			private TextDiffTab _textDiffTab;
			private SideBySideDiffModel _sxsModel;
			/// <summary>
			/// The line count, changed flags and hunks are copied out of the result, so hunks can
			/// be collapsed without touching the result.
			/// </summary>
			internal int lineCount;
			internal bool[] changedFlags;
			private int[] _lastHunkIndex;
			internal List<DiffHunk> groups;

			internal TdDiff(TextDiffTab textDiffTab, SideBySideTextDiff result)
			{
				_textDiffTab = textDiffTab;
				Result = result;
				_sxsModel = result.Model;
				lineCount = result.LineCount;
				changedFlags = result.ChangedFlags.ToArray();
				// Each hunk becomes a new DiffHunk with the same start and end lines, and it
				// starts expanded.
				groups = result.Hunks.Select(h => new DiffHunk { StartLine = h.StartLine, EndLine = h.EndLine }).ToList();
			}

			internal SideBySideTextDiff Result { get; }
			public SideBySideDiffModel Model => _sxsModel;
			public IReadOnlyList<DiffHunk> Hunks => groups;

			public class DiffHunk
			{
				private bool _isCollapsed;
				private bool[] _m;
				private int _startLine;
				private int _endLine;

				public int StartLine
				{
					get { return _startLine; }
					set { _startLine = value; }
				}
				public int EndLine
				{
					get { return _endLine; }
					set { _endLine = value; }
				}
				public bool IsCollapsed
				{
					get { return _isCollapsed; }
					set { _isCollapsed = value; }
				}
			}
		}

		/// <summary>
		/// Type of list in diff piece
		/// </summary>
		public enum TdDiffPieceType
		{
			Line,

			ExpandAbove,

			ExpandBelow,
		}
		#endregion

		#region Diff

		/// <summary>
		/// Totals show by default. The ignore options and display toggles start from the stored
		/// settings when that section exists, while the MySQL-parameter and layout options always
		/// start off.
		/// </summary>
		public TextDiffTab()
		{
			CustomNormalizers = new List<Func<string, string>>();
			_showTotals = true;
			var options = Settings.Instance.TextDiff;
			if (options != null)
			{
				_buttonIgnoreCase = options.CaseInsensitive;
				_buttonIgnoreWhitespace = options.WhitespaceInsensitive;
				_buttonIgnoreAllWhitespace = options.AllWhitespaceInsensitive;
				_buttonIgnoreEmptyLine = options.EmptyLineInsensitive;
				_buttonShowTabsAndWhitespaces = options.ShowTabsAndWhitespaces;
				_showLineNumbers = options.ShowLineNumbers;
			}
		}

		public IEnumerable<DiffPiece> Items
		{
			get
			{
				if (sideBySideModel == null)
					return Enumerable.Empty<DiffPiece>();
				// Old-side lines and then new-side lines, leaving out unchanged and imaginary
				// padding lines, so a changed line counts once on each side.
				return sideBySideModel.OldText.Lines.Concat(sideBySideModel.NewText.Lines)
					.Where(l => l.Type != ChangeType.Unchanged && l.Type != ChangeType.Imaginary);
			}
		}

		public Settings.TextDiffSettings CompareOptions
		{
			get
			{
				// TrimTrailingSemicolon and ChangedViewUnchangedLinesCount come from the stored
				// settings, or false and 0 without them; the rest comes from this tab's buttons.
				var stored = Settings.Instance.TextDiff;
				return new Settings.TextDiffSettings
				{
					CaseInsensitive = ButtonStateIgnoreCase,
					WhitespaceInsensitive = ButtonStateIgnoreWhitespace,
					AllWhitespaceInsensitive = ButtonStateIgnoreWhitespaceAll,
					EmptyLineInsensitive = ButtonStateIgnoreEmptyLine,
					TrimTrailingSemicolon = stored?.TrimTrailingSemicolon ?? false,
					ChangedViewUnchangedLinesCount = stored?.ChangedViewUnchangedLinesCount ?? 0,
					ShowTabsAndWhitespaces = ButtonStateShowTabsAndWhitespaces,
					ShowLineNumbers = ButtonStateShowLineNumbers,
				};
			}
		}

		internal void ApplyCompareOptions(Settings.TextDiffSettings options, bool layoutNoBinary, bool layoutNoVersion)
		{
			// The fields are written directly instead of through the setters, so the diff is
			// rebuilt once at the end rather than once per option.
			_buttonIgnoreCase = options.CaseInsensitive;
			_buttonIgnoreWhitespace = options.WhitespaceInsensitive;
			_buttonIgnoreAllWhitespace = options.AllWhitespaceInsensitive;
			_buttonIgnoreEmptyLine = options.EmptyLineInsensitive;
			_buttonLayoutNoBinary = layoutNoBinary;
			_buttonLayoutNoVersion = layoutNoVersion;
			ButtonStateShowTabsAndWhitespaces = options.ShowTabsAndWhitespaces;
			ButtonStateShowLineNumbers = options.ShowLineNumbers;
			OnPropertyChanged(nameof(ButtonStateIgnoreCase));
			OnPropertyChanged(nameof(ButtonStateIgnoreWhitespace));
			OnPropertyChanged(nameof(ButtonStateIgnoreWhitespaceAll));
			OnPropertyChanged(nameof(ButtonStateIgnoreEmptyLine));
			OnPropertyChanged(nameof(ButtonStateLayoutNoBinary));
			OnPropertyChanged(nameof(ButtonStateLayoutNoVersion));
			if (_isViewDiff)
				CreateViewDiff();
			else
				CreateDiff();
		}

		public void TrySave()
		{
			var options = Settings.Instance.TextDiff;
			// Without a stored section nothing is saved. Only the buttons shown here are written
			// back.
			if (options == null)
				return;
			options.CaseInsensitive = ButtonStateIgnoreCase;
			options.WhitespaceInsensitive = ButtonStateIgnoreWhitespace;
			options.AllWhitespaceInsensitive = ButtonStateIgnoreWhitespaceAll;
			options.EmptyLineInsensitive = ButtonStateIgnoreEmptyLine;
			options.ShowTabsAndWhitespaces = ButtonStateShowTabsAndWhitespaces;
			options.ShowLineNumbers = ButtonStateShowLineNumbers;
			Program.SaveSettings(false);
		}

		public void CreateDiff()
		{
			// A diff built for an open argument is the tab of that argument.
			if (TabKey == null && _openArg != null)
				TabKey = _openArg.TabKey;
			if (DisplayName == null && _openArg != null)
				DisplayName = _openArg.Name;

			var options = CompareOptions;
			// The layout flags take effect only for view diffs.
			var diff = SideBySideTextDiff.Create(_leftInput, _rightInput, options, CustomNormalizers,
				_buttonIgnoreMysqlFuncParams, _isViewDiff && _buttonLayoutNoBinary, _isViewDiff && _buttonLayoutNoVersion);
			sideBySideModel = diff.Model;

			LeftTotalCount = diff.LeftTotalCount;
			RightTotalCount = diff.RightTotalCount;
			LeftNewCount = diff.LeftNewCount;
			RightNewCount = diff.RightNewCount;
			ChangedCount = diff.ChangedCount;
			UnchangedCount = diff.UnchangedCount;
			AdditionalLinesCount = diff.AdditionalLinesCount;
			LineNoWidth = diff.LineNoWidth;
			Diff = new TdDiff(this, diff);
			// The change positions are recomputed against the current selection for the new diff.
			UpdateChangeLineNos();

			OnPropertyChanged(nameof(LeftNewPlusChangedCount));
			OnPropertyChanged(nameof(RightNewPlusChangedCount));
			OnPropertyChanged(nameof(ShowLeftTotalCount));
			OnPropertyChanged(nameof(ShowRightTotalCount));
			OnPropertyChanged(nameof(ShowOtherTotalCounts));
			OnPropertyChanged(nameof(ShowUnchangedCounts));
			OnPropertyChanged(nameof(ShowAdditionalLinesCount));
			// The ignore flags are raised here because their setters only change fields.
			OnPropertyChanged(nameof(ButtonStateIgnoreCase));
			OnPropertyChanged(nameof(ButtonStateIgnoreWhitespace));
			OnPropertyChanged(nameof(ButtonStateIgnoreWhitespaceAll));
			OnPropertyChanged(nameof(ButtonStateIgnoreEmptyLine));
			OnPropertyChanged(nameof(ButtonStateIgnoreMysqlFuncParams));
			refreshDiffAction?.Invoke();
		}

		public void CreateViewDiff()
		{
			_isViewDiff = true;
			CreateDiff();
		}

		/// <summary>Selects the row that shows a line (1-based) of one side's text.</summary>
		internal void SelectSourceLine(int lineNo, bool right)
		{
			// Without a diff the line number is used as the row as it stands; with one, the diff
			// maps that side's line to its row, which can differ because of padding rows.
			SelectedLineNo = _tdDiff == null ? lineNo : _tdDiff.Result.RowOfLine(lineNo, right);
		}

		private void UpdateChangeLineNos()
		{
			if (_tdDiff == null)
				return;
			// The selected row is 1-based and the diff positions are 0-based, so one is subtracted
			// before the query and added back after; with no selection (0) the search starts from
			// -1.
			_nextChangeLineNo = _tdDiff.Result.NextChange(_selectedLineNo - 1) + 1;
			_prevChangeLineNo = _tdDiff.Result.PrevChange(_selectedLineNo - 1) + 1;
		}

		internal void NavigateChange(bool forward, bool toEnd)
		{
			if (_tdDiff == null)
				return;
			UpdateChangeLineNos();
			// toEnd jumps to the first or last change; otherwise the move goes to the next or
			// previous one. A result of 0 or less leaves the selection as it was.
			int lineNo = toEnd
				? (forward ? _tdDiff.Result.LastChange() : _tdDiff.Result.FirstChange()) + 1
				: (forward ? _nextChangeLineNo : _prevChangeLineNo);
			if (lineNo <= 0)
				return;
			SelectedLineNo = lineNo;
			// Recomputed after the move, so next and previous are relative to the new row.
			UpdateChangeLineNos();
			scrollToLineAction?.Invoke(lineNo);
		}

		internal bool CanNavigateChange(bool forward, bool toEnd)
		{
			if (_tdDiff == null || !_tdDiff.Result.HasChanges)
				return false;
			if (toEnd)
				return true;
			UpdateChangeLineNos();
			// Moving to an end needs only some change to exist; a step also needs a change in that
			// direction.
			return (forward ? _nextChangeLineNo : _prevChangeLineNo) > 0;
		}

		#endregion
	} // class TextDiffTab
}
