using System;
using System.Windows.Input;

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

        public string TabKey { get; protected set; }
        public MainWindow Parent { get; protected set; }
        internal ItemListDiffType? DiffType { get; set; }
        /// <summary>
        /// Read-only show filters; none of them has a setter here.
        /// </summary>
        public bool ShowAll { get; }
        public bool ShowNew { get; }
        public bool ShowChanged { get; }
        public bool ShowNewAndChanged { get; }
        public bool ShowUnchanged { get; }
        public abstract string IconPath { get; }
        public bool IsWaiting { get; protected set; }
        /// <summary>
        /// Read-only counterpart of IsWaiting for bindings that need the inverse.
        /// </summary>
        public bool IsNotWaiting { get; }
        public int MaxHeaderWidth { get; }

        public virtual bool CanClose { get; }
        public virtual bool CanCloseOthers { get; }

        /// <summary>
        /// Raised to ask the owner to close this tab.
        /// </summary>
        public event EventHandler RequestClose;

        public bool? IsLeftPaneActive { get; set; }

        public bool? IsRightPaneActive { get; set; }

        public ICommand CmdClose => cmdClose;
        public ICommand CmdCloseOthers => cmdCloseOthers;
    }
}
