/*
 * Partial view model of a tab that lists objects of one type from the left and right projects. It
 * holds counts of new, changed and unchanged items, the selection state, a text preview and lazily
 * built commands that forward to methods such as DrillDown, CompareData and ReplaceToLeft.
 * TblDataRow holds the selected rows and feeds the selection counts, the table-diff toggle and the
 * preview. ObjectListShowTextPreview and ObjectListShowTableDL together decide whether the bottom
 * grid is shown. SelectedLineNo passes a line choice to the current TextDiff, using
 * SelectedLineIsRight for the side.
 */
using MssqlMerge.Data;
using MssqlMerge.Diff.Data;
using MssqlMerge.Diff.Data.Extensions;
using MssqlMerge.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataRowView = System.Data.DataRowView;

namespace AccdbMerge.ViewModel
{
    public partial class ObjectListDiffTab : TabBase, IDialogWindow, IQuickFilterConsumer, IResultsetPaged
    {
        /// <summary>
        /// Opening arguments for the tab. The tab key is the pluralized object type name and does
        /// not depend on DiffType.
        /// </summary>
        public class OpenArg
        {
            public ProjectItemType ProjectItemType { get; private set; }

            public OpenArg(ProjectItemType projectItemType)
            {
                ProjectItemType = projectItemType;
            }

            private ItemListDiffType _diffType;
            public ItemListDiffType DiffType
            {
                get
                {
                    return this._diffType;
                }
                set
                {
                    this._diffType = value;
                }
            }

            public string TabKey
            {
                get
                {
                    return $"{this.ProjectItemType.Pluralize()}";
                }
            }
        }
        /// <summary>
        /// Only the Exit object type has an icon; every other type returns null.
        /// </summary>
        public override string IconPath
        {
            get
            {
                if (this.ProjectItemType == ProjectItemType.Exit)
                {
                    return "/Images/DownloadArrow_16.ico";
                }
                return null;
            }
        }

        private OpenArg _openArg;
        private DataTable _tblData;

        public DataTable TblData
        {
            get
            {
                return this._tblData;
            }
        }

        private DataTable _tblDataRow;
        public DataTable TblDataRow
        {
            get
            {
                return this._tblDataRow;
            }
            // The selection counts are computed from this table, so their changes are raised with
            // it.
            set
            {
                this._tblDataRow = value;
                this.OnPropertyChanged(nameof(this.TblDataRow));
                this.OnPropertyChanged(nameof(this.LeftSelectedCount));
                this.OnPropertyChanged(nameof(this.RightSelectedCount));
            }
        }

        /// <summary>
        /// Counts the rows of TblDataRow, or 0 while no table is set; RightSelectedCount is
        /// computed the same way.
        /// </summary>
        public int LeftSelectedCount
        {
            get
            {
                return TblDataRow?.Rows.Count ?? 0;
            }
        }
        public int RightSelectedCount
        {
            get
            {
                return TblDataRow?.Rows.Count ?? 0;
            }
        }
        public bool HasLeftSelected
        {
            get
            {
                return this.LeftSelectedCount > 0;
            }
        }
        public bool HasRightSelected
        {
            get
            {
                return this.RightSelectedCount > 0;
            }
        }

        private DataTable _tblDataSource;

        public int LeftTotalCount
        {
            get;
            private set;
        }
        public int RightTotalCount
        {
            get;
            private set;
        }

        public int LeftNewCount
        {
            get;
            private set;
        }
        public int RightNewCount
        {
            get;
            private set;
        }

        public int ChangedCount
        {
            get;
            private set;
        }

        public int UnchangedCount
        {
            get;
            private set;
        }

        private List<DiffItem> _diffItems;
        private bool _isInitializing;
        private ObjectNameOrderType _columnOrder;

        /// <summary>
        /// Items new on the left plus changed items; for example, 3 new and 2 changed give 5.
        /// </summary>
        public int LeftNewPlusChangedCount
        {
            get
            {
                return this.LeftNewCount + this.ChangedCount;
            }
        }
        public int RightNewPlusChangedCount
        {
            get
            {
                return this.RightNewCount + this.ChangedCount;
            }
        }

        /// <summary>
        /// These flags show a count only when it is non-zero.
        /// </summary>
        public bool ShowNewCount
        {
            get
            {
                return this.LeftNewCount > 0 || this.RightNewCount > 0;
            }
        }
        public bool ShowChangedCount
        {
            get
            {
                return this.ChangedCount > 0;
            }
        }
        public bool ShowUnchangedCount
        {
            get
            {
                return this.UnchangedCount > 0;
            }
        }

        /// <summary>
        /// Read through _openArg, so the open argument must be set first.
        /// </summary>
        public ProjectItemType ProjectItemType
        {
            get
            {
                return this._openArg.ProjectItemType;
            }
        }

