/*
 * View model for one saved diff profile entry: it wraps a settings DiffProfileInfo and lets the
 * user load, unload, open or delete it, or show its file in Explorer. The wrapped info object is
 * shared state, and FileName and LoadOnStart write through to it. Load hands the info to
 * DiffProfile.Load and then copies its Errors into Status. Open loads first when needed and opens
 * a tab only if data is then present. CanLoad and CanUnload are read from info.Data, so each
 * method that can change Data raises both notifications itself.
 */
using AccdbMerge.Scripting;
using AccdbMerge.ViewModel;
using GarmeZo.ViewModel;
using MssqlMerge;
using MssqlMerge.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace AccdbMerge.GarmeZo.ViewModel
{
    /// <summary>
    /// Diff Profile view model
    /// </summary>
    public class ProjectTabDiffProfile : ViewModelBase
    {
        /// <summary>
        /// Cached copies of info values taken in the constructor; FileName and LoadOnStart keep
        /// them in step with info.
        /// </summary>
        string _fileName;
        string _status;
        bool _loadOnStart;
        RelayCommand _cmdDelete;
        RelayCommand _cmdLoad;
        RelayCommand _cmdUnload;
        RelayCommand _cmdShowInFolder;
        RelayCommand _cmdOpen;
        readonly global::AccdbMerge.Common.Settings.DiffProfileInfo _info;
        /// <summary>
        /// Optional callback run last in Delete so the owner can drop this entry; when null, no one
        /// is told.
        /// </summary>
        readonly System.Action<ProjectTabDiffProfile> _onDelete;

        public ProjectTabDiffProfile(global::AccdbMerge.Common.Settings.DiffProfileInfo info,
            System.Action<ProjectTabDiffProfile> onDelete = null)
        {
            _info = info;
            _onDelete = onDelete;
            _fileName = info.FileName;
            _status = info.Errors;
            _loadOnStart = info.LoadOnAppStart;
            _cmdDelete = new RelayCommand(o => Delete());
            _cmdUnload = new RelayCommand(o => Unload());
            _cmdShowInFolder = new RelayCommand(o => ShowInFolder());
            _cmdLoad = new RelayCommand(o => Load());
            _cmdOpen = new RelayCommand(o => Open());
            // Auto-loads at construction only when startup loading is on, nothing is loaded yet
            // and a file name exists; a null name skips loading.
            if (info.LoadOnAppStart && info.Data == null && info.FileName != null)
                Load();
        }

        /// <summary>
        /// Gets or sets diff profile file name
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; _info.FileName = value; }
        }
        /// <summary>
        /// Gets or sets diff profile status text
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// Gets whether diff profile can be load
        /// </summary>
        public bool CanLoad { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _info.Data == null; } }
        /// <summary>
        /// Gets whether diff profile can be unload
        /// </summary>
        public bool CanUnload { get { return _info.Data != null; } }
        /// <summary>
        /// Allows to load diff profile on app startup
        /// </summary>
        public bool LoadOnStart
        {
            get { return _loadOnStart; }
            set { _loadOnStart = value; _info.LoadOnAppStart = value; Program.SaveSettings(false); }
        }
        /// <summary>
        /// Delete diff profile command
        /// </summary>
        public ICommand CmdDelete { get { return _cmdDelete; } }
        /// <summary>
        /// Load diff profile command
        /// </summary>
        public ICommand CmdLoad { get { return _cmdLoad; } }
        /// <summary>
        /// Unload diff profile command
        /// </summary>
        public ICommand CmdUnload { get { return _cmdUnload; } }
        /// <summary>
        /// Show diff profile file in folder command
        /// </summary>
        public ICommand CmdShowInFolder { get { return _cmdShowInFolder; } }
        /// <summary>
        /// Open diff profile command
        /// </summary>
        public ICommand CmdOpen { get { return _cmdOpen; } }

        /// <summary>
        /// Relative names resolve against the application base directory, the same directory Load
        /// passes on: a name profiles\p.xml becomes BaseDirectory plus profiles\p.xml, while a
        /// rooted name is used as is.
        /// </summary>
        string FullPath => Path.IsPathRooted(_fileName) ? _fileName
            : Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _fileName);

        void Unload()
        {
            // Clears the global current profile only when it is this entry's data, so unloading
            // one entry leaves another entry's active profile alone.
            if (global::GarmeZo.Data.DiffProfile.Current == _info.Data)
                global::GarmeZo.Data.DiffProfile.Current = null;
            _info.Data = null;
            OnPropertyChanged(nameof(CanLoad));
            OnPropertyChanged(nameof(CanUnload));
        }

        void Delete()
        {
            // Unloads before removal so the global current profile does not keep the data of an
            // entry no longer in the settings list.
            Unload();
            global::AccdbMerge.Common.Settings.Instance.FileOpen.DiffProfilesList.Remove(_info);
            Program.SaveSettings(false);
            _onDelete?.Invoke(this);
        }

        void Load()
        {
            // Status is re-read from info.Errors after the call, and both Can flags are re-raised
            // because the call may change info.Data.
            global::GarmeZo.Data.DiffProfile.Load(_info, System.AppDomain.CurrentDomain.BaseDirectory);
            _status = _info.Errors;
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(CanLoad));
            OnPropertyChanged(nameof(CanUnload));
        }

        void Open()
        {
            if (_info.Data == null)
                Load();
            // If loading yields no data, no tab opens and Status keeps whatever errors Load
            // recorded.
            if (_info.Data != null)
                global::AccdbMerge.ViewModel.MainWindow.Instance.OpenTab(
                    new global::AccdbMerge.ViewModel.DiffProfileTab(FullPath, _info.Data));
        }

        void ShowInFolder()
        {
            // Quotes the full path so a name with spaces stays one argument, as in /select,"C:\My
            // Files\p.xml".
            Process.Start("explorer.exe", "/select,\"" + FullPath + "\"");
        }
    }
}
