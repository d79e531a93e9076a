/*
 * Holds one row of the comparison summary: the counts for one project item type as seen from one
 * side, with derived counts, flags that enable the drill-down commands, row colours, and the icon
 * and mark strings for the view. The constructor takes its numbers from an ObjectChangeSummary.
 * The drill-down commands open an ObjectListDiffTab filtered by diff type through MainWindow, and
 * the compare command opens a batch data diff for tables or drills into the changed items
 * otherwise. Every count change raises a notification for all properties, which keeps the derived
 * values in step.
 */
namespace AccdbMerge.ViewModel
{
    using MssqlMerge;
    using MssqlMerge.Data;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ProjectItemCountInfo : ViewModelBase
    {
        private RelayCommand _cmdDrillDownAll;
        private RelayCommand _cmdDrillDownNew;
        private RelayCommand _cmdDrillDownChanged;
        private RelayCommand _cmdDrillDownNewAndChanged;
        private RelayCommand _cmdDrillDownUnchanged;
        private RelayCommand _cmdCompareData;
        private ProjectItemType _projectItemType;
        /// <summary>
        /// Which side's numbers this row shows; it decides which summary count becomes New.
        /// </summary>
        private bool isRight;
        /// <summary>
        /// -1 means no line is selected; the colour properties switch to their bright shades for
        /// any other value.
        /// </summary>
        private int selectedLineNo;
        /// <summary>
        /// Set once the compare command has been used; it changes the tooltip text for types that
        /// have no "≠" mark.
        /// </summary>
        private bool hasCompareData;

        /// <summary>
        /// Private auto-properties back the three public counts; null means the count is unknown,
        /// which the Has flags read as zero and the derived counts pass on as null.
        /// </summary>
        private int? _total { get; set; }

        private int? _changed { get; set; }

        private int? _new { get; set; }

        internal ProjectItemCountInfo(ProjectItemType projectItemType, bool isRight, ObjectChangeSummary summary)
        {
            ProjectItemType = projectItemType;
            IsRight = isRight;
            // Starts with no selected line, so the normal colours are used.
            selectedLineNo = -1;
            // Each side shows its own total; the count setters below already raise notifications
            // during construction.
            Total = isRight ? summary.RightTotal : summary.LeftTotal;
            // The side picks which summary count is its New: Added on the left, Removed on the
            // right; Changed is the same for both sides.
            New = isRight ? summary.Removed : summary.Added;
            Changed = summary.Changed;
            // All is given no CanExecute check; each of the other drill-downs is enabled only when
            // its count is above zero, and new-and-changed needs either one.
            _cmdDrillDownAll = new RelayCommand(p => DrillDown(ItemListDiffType.All));
            _cmdDrillDownNew = new RelayCommand(p => DrillDown(ItemListDiffType.New), p => HasNew);
            _cmdDrillDownChanged = new RelayCommand(p => DrillDown(ItemListDiffType.Changed), p => HasChanged);
            _cmdDrillDownNewAndChanged = new RelayCommand(p => DrillDown(ItemListDiffType.NewAndChanged),
                p => HasNew || HasChanged);
            _cmdDrillDownUnchanged = new RelayCommand(p => DrillDown(ItemListDiffType.Unchanged), p => HasUnchanged);
            _cmdCompareData = new RelayCommand(p => CompareData());
        }

        /// <summary>
        /// The display name comes from the item type alone, so both sides show the same name for a
        /// type.
        /// </summary>
        public string DisplayName => Project.GetProjectItemDisplayName(ProjectItemType);

        void DrillDown(ItemListDiffType diffType)
        {
            // The cast expects OpenTab to return an ObjectListDiffTab; DiffType is set on that
            // returned tab as well as in the open argument.
            var tab = (ObjectListDiffTab)MainWindow.Instance.OpenTab(
                new ObjectListDiffTab(new ObjectListDiffTab.OpenArg(ProjectItemType) { DiffType = diffType }));
            tab.DiffType = diffType;
        }

        void CompareData()
        {
            // The flag is set and the tooltip re-announced before anything opens, so the tooltip
            // shows its clicked text from now on.
            hasCompareData = true;
            OnPropertyChanged(nameof(DiffOrMergeOnlyTooltip));
            // Tables open a batch data diff for the singular Table type; every other type falls
            // back to the Changed drill-down.
            if (ProjectItemType == ProjectItemType.Tables)
                MainWindow.Instance.OpenTab(new BatchDataDiffTab(new BatchDataDiffTab.OpenArg(ProjectItemType.Table)));
            else
                DrillDown(ItemListDiffType.Changed);
        }

        public ProjectItemType ProjectItemType
        {
            get
            {
                return _projectItemType;
            }
            private set
            {
                _projectItemType = value;
            }
        }

        public bool IsRight
        {
            get
            {
                return isRight;
            }
            private set
            {
                isRight = value;
            }
        }

        public int SelectedLineNo
        {
            get
            {
                return selectedLineNo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The colours are re-announced on every set, even when the value is unchanged.
                selectedLineNo = value;
                OnPropertyChanged(nameof(NewColor));
                OnPropertyChanged(nameof(ChangedColor));
            }
        }

        public int? Total
        {
            get
            {
                return _total;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The notification fires only on a real change. Its empty name tells the view that
                // every property changed, so the derived counts such as Unchanged, the Has flags
                // and the compare visibility are read again too.
                if (_total != value)
                {
                    _total = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        public int? Changed
        {
            get
            {
                return _changed;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same rule as Total: a real change raises the all-properties notification.
                if (_changed != value)
                {
                    _changed = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        public int? New
        {
            get
            {
                return _new;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same rule as Total, so New, NewAndChanged, Unchanged and the flags that read
                // them refresh together.
                if (_new != value)
                {
                    _new = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        public int? NewAndChanged
        {
            get
            {
                // Null when either count is null, by int? addition: 2 and 3 give 5, 2 and null
                // give null.
                return _new + _changed;
            }
        }

        public int? Unchanged
        {
            get
            {
                // Also null when any part is null. Example: Total 10, New 3, Changed 2 gives 5.
                return Total - New - Changed;
            }
        }

        public bool HasTotal
        {
            get
            {
                // A null count is treated as zero, so an unknown total reads as none.
                return (this._total ?? 0) > 0;
            }
        }

        public bool HasNew
        {
            get
            {
                return (this._new ?? 0) > 0;
            }
        }

        public bool HasChanged
        {
            get
            {
                return (this._changed ?? 0) > 0;
            }
        }

        public bool HasNewAndChanged
        {
            get
            {
                // Shown only for the two function types, and only when both new and changed items
                // exist.
                return (ProjectItemType == ProjectItemType.InternalFunction || ProjectItemType == ProjectItemType.InternalFunctionOtherType)
                    && this.HasChanged && this.HasNew;
            }
        }

        public bool HasUnchanged
        {
            get
            {
                // A null Unchanged compares as false, so unknown counts disable the Unchanged
                // drill-down.
                return Unchanged > 0;
            }
        }

        public SolidColorBrush NewColor
        {
            get
            {
                // The normal shade is used while no line is selected and the bright shade once any
                // line is.
                return this.selectedLineNo == -1
                                    ? PresenterTable.NewColor
                                    : PresenterTable.NewColorBright
                                ;
            }
        }

        public SolidColorBrush ChangedColor
        {
            get
            {
                return this.selectedLineNo == -1
                                    ? PresenterTable.ChangedColor
                                    : PresenterTable.ChangedColorBright
                                ;
            }
        }

        /// <summary>
        /// The start and end of the new-and-changed colour run come from the same table colours as
        /// the separate new and changed cells.
        /// </summary>
        public Color NewAndChangedColorFrom
        {
            get
            {
                return PresenterTable.NewColor.Color;
            }
        }

        public Color NewAndChangedColorTo
        {
            get
            {
                return PresenterTable.ChangedColor.Color;
            }
        }

        public ICommand CmdCompareData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._cmdCompareData; }
        }

        public ICommand CmdDrillDownAll
        {
            get { return _cmdDrillDownAll; }
        }

        public ICommand CmdDrillDownNew
        {
            get { return _cmdDrillDownNew; }
        }

        public ICommand CmdDrillDownChanged
        {
            get { return _cmdDrillDownChanged; }
        }

        public ICommand CmdDrillDownNewAndChanged
        {
            get { return _cmdDrillDownNewAndChanged; }
        }

        public ICommand CmdDrillDownUnchanged
        {
            get { return _cmdDrillDownUnchanged; }
        }

        public Visibility CmdCompareDataVisibility
        {
            get
            {
                // Tables show the button when anything differs, with nulls counted as 0;
                // procedures and functions, views and triggers need Changed above zero, and a null
                // Changed compares false. Example: Tables with Changed null and New 2 is visible,
                // while Views with Changed null is collapsed.
                if (ProjectItemType == ProjectItemType.Tables && ((Changed ?? 0) + (New ?? 0)) > 0)
                    return Visibility.Visible;
                if ((ProjectItemType == ProjectItemType.ProceduresAndFunctions || ProjectItemType == ProjectItemType.Views || ProjectItemType == ProjectItemType.Triggers)
                    && Changed > 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string DiffOrMergeOnlyMark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each type gets one of three marks; types not listed return null.
                switch (this.ProjectItemType)
                {
                    case ProjectItemType.Tables:
                        return "÷";
                    case ProjectItemType.ProceduresAndFunctions:
                    case ProjectItemType.Views:
                    case ProjectItemType.Triggers:
                    case ProjectItemType.Defaults:
                        return "≠";
                    case ProjectItemType.ProceduresAndFunctionsNotNative:
                    case ProjectItemType.InternalFunction:
                    case ProjectItemType.InternalFunctionOtherType:
                        return "⋂";

                    case ProjectItemType.SchemaInformation:
                    case ProjectItemType.SchemaInformationSub:
                    case ProjectItemType.SchemaInformationMissingSubCount:
                        return "≠";

                    case ProjectItemType.AccessPropertyTables:
                    case ProjectItemType.AccessPropertyTablesGuid:

                    case ProjectItemType.AccessVerCLSIDProperties:
                    case ProjectItemType.AccessVerCLSID:

                    case ProjectItemType.AccessVersionNumGuid:
                    case ProjectItemType.AccessVersionNum:

                    case ProjectItemType.Relations:
                    case ProjectItemType.RelationsOtherType:
                    case ProjectItemType.ProjectReference:
                    case ProjectItemType.ACDBVersionInformation:
                    case ProjectItemType.ACDBRuntimeLog:
                    case ProjectItemType.AccessPropertyTableGroups:
                    case ProjectItemType.ACDBQueryInformation:
                        return "≠";
                }
                return null;
            }
        }

        public string DiffOrMergeOnlyTooltip
        {
            get
            {
                // The mark decides first, so "≠" types always read "Diff and Merge"; only the
                // other types reach the clicked flag and the per-type text. Example: Tables,
                // marked "÷", reads "Compare Click" before the compare command runs and "Compare
                // Clicked" after.
                if (this.DiffOrMergeOnlyMark == "*")
                    return "Merge Only";

                if (this.DiffOrMergeOnlyMark == "≠")
                    return "Diff and Merge";

                if (this.hasCompareData)
                   return "Compare Clicked";

                switch (this.ProjectItemType)
                {
                    case ProjectItemType.Tables:
                        return "Compare Click"; 
                    case ProjectItemType.Views:
                        return "Compare Click";
                    case ProjectItemType.ProceduresAndFunctions:
                        return "Compare Click";
                    case ProjectItemType.Defaults:
                        return "Compare Click";
                    case ProjectItemType.Triggers:
                        return "Compare Click";
                    default:
                        return null;
                }
            }
        }

        public string IconPath
        {
            get
            {
                // Each listed type maps to an image file name; an unlisted type fails Trace.Assert
                // and returns null.
                switch (this.ProjectItemType)
                {
                    case ProjectItemType.Tables:
                        return "IconTable.png";
                    case ProjectItemType.Views:
                        return "IconView.png";
                    case ProjectItemType.ProceduresAndFunctions:
                        return "IconStoredProcedure.png";
                    case ProjectItemType.ProceduresAndFunctionsNotNative:
                        return "IconStoredProcedure.png";
                    case ProjectItemType.Triggers:
                        return "IconTrigger.png";
                    case ProjectItemType.InternalFunction:
                        return "IconFunction.png";
                    case ProjectItemType.IgnoreTable:
                        return "IconIgnoreTable.png";
                    case ProjectItemType.IgnoreWord:
                        return "IconIgnoreWord.png";
                    case ProjectItemType.Indexes:
                        return "IconIndexStatistic.png";
                    case ProjectItemType.InternalFunctionOtherType:
                        return "IconFunction.png";
                    case ProjectItemType.Relations:
                        return "IconRelation.png";
                    case ProjectItemType.RelationsOtherType:
                        return "IconRelation.png";
                    case ProjectItemType.ProjectReference:
                        return "IconProjectReference.png";
                    case ProjectItemType.Keys:
                        return "IconKey.png";
                    case ProjectItemType.ForeignKeys:
                        return "IconForeignKey.png";
                    case ProjectItemType.ACDBVersionInformation:
                        return "IconAcdbm.png";
                    case ProjectItemType.ACDBRuntimeLog:
                        return "IconLog.png";
                    case ProjectItemType.SchemaInformation:
                    case ProjectItemType.SchemaInformationSub:
                    case ProjectItemType.SchemaInformationMissingSubCount:
                        return "IconSchemaInformation.png";
                    case ProjectItemType.Defaults:
                        return "IconDefault.bmp";
                    case ProjectItemType.AccessPropertyQueries:
                    case ProjectItemType.AccessPropertyTables:                         
                    case ProjectItemType.AccessVerCLSIDProperties:
                    case ProjectItemType.AccessVerCLSID:
                    case ProjectItemType.AccessVersionNumGuid:
                    case ProjectItemType.AccessVersionNum:
                    case ProjectItemType.AccessPropertyTableGroups:
                        return "IconAccessProperty.png";
                    case ProjectItemType.AccessPropertyQueriesGUID:
                        return "IconAccessPropertyQueries.png";
                    case ProjectItemType.AccessPropertyTablesGuid:
                        return "IconAccessPropertyTables.png";
                    case ProjectItemType.ACDBQueryInformation:
                        return "IconQuery.png";
                    default:
                        Trace.Assert(false);
                        return null;
                }
            }
        }
    }
}