        private int _selectedLineNo;
        /// <summary>Whether SelectedLineNo is a line of the right object's text.</summary>
        internal bool SelectedLineIsRight;
        /// <summary>A line of the object's text (1-based), selected in the preview.</summary>
        public int SelectedLineNo
        {
            get
            {
                return this._selectedLineNo;
            }
            // The line is stored even when no preview exists. When a preview exists, the line is
            // also selected there on the side given by SelectedLineIsRight, so that flag must be
            // set first.
            set
            {
                this._selectedLineNo = value;
                this.OnPropertyChanged(nameof(this.SelectedLineNo));
                if (this.TextDiff != null)
                    this.TextDiff.SelectSourceLine(value, SelectedLineIsRight);
            }
        }

        /// <summary>
        /// Each command here is created on first read and cached in its field.
        /// </summary>
        private RelayCommand _cmdDrillDown;
        public ICommand CmdDrillDown
        {
            get
            {
                if (_cmdDrillDown == null)
                {
                    _cmdDrillDown = new RelayCommand(arg =>
                    {
                        this.DrillDown();
                    });
                }
                return _cmdDrillDown;
            }
        }

        private RelayCommand _cmdCompareData;
        public ICommand CmdCompareData
        {
            get
            {
                if (_cmdCompareData == null)
                {
                    _cmdCompareData = new RelayCommand(arg =>
                    {
                        this.CompareData();
                    });
                }
                return _cmdCompareData;
            }
        }

        private RelayCommand _cmdCompareDataNewOrChanged;
        public ICommand CmdCompareDataNewOrChanged
        {
            get
            {
                if (_cmdCompareDataNewOrChanged == null)
                {
                    _cmdCompareDataNewOrChanged = new RelayCommand(arg =>
                    {
                        this.CompareDataNewOrChanged();
                    });
                }
                return _cmdCompareDataNewOrChanged;
            }
        }

        private RelayCommand _cmdSelectRow;
        public ICommand CmdSelectRow
        {
            get
            {
                if (_cmdSelectRow == null)
                {
                    _cmdSelectRow = new RelayCommand(arg =>
                    {
                        this.SelectRow();
                    });
                }
                return _cmdSelectRow;
            }
        }

        private TextDiffTab _textDiff;
        public TextDiffTab TextDiff
        {
            get
            {
                return _textDiff;
            }
            set
            {
                this._textDiff = value;
            }
        }



        private System.Threading.Timer _forceShowTextPreviewTimer;
        private GridLength _forceShowTextPreviewHeight;
        public GridLength ObjectListShowTextPreviewHeight 
        {
            get
            {
                return _forceShowTextPreviewHeight;
            }
            // ShowBottomGrid depends on this height, so its change is raised as well.
            set
            {
                _forceShowTextPreviewHeight = value;
                this.OnPropertyChanged(nameof(this.ObjectListShowTextPreviewHeight));
                this.OnPropertyChanged(nameof(this.ShowBottomGrid));
            }
        }

