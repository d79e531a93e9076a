/*
 * Base of the main window's tabs. It holds the tab key, the owning window, the waiting state and a
 * diff-type filter, and it builds the close commands. CmdClose raises RequestClose for the owner
 * to handle, and CmdCloseOthers raises it on every other closable tab of Parent. Setting DiffType
 * notifies all five Show flags, which behave like radio buttons over it. Helpers find project
 * items by name and open data or query diff tabs through Parent.OpenTab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AccdbMerge.Common;

namespace AccdbMerge.ViewModel
{
    public abstract class TabBase : ViewModelBase
    {
        string tabKey;
        MainWindow parent;
        ItemListDiffType? diffType;
        bool isWaiting;

        RelayCommand cmdClose;
        RelayCommand cmdCloseOthers;

        bool? isLeftPaneActive;
        bool? isRightPaneActive;

        protected TabBase()
        {
            cmdClose = new RelayCommand(p => RequestClose?.Invoke(this, EventArgs.Empty), p => CanClose);
            cmdCloseOthers = new RelayCommand(p => CloseOthers(), p => CanCloseOthers);
        }

        public virtual string TabKey { get => tabKey; protected set => Set(ref tabKey, value); }
        /// <summary>
        /// Until a subclass sets it, the tab belongs to MainWindow.Instance.
        /// </summary>
        public MainWindow Parent { get => parent ?? MainWindow.Instance; protected set => parent = value; }
        internal ItemListDiffType? DiffType
        {
            get => diffType;
            set
            {
                // Every Show getter is derived from DiffType, so every one must be notified on
                // each change. A null DiffType makes all five false.
                if (Set(ref diffType, value))
                {
                    OnPropertyChanged(nameof(ShowAll));
                    OnPropertyChanged(nameof(ShowNew));
                    OnPropertyChanged(nameof(ShowChanged));
                    OnPropertyChanged(nameof(ShowNewAndChanged));
                    OnPropertyChanged(nameof(ShowUnchanged));
                }
            }
        }
        /// <summary>
        /// Show filters over DiffType: setting one to true selects it, so exactly one is on.
        /// </summary>
        public bool ShowAll { get => DiffType == ItemListDiffType.All; set { if (value) DiffType = ItemListDiffType.All; } }
        public bool ShowNew { get => DiffType == ItemListDiffType.New; set { if (value) DiffType = ItemListDiffType.New; } }
        public bool ShowChanged { get => DiffType == ItemListDiffType.Changed;
            set { if (value) DiffType = ItemListDiffType.Changed; } }
        public bool ShowNewAndChanged { get => DiffType == ItemListDiffType.NewAndChanged;
            set { if (value) DiffType = ItemListDiffType.NewAndChanged; } }
        public bool ShowUnchanged { get => DiffType == ItemListDiffType.Unchanged;
            set { if (value) DiffType = ItemListDiffType.Unchanged; } }
        public abstract string IconPath { get; }
        public bool IsWaiting
        {
            get => isWaiting;
            protected set
            {
                // IsNotWaiting is derived from IsWaiting and would go stale in bindings without
                // this notification.
                if (Set(ref isWaiting, value))
                    OnPropertyChanged(nameof(IsNotWaiting));
            }
        }
        public bool IsNotWaiting => !IsWaiting;
        /// <summary>
        /// The user's width never goes below the minimum. Example: a setting of 50 with a minimum
        /// of 80 gives 80.
        /// </summary>
        public int MaxHeaderWidth => Math.Max(Settings.Instance.Appearance.MaxTabHeaderWidth,
            Settings.AppearanceSettings.MinTabHeaderWidth);

        /// <summary>
        /// Lets bound tab headers re-read MaxHeaderWidth after the settings change.
        /// </summary>
        internal void OnSettingsChanged() => OnPropertyChanged(nameof(MaxHeaderWidth));

        public virtual bool CanClose => true;
        public virtual bool CanCloseOthers => true;

        /// <summary>
        /// OpenTab brings this tab back for tab, a new one of the same key; lists built once are
        /// built anew here.
        /// </summary>
        internal virtual void Reopen(TabBase tab) { }

        public event EventHandler RequestClose;

        public bool? IsLeftPaneActive { get; set; }

        public bool? IsRightPaneActive { get => isRightPaneActive; set => Set(ref isRightPaneActive, value); }

        public ICommand CmdClose => cmdClose;
        public ICommand CmdCloseOthers => cmdCloseOthers;

        public Apply Apply { get; } = new Apply();

        void CloseOthers()
        {
            // Loops over a snapshot, so the loop does not depend on Parent.Tabs staying the same
            // while the close handlers run.
            foreach (var tab in Parent.Tabs.ToList())
            {
                // Tabs whose CanClose is false stay open.
                if (tab != this && tab.CanClose)
                    tab.RequestClose?.Invoke(tab, EventArgs.Empty);
            }
        }

        /// <summary>By name, or by schema and name ("dbo.Orders"), ignoring case.</summary>
        protected static T FindByName<T>(IEnumerable<T> items, string name) where T : MssqlMerge.Data.ProjectItemBase
        {
            // A plain name match wins over a schema-qualified one. Example: "dbo.Orders" finds
            // table Orders in schema dbo only when no item is itself named "dbo.Orders". items may
            // be enumerated twice.
            return items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(x => string.Equals(x.OwnerSchema + "." + x.Name, name,
                    StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>"Orders" for one name, "Orders / Orders2" when the sides differ.</summary>
        protected static string PairCaption(string left, string right)
        {
            // A null or empty right name also gives just the left name.
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(right)
                ? left : left + " / " + right;
        }

        protected void OpenDataDiff(string tableName, string rightTableName = null)
        {
            // The new tab receives both table names through the initializer before OpenTab shows
            // it.
            Parent.OpenTab(Construct<TablesDataDiffTab>(t => { t._tableName = tableName; t.RightTableName = rightTableName; }));
        }

        /// <summary>Query diff reading all rows of the table or view of each side.</summary>
        protected void OpenAllRowsQuery(string title, string from, string rightFrom)
        {
            // The from text is inserted into the SQL unchanged.
            var query = new global::GarmeZo.Data.DiffProfile.Query { Id = Guid.NewGuid(), Title = title,
                Created = DateTime.Now, Text = "SELECT * FROM " + from };
            // Per-side texts are set only when the sources differ. Example: "dbo.A" and "dbo.B"
            // give Text1 "SELECT * FROM dbo.A" and Text2 "SELECT * FROM dbo.B"; equal sources
            // leave only Text.
            if (rightFrom != from)
            {
                query.Text1 = query.Text;
                query.Text2 = "SELECT * FROM " + rightFrom;
            }
            Parent.OpenTab(Construct<QueryDiffTab>(t => t.DiffProfileQuery = query));
        }
    }
}
