/*
 * View model of the main window, created on first use of Instance and then kept for the life of
 * the program. It owns the tab list, the active tab, three progress panels (left, right and
 * centre) and the commands the window binds to. The constructor first opens a project tab and then
 * builds the command groups through partial Init methods, followed by the tab, zoom, full-screen,
 * copy and progress commands. OpenTab and OnTabRequestClose keep Tabs and ActiveTab in step, and
 * every change of the active tab raises ActiveTabChanged. Each progress property subscribes to its
 * panel, so a panel whose action turns to Close clears itself, and the tab control is disabled
 * while any panel is shown. OpenProject loads one side on a worker task and, on success, stores it
 * in AppState.
 */
using MssqlMerge.Data;
using MssqlMerge.Properties;
using GarmeZo.Ui.Tab;
using GarmeZo.ViewModel.Progress;
using System;
using System.Windows;
using System.Windows.Input;
using MssqlMerge;
using MssqlMerge.Ui.Tab;
using GarmeZo.Ui;
using GarmeZo;
using GarmeZo.Ui.Explorer;
using System.Data.SqlClient;
using GarmeZo.Dal;
using System.Collections.ObjectModel;
using static GarmeZo.Dal.DalBase;
using System.Windows.Controls;
using GarmeZo.ViewModel;
using MssqlMerge.Data.ProjectFileTypes;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow : ViewModelBase
    {
        /// <summary>
        /// A direct cast, so it throws when the view is of another type. ApplyZoom uses "as"
        /// instead so that it does nothing while no view is attached.
        /// </summary>
        AccdbMerge.MainWindow MainWindowView => (AccdbMerge.MainWindow)View;
        public ICommand CmdOpenFile => openFileCommand;
        public ICommand CmdOpenLeft => openLeftCommand;
        public ICommand CmdOpenRight => openRightCommand;
        public ICommand CmdOpenFromPathInClipboardLeft => openFromClipboardLeftCommand;
        public ICommand CmdOpenFromPathInClipboardRight => openFromClipboardRightCommand;
        public ICommand CmdReopenLeft => reopenLeftCommand;
        public ICommand CmdReopenRight => reopenRightCommand;
        public ICommand CmdFind { [MethodImpl(MethodImplOptions.NoInlining)] get => findCommand; }
        public ICommand CmdSettings => settingsCommand;

        public ICommand CmdSelectLeftAll { [MethodImpl(MethodImplOptions.NoInlining)] get => selectLeftAllCommand; }
        public ICommand CmdSelectLeftNone { [MethodImpl(MethodImplOptions.NoInlining)] get => selectLeftNoneCommand; }
        public ICommand CmdSelectLeftInvert { [MethodImpl(MethodImplOptions.NoInlining)] get => selectLeftInvertCommand; }

        public ICommand CmdSelectRightAll { [MethodImpl(MethodImplOptions.NoInlining)] get => selectRightAllCommand; }
        public ICommand CmdSelectRightNone { [MethodImpl(MethodImplOptions.NoInlining)] get => selectRightNoneCommand; }
        public ICommand CmdSelectRightInvert { [MethodImpl(MethodImplOptions.NoInlining)] get => selectRightInvertCommand; }

        RelayCommand openFileCommand;
        RelayCommand openLeftCommand;
        RelayCommand openRightCommand;
        RelayCommand openFromClipboardLeftCommand;
        RelayCommand openFromClipboardRightCommand;

        public ICommand CmdRefresh { [MethodImpl(MethodImplOptions.NoInlining)] get => refreshCommand; }

        public ICommand CmdShowAll { [MethodImpl(MethodImplOptions.NoInlining)] get => showAllCommand; }
        public ICommand CmdShowNewAndChanged { [MethodImpl(MethodImplOptions.NoInlining)] get => showNewAndChangedCommand; }

        public ICommand CmdShowNew { [MethodImpl(MethodImplOptions.NoInlining)] get => showNewCommand; }
        public ICommand CmdShowChanged { [MethodImpl(MethodImplOptions.NoInlining)] get => showChangedCommand; }
        public ICommand CmdShowUnchanged { [MethodImpl(MethodImplOptions.NoInlining)] get => showUnchangedCommand; }

        public ICommand CmdQuickFilter => quickFilterCommand;

        public ICommand CmdNavChangeLast { [MethodImpl(MethodImplOptions.NoInlining)] get => navChangeLastCommand; }
        public ICommand CmdNavChangeNext { [MethodImpl(MethodImplOptions.NoInlining)] get => navChangeNextCommand; }
        public ICommand CmdNavChangePrev { [MethodImpl(MethodImplOptions.NoInlining)] get => navChangePrevCommand; }
        public ICommand CmdNavChangeFirst { [MethodImpl(MethodImplOptions.NoInlining)] get => navChangeFirstCommand; }

        public ICommand CmdExportToExcel { [MethodImpl(MethodImplOptions.NoInlining)] get => exportToExcelCommand; }

        public ICommand CmdScripting { [MethodImpl(MethodImplOptions.NoInlining)] get => scriptingCommand; }

        public ICommand CmdCopyToClipboard { [MethodImpl(MethodImplOptions.NoInlining)] get => copyToClipboardCommand; }

        RelayCommand reopenLeftCommand;
        RelayCommand reopenRightCommand;

        public ICommand CmdBatchDataDiff { [MethodImpl(MethodImplOptions.NoInlining)] get => batchDataDiffCommand; }
        public ICommand CmdQueryDiff { [MethodImpl(MethodImplOptions.NoInlining)] get => queryDiffCommand; }


        /// <summary>
        /// Read from the program settings on each access.
        /// </summary>
        public bool HasCustomDataDiff => ProgramSettings.Instance.DataDiffPluginSet;


        RelayCommand findCommand;

        public ICommand CmdCustomDataDiff { [MethodImpl(MethodImplOptions.NoInlining)] get => customDataDiffCommand; }
        public ICommand CmdLicenseInfo => licenseInfoCommand;

        RelayCommand settingsCommand;
        RelayCommand selectLeftAllCommand;
        RelayCommand selectLeftNoneCommand;
        RelayCommand selectLeftInvertCommand;
        RelayCommand selectRightAllCommand;
        RelayCommand selectRightNoneCommand;
        RelayCommand selectRightInvertCommand;
        RelayCommand refreshCommand;

        public ICommand CmdCloseTab => closeTabCommand;
        public ICommand CmdSwitchPane => switchPaneCommand;
        public ICommand CmdZoom => zoomCommand;

        RelayCommand showAllCommand;

        RelayCommand showNewAndChangedCommand;
        /// <summary>
        /// Overwritten each time full screen is entered; used to restore the window when full
        /// screen is left.
        /// </summary>
        WindowState windowStateBeforeFullScreen = WindowState.Maximized;

        public bool IsFullScreen { get; private set; }
        public ICommand CmdFullScreen => fullScreenCommand;

        WindowStyle windowStyleBeforeFullScreen;

        public TabCollection Tabs { get; private set; }

        /// <summary>
        /// The setter goes through SetActiveTab, so assigning the same tab again raises neither the
        /// change notification nor the event.
        /// </summary>
        public TabBase ActiveTab { get => activeTab; set => SetActiveTab(value); }
        TabBase activeTab;

        public event EventHandler<ActiveTabChangedEventArgs> ActiveTabChanged;

        public class ActiveTabChangedEventArgs : EventArgs
        {
            public TabBase Tab { get; set; }
        }

        static MainWindow instance;
        /// <summary>
        /// Created on the first read and returned on every later read.
        /// </summary>
        public static MainWindow Instance => instance ?? (instance = new MainWindow());

        public Progress ProgressLeft { get => progressLeft; set => SetProgress(ref progressLeft, value); }
        public Progress ProgressRight { get => progressRight; set => SetProgress(ref progressRight, value); }
        public Progress ProgressCenter { get => progressCenter; set => SetProgress(ref progressCenter, value); }
        Progress progressLeft;
        Progress progressRight;
        Progress progressCenter;

        RelayCommand showNewCommand;

        /// <summary>
        /// True while the left, right or centre panel is shown; IsTabControlEnabled is its inverse.
        /// </summary>
        public bool IsAnyProgressOpen => (ProgressLeft != null) || (ProgressRight != null) || (ProgressCenter != null);

        public ICommand CmdProgressCloseBoth => progressCloseBothCommand;

        RelayCommand showChangedCommand;
        RelayCommand showUnchangedCommand;
        RelayCommand quickFilterCommand;
        RelayCommand navChangeLastCommand;

        public bool IsTabControlEnabled => !IsAnyProgressOpen;

        public ICommand CmdMergeToLeft { [MethodImpl(MethodImplOptions.NoInlining)] get => mergeToLeftCommand; }
        public ICommand CmdMergeToRight { [MethodImpl(MethodImplOptions.NoInlining)] get => mergeToRightCommand; }

        RelayCommand navChangeNextCommand;
        RelayCommand navChangePrevCommand;
        RelayCommand navChangeFirstCommand;
        RelayCommand exportToExcelCommand;
        RelayCommand scriptingCommand;
        RelayCommand copyToClipboardCommand;

        public ICommand CmdDeleteLeft { [MethodImpl(MethodImplOptions.NoInlining)] get => deleteLeftCommand; }
        public ICommand CmdDeleteRight { [MethodImpl(MethodImplOptions.NoInlining)] get => deleteRightCommand; }

        RelayCommand batchDataDiffCommand;
        RelayCommand queryDiffCommand;
        RelayCommand customDataDiffCommand;
        RelayCommand licenseInfoCommand;
        RelayCommand closeTabCommand;
        RelayCommand switchPaneCommand;
        RelayCommand zoomCommand;
        RelayCommand fullScreenCommand;
        RelayCommand progressCloseBothCommand;
        RelayCommand mergeToLeftCommand;
        RelayCommand mergeToRightCommand;
        RelayCommand deleteLeftCommand;
        RelayCommand deleteRightCommand;

        private MainWindow()
        {
            // Tabs must exist before OpenTab adds the project tab, which also becomes the active
            // tab.
            Tabs = new TabCollection();
            OpenTab(new ProjectTab());
            InitOpenCommands();
            InitObjectListCommands();
            InitExportCommands();
            InitDataCommands();
            InitBatchAndQueryCommands();
            InitFindSettingsLicenseCommands();
            // CanExecute checks ActiveTab for null before Execute uses it.
            closeTabCommand = new RelayCommand(p => ActiveTab.CmdClose.Execute(p),
                p => ActiveTab != null && ActiveTab.CmdClose.CanExecute(p));
            switchPaneCommand = new RelayCommand(p => SwitchPane(ActiveTab), p => ActiveTab is ISplitViewable);
            // A null parameter zooms in one step. Convert.ToInt32 also accepts a string such as
            // "-1", which zooms out one step, and "0", which resets the zoom.
            zoomCommand = new RelayCommand(p => Zoom(Convert.ToInt32(p ?? 1)));
            fullScreenCommand = new RelayCommand(p => ToggleFullScreen());
            // Copy is routed to the element that currently has keyboard focus.
            copyToClipboardCommand = new RelayCommand(
                p => ApplicationCommands.Copy.Execute(null, Keyboard.FocusedElement),
                p => ApplicationCommands.Copy.CanExecute(null, Keyboard.FocusedElement));
            progressCloseBothCommand = new RelayCommand(p => CloseProgress(), p => IsAnyProgressOpen);
        }

        /// <summary>
        /// With no active pane yet the right one becomes active; a text or query diff moves the
        /// focus to its editor.
        /// </summary>
        static void SwitchPane(TabBase tab)
        {
            // IsRightPaneActive is nullable: null or false moves to the right pane, true moves to
            // the left pane.
            var toRight = tab.IsRightPaneActive != true;
            tab.IsRightPaneActive = toRight;
            if (tab is TextDiffTab text)
                (toRight ? text.focusRightAction : text.focusLeftAction)?.Invoke();
            else if (tab is QueryDiffTab query)
                (toRight ? query.focusRightAction : query.focusLeftAction)?.Invoke();
        }

        /// <summary>Zooms by the step: positive in, negative out, 0 back to 100%.</summary>
        void Zoom(int step)
        {
            var appearance = Common.Settings.Instance.Appearance;
            // The new index is computed from the current index and the step. The zoom is applied,
            // and the settings are then saved so the level is kept.
            appearance.ZoomScaleIndex = Common.ZoomScales.Step(appearance.ZoomScaleIndex, step);
            ApplyZoom();
            Program.SaveSettings(false);
        }

        /// <summary>
        /// Passes the scale for the stored index and the ZoomWithoutToolbar flag on to the view.
        /// </summary>
        public void ApplyZoom()
        {
            var appearance = Common.Settings.Instance.Appearance;
            (View as AccdbMerge.MainWindow)?.ApplyZoom(Common.ZoomScales.ScaleOf(appearance.ZoomScaleIndex),
                appearance.ZoomWithoutToolbar);
        }

        void ToggleFullScreen()
        {
            var window = MainWindowView;
            if (!IsFullScreen)
            {
                // The style and state are stored so that leaving full screen restores them
                // exactly.
                windowStyleBeforeFullScreen = window.WindowStyle;
                windowStateBeforeFullScreen = window.WindowState;
                window.WindowStyle = WindowStyle.None;
                // Going through Normal makes a maximized window cover the taskbar too.
                window.WindowState = WindowState.Normal;
                window.WindowState = WindowState.Maximized;
                IsFullScreen = true;
            }
            else
            {
                window.WindowStyle = windowStyleBeforeFullScreen;
                window.WindowState = windowStateBeforeFullScreen;
                IsFullScreen = false;
            }
            // IsFullScreen has a plain private setter, so its change is raised here.
            OnPropertyChanged(nameof(IsFullScreen));
        }

        void CloseProgress()
        {
            // Each setter unhooks its panel and raises IsAnyProgressOpen and IsTabControlEnabled.
            ProgressLeft = null;
            ProgressRight = null;
            ProgressCenter = null;
        }

        /// <summary>A shown progress pane closes itself when its Close is chosen.</summary>
        void SetProgress(ref Progress field, Progress value, [CallerMemberName] string propertyName = null)
        {
            // The old panel is read before Set overwrites the field; when Set reports no change,
            // nothing is rewired.
            var old = field;
            if (!Set(ref field, value, propertyName))
                return;
            // The replaced panel is unhooked, so its later Close can no longer clear this slot.
            if (old != null)
                old.PropertyChanged -= OnProgressChanged;
            if (value != null)
                value.PropertyChanged += OnProgressChanged;
            OnPropertyChanged(nameof(IsAnyProgressOpen));
            OnPropertyChanged(nameof(IsTabControlEnabled));
        }

        /// <summary>
        /// Reacts only when ProgressAction changes to "Close". All three slots are checked, so the
        /// same panel is cleared from every slot that holds it.
        /// </summary>
        void OnProgressChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var progress = (Progress)sender;
            if (e.PropertyName != nameof(Progress.ProgressAction) || progress.ProgressAction != "Close")
                return;
            if (progress == ProgressLeft)
                ProgressLeft = null;
            if (progress == ProgressRight)
                ProgressRight = null;
            if (progress == ProgressCenter)
                ProgressCenter = null;
        }

        // Each group of commands is built in the part of this class that holds its jobs.
        partial void InitOpenCommands();
        partial void InitObjectListCommands();
        partial void InitExportCommands();
        partial void InitDataCommands();
        partial void InitBatchAndQueryCommands();
        partial void InitFindSettingsLicenseCommands();

        /// <summary>An open tab with the same key is brought forward instead of adding the new one.</summary>
        public TabBase OpenTab(TabBase tab)
        {
            // A tab with a null key is always added as new. A match needs both the same key and
            // the same runtime type, so tabs of different kinds that share a key stay separate. A
            // matched tab gets the new one through Reopen.
            var shown = tab.TabKey == null ? null
                : Tabs.FirstOrDefault(t => t.TabKey == tab.TabKey && t.GetType() == tab.GetType());
            if (shown == null)
            {
                shown = tab;
                // The handler is subscribed so that the tab's close request removes it from Tabs.
                shown.RequestClose += OnTabRequestClose;
                Tabs.Add(shown);
            }
            else
                shown.Reopen(tab);
            SetActiveTab(shown);
            return shown;
        }

        /// <summary>
        /// Assigning the tab that is already active does nothing, which avoids repeated
        /// notifications.
        /// </summary>
        void SetActiveTab(TabBase tab)
        {
            if (activeTab == tab)
                return;
            activeTab = tab;
            OnPropertyChanged(nameof(ActiveTab));
            ActiveTabChanged?.Invoke(this, new ActiveTabChangedEventArgs { Tab = tab });
        }

        public TabBase CreateOrChangeProjectTab(ProjectItemType objectType, string objectName)
        {
            // An existing list tab for this object type is reused, found by the argument's key;
            // the tab is then activated and its list moves to objectName.
            var arg = new ObjectListDiffTab.OpenArg(objectType);
            var tab = Tabs.OfType<ObjectListDiffTab>().FirstOrDefault(t => t.TabKey == arg.TabKey)
                ?? new ObjectListDiffTab(arg);
            OpenTab(tab);
            tab.SelectName(objectName);
            return tab;
        }

        /// <summary>
        /// True only for an existing file with the extension .accdb or .mdb, case ignored; for
        /// example, an existing "db.ACCDB" gives true, while null or an empty name gives false.
        /// </summary>
        public static bool GetProjectHasRunInAccess(string fileName)
        {
            if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return false;
            var extension = Path.GetExtension(fileName);
            return String.Equals(extension, ".accdb", StringComparison.OrdinalIgnoreCase)
                || String.Equals(extension, ".mdb", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A password in a panel's connection string was saved, so it stays saved.</summary>
        public Task ParseProject(ProjectPanel left, ProjectPanel right)
        {
            return OpenSides(FromPanel(left), FromPanel(right));
        }

        /// <summary>
        /// The connection string is parsed with SqlConnectionStringBuilder, which throws on a
        /// malformed string; a non-empty Password marks the side as opened with saved passwords.
        /// </summary>
        static ProjectOpenInfo FromPanel(ProjectPanel panel) => new ProjectOpenInfo { ConnString = panel.ConnectionString,
            OpenedWithSavePasswords = !string.IsNullOrEmpty(new SqlConnectionStringBuilder(panel.ConnectionString).Password) };

        /// <summary>
        /// Loads one side. Until the load succeeds, AppState and the panel's file name keep their
        /// old values.
        /// </summary>
        async Task OpenProject(ProjectOpenInfo info, ProjectPanel panel)
        {
            // Both values are null when the settings hold no object types; a repeated type in
            // those settings makes ToDictionary throw.
            info.ObjectsToLoad = AccdbMerge.Common.Settings.Instance.FileOpen.ObjectTypes
                ?.Where(t => t.Load).Select(t => t.Type).ToList();
            info.ObjectFilters = AccdbMerge.Common.Settings.Instance.FileOpen.ObjectTypes
                ?.ToDictionary(t => t.Type, t => t.Filter);
            var project = new Project { OpenInfo = info };
            // The side's progress panel shows the load; cancel leaves the side as it was.
            var cancel = new System.Threading.CancellationTokenSource();
            // Closing the panel empties this side's progress slot.
            var progress = new Progress(cancel, onClose: () => SetSideProgress(panel.IsRight, null));
            SetSideProgress(panel.IsRight, progress);
            progress.LoadAll();
            try
            {
                progress.Load("Loading " + info.GetDisplayName());
                // The load runs off the UI thread, and the code after the await resumes on the WPF
                // dispatcher, which is what lets it set properties the UI binds to.
                await Task.Run(() => ProjectLoader.Load(project));
            }
            catch (Exception exc)
            {
                // On failure the error is logged and its message is shown in the panel, then the
                // panel is saved and closed, and the side is not changed.
                global::GarmeZo.Common.Log.Write.Line(exc);
                progress.Load(exc.Message, true);
                progress.Save();
                progress.Close();
                return;
            }
            progress.Close();
            // A cancel requested during the load discards the result, leaving the side as it was.
            if (cancel.IsCancellationRequested)
                return;
            // The slot is cleared before the project is stored in AppState, and the panel then
            // shows the loaded file's name.
            SetSideProgress(panel.IsRight, null);
            if (panel.IsRight)
                global::GarmeZo.Data.AppState.Instance.Right = project;
            else
                global::GarmeZo.Data.AppState.Instance.Left = project;
            panel.FileName = info.GetDisplayName();
        }

        void SetSideProgress(bool isRight, Progress progress)
        {
            if (isRight)
                ProgressRight = progress;
            else
                ProgressLeft = progress;
        }

        /// <summary>If the closing tab was active, the tab before it becomes active.</summary>
        void OnTabRequestClose(object sender, EventArgs e)
        {
            var tab = (TabBase)sender;
            var index = Tabs.IndexOf(tab);
            // A negative index means the tab was already removed, so a repeated request is
            // ignored.
            if (index < 0)
                return;
            // The handler is unhooked before removal, so the closed tab keeps no reference to this
            // view model through its event.
            tab.RequestClose -= OnTabRequestClose;
            Tabs.RemoveAt(index);
            if (ActiveTab == tab)
                SetActiveTab(Tabs.Count == 0 ? null : Tabs[Math.Max(0, index - 1)]);
        }
    }
}