        /// <summary>
        /// Shared 0-pixel length; a preview height equal to it counts as hidden.
        /// </summary>
        private static GridLength _gridLengthZero = new GridLength(0, GridUnitType.Pixel);
        public bool ShowBottomGrid
        {
            get
            {
                // The bottom grid stays visible while the preview has a height or the table DL
                // view is on.
                return this.ObjectListShowTextPreviewHeight != _gridLengthZero || this.ObjectListShowTableDL;
            }
        }
        /// <summary>
        /// Milliseconds the timer waits before applying the preview height.
        /// </summary>
        private const int ForceShowTextPreviewDelayTime = 500;
        private bool _objectListShowTextPreview;
        public bool ObjectListShowTextPreview
        {
            get
            {
                return _objectListShowTextPreview;
            }
            set
            {
                this._objectListShowTextPreview = value;
                // The bottom grid shows the preview only while the preview row has a height.
                this._forceShowTextPreviewHeight = value
                    ? new GridLength(Common.Settings.Instance.Appearance?.ObjectListShowTextPreviewHeight
                    ?? Common.Settings.AppearanceSettings.DefaultViewPreviewHeight) : _gridLengthZero;
                this.OnPropertyChanged(nameof(this.ObjectListShowTextPreview));
                this.OnPropertyChanged(nameof(this.ObjectListHasShowTextPreview));
                this.OnPropertyChanged(nameof(this.ShowBottomGrid));
                // While a timer is pending, no other is created. Its callback reads
                // _forceShowTextPreviewHeight when it fires, so after several toggles within 500
                // ms the value from the last toggle is applied.
                if (this._forceShowTextPreviewTimer == null)
                {
                    this._forceShowTextPreviewTimer = new System.Threading.Timer(arg =>
                    {
                        // The timer fires on a pool thread, so the work moves to the UI
                        // dispatcher. The timer is disposed and cleared there before the height is
                        // set, so the next toggle starts a new one.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            this._forceShowTextPreviewTimer.Dispose();
                            this._forceShowTextPreviewTimer = null;
                            // Assigning through the property raises the height change that the
                            // direct field write above did not raise.
                            this.ObjectListShowTextPreviewHeight = GridLengthAnimation.GetCurrentValue(this._forceShowTextPreviewHeight);
                        });
                    }, null, ForceShowTextPreviewDelayTime, System.Threading.Timeout.Infinite);
                }
                // Turning the preview on shows the first row of the selection's default view at
                // once, when there is one.
                if (this.ObjectListShowTextPreview)
                {
                    if (this.TblDataRow != null && this.TblDataRow.DefaultView.Count > 0)
                    {
                        var newRow = this.TblDataRow.DefaultView[0];
                        if (newRow != null)
                        {
                            this.PopulateQueryTextDiff(newRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always true, so the preview toggle is always available.
        /// </summary>
        public bool ObjectListCanShowTextPreview
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// True once a preview exists with non-empty left text.
        /// </summary>
        public bool ObjectListHasShowTextPreview
        {
            get
            {
                return !string.IsNullOrEmpty(this.TextDiff?.TextLeft);
            }
        }
        public ImageBrush ScrollBackgroundLeft
        {
            get; set;
        }
        public ImageBrush ScrollBackgroundRight
        {
            get; set;
        }

        private RelayCommand _cmdReplaceToLeft;
        private RelayCommand _cmdReplaceToRight;
        private RelayCommand _cmdCompareSelected;
        private RelayCommand _cmdTableTextDiff;
        private RelayCommand _cmdOpenInQrd;

        public System.Windows.Input.ICommand CmdReplaceToLeft
        {
            get
            {
                if (_cmdReplaceToLeft == null)
                {
                    _cmdReplaceToLeft = new RelayCommand(arg => this.ReplaceToLeft());
                }
                return _cmdReplaceToLeft;
            }
        }
        public System.Windows.Input.ICommand CmdReplaceToRight
        {
            get
            {
                if (_cmdReplaceToRight == null)
                {
                    _cmdReplaceToRight = new RelayCommand(arg => this.ReplaceToRight());
                }
                return _cmdReplaceToRight;
            }
        }
        public System.Windows.Input.ICommand CmdCompareSelected
        {
            get
            {
                if (_cmdCompareSelected == null)
                {
                    _cmdCompareSelected = new RelayCommand(arg => this.CompareSelected());
                }
                return _cmdCompareSelected;
            }
        }
        public bool HasCompareSelected
        {
            get
            {
                // False while TblData is null, because the lifted comparison of null with 0 is
                // false.
                return this.TblData?.Rows.Count > 0;
            }
        }
        public System.Windows.Input.ICommand CmdTableTextDiff
        {
            get
            {
                if (_cmdTableTextDiff == null)
                {
                    // The second delegate makes the command's enabled state follow
                    // CanTableTextDiff; CmdOpenInQrd follows CanOpenInQrd the same way.
                    _cmdTableTextDiff = new RelayCommand(arg => this.TableTextDiff(), arg => this.CanTableTextDiff);
                }
                return _cmdTableTextDiff;
            }
        }
        public System.Windows.Input.ICommand CmdOpenInQrd
        {
            get
            {
                if (_cmdOpenInQrd == null)
                {
                    _cmdOpenInQrd = new RelayCommand(arg => this.OpenInQrd(), arg => this.CanOpenInQrd);
                }
                return _cmdOpenInQrd;
            }
        }

        private bool _objectListShowTableDL;
        public bool ObjectListShowTableDL
        {
            get
            {
                return this._objectListShowTableDL;
            }
            set
            {
                this._objectListShowTableDL = value;
                this.OnPropertyChanged(nameof(ObjectListShowTableDL));
                this.OnPropertyChanged(nameof(ObjectListHasShowTableDL));
                this.OnPropertyChanged(nameof(this.ShowBottomGrid));
            }
        }
        public bool ObjectListCanShowTableDL
        {
            get
            {
                // Needs rows selected on both sides.
                return this.HasLeftSelected && this.HasRightSelected;
            }
        }
        public bool ObjectListHasShowTableDL
        {
            get
            {
                // True when either count is exactly 1; two or more selected rows make it false.
                return this.LeftSelectedCount == 1 || this.RightSelectedCount == 1;
            }
        }



        /// <summary>
        /// One compared name, with its item on each side and flags for being new on one side or
        /// differing.
        /// </summary>
        private class ObjectDiffRow
        {
            public string Name { get; set; }
            public bool IsLeftNew { get; set; }
            public bool IsRightNew { get; set; }
            public ProjectItemBase LeftItem { get; set; }
            public ProjectItemBase RightItem { get; set; }

            public bool IsDifferent { get; set; }

            /// <summary>
            /// Derived only from the two new flags; IsDifferent does not enter into it.
            /// </summary>
            public bool IsChanged
            {
                get
                {
                    return this.IsLeftNew || this.IsRightNew;
                }
            }
        }

        private class SortKey
        {
            private int _ordinal;
            /// <summary>
            /// One comparer instance shared by every SortKey use.
            /// </summary>
            internal static SortKeyComparer sharedComparer = new SortKeyComparer();

            internal string PrimaryKey { get; set; }
            internal string SecondaryKey { get; set; }
        }

        /// <summary>
        /// Holds the left and the right item of one object of the same type.
        /// </summary>
        internal class ItemPair<T> where T : ProjectItemBase
        {
            internal T leftItem;
            internal T rightItem;
        }

        private Func<CanExecuteWithReason> _canShowOrHideFilter;
        private Action _filterApply;
        private QuickFilter _quickFilter;
    }
}
