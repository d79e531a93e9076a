using System;
using System.Linq;
using System.Windows.Input;
using AccdbMerge.Common;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Base for every tab; subclasses must supply IconPath.
    /// </summary>
    public abstract class TabBase : ViewModelBase
    {
        string tabKey;
        MainWindow parent;
        ItemListDiffType? diffType;
        bool isWaiting;

        RelayCommand cmdClose;
        RelayCommand cmdCloseOthers;

        /// <summary>
        /// Nullable, so each pane flag can be true, false or unset.
        /// </summary>
        bool? isLeftPaneActive;
        bool? isRightPaneActive;

        protected TabBase()
        {
            cmdClose = new RelayCommand(p => RequestClose?.Invoke(this, EventArgs.Empty), p => CanClose);
            cmdCloseOthers = new RelayCommand(p => CloseOthers(), p => CanCloseOthers);
        }

        public string TabKey { get => tabKey; protected set => Set(ref tabKey, value); }
        /// <summary>
        /// The main window model holding this tab; the single main window unless one was given.
        /// </summary>
        public MainWindow Parent { get => parent ?? MainWindow.Instance; protected set => parent = value; }
        internal ItemListDiffType? DiffType
        {
            get => diffType;
            set
            {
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
        public bool ShowChanged { get => DiffType == ItemListDiffType.Changed; set { if (value) DiffType = ItemListDiffType.Changed; } }
        public bool ShowNewAndChanged { get => DiffType == ItemListDiffType.NewAndChanged; set { if (value) DiffType = ItemListDiffType.NewAndChanged; } }
        public bool ShowUnchanged { get => DiffType == ItemListDiffType.Unchanged; set { if (value) DiffType = ItemListDiffType.Unchanged; } }
        public abstract string IconPath { get; }
        public bool IsWaiting
        {
            get => isWaiting;
            protected set
            {
                if (Set(ref isWaiting, value))
                    OnPropertyChanged(nameof(IsNotWaiting));
            }
        }
        /// <summary>
        /// Read-only counterpart of IsWaiting for bindings that need the inverse.
        /// </summary>
        public bool IsNotWaiting => !IsWaiting;
        public int MaxHeaderWidth => Settings.Instance.Appearance.MaxTabHeaderWidth;

        public virtual bool CanClose => true;
        public virtual bool CanCloseOthers => true;

        /// <summary>
        /// Raised to ask the owner to close this tab.
        /// </summary>
        public event EventHandler RequestClose;

        public bool? IsLeftPaneActive { get => isLeftPaneActive; set => Set(ref isLeftPaneActive, value); }

        public bool? IsRightPaneActive { get => isRightPaneActive; set => Set(ref isRightPaneActive, value); }

        public ICommand CmdClose => cmdClose;
        public ICommand CmdCloseOthers => cmdCloseOthers;

        /// <summary>
        /// The tab's status line.
        /// </summary>
        public Apply Apply { get; } = new Apply();

        /// <summary>
        /// Asks every other closable tab of the parent to close.
        /// </summary>
        void CloseOthers()
        {
            foreach (var tab in Parent.Tabs.ToList())
            {
                if (tab != this && tab.CanClose)
                    tab.RequestClose?.Invoke(tab, EventArgs.Empty);
            }
        }
    }
}
