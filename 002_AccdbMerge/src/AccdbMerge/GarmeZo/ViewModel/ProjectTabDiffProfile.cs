using AccdbMerge.Scripting;
using AccdbMerge.ViewModel;
using GarmeZo.ViewModel;
using MssqlMerge;
using MssqlMerge.Data;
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
        /// Plain fields with no change notification; bound views read these once and do not see
        /// later assignments.
        /// </summary>
        string _fileName;
        string _status;
        bool _loadOnStart;
        RelayCommand _cmdDelete;
        RelayCommand _cmdLoad;
        RelayCommand _cmdUnload;
        RelayCommand _cmdShowInFolder;
        RelayCommand _cmdOpen;

        /// <summary>
        /// Gets or sets diff profile file name
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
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
        public bool CanLoad { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return false; } }
        /// <summary>
        /// Gets whether diff profile can be unload
        /// </summary>
        public bool CanUnload { get { return false; } }
        /// <summary>
        /// Allows to load diff profile on app startup
        /// </summary>
        public bool LoadOnStart
        {
            get { return _loadOnStart; }
            set { _loadOnStart = value; }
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
    }
}
