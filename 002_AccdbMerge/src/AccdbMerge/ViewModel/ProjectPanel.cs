/*
 * Backs one side's project panel: the open file name, the list of per-type count rows, and the
 * commands to open, reopen, open from the clipboard, show the file in its folder and clear the row
 * selection. Most commands forward to MainWindow together with the side flag. The open info is
 * read from the app state's left or right project each time it is needed. Setting FileName clears
 * the selected row and re-announces the file-dependent properties; SetCounts replaces the row
 * list.
 */
namespace AccdbMerge.ViewModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using MssqlMerge;
    using MssqlMerge.Data;

    public class ProjectPanel : ViewModelBase
    {
        private ItemListDiffType diffType;
        private ConcurrentStack<ProjectItemCountInfo> selectedHistory;
        private ProjectPanel otherPanel;
        private bool isRight;
        private List<ProjectItemCountInfo> panelData;
        private bool hasShowNewCancel;
        private bool hasShowChangedCancel;
        private bool hasShowNewAndChangedCancel;
        private bool hasShowUnchangedCancel;
        private string _fileName;
        private RelayCommand _cmdShowAll;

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

        public List<ProjectItemCountInfo> Counts
        {
            get
            {
                return panelData;
            }
            private set
            {
                this.panelData = value;
            }
        }

        public bool HasShowNewCancel
        {
            get
            {
                return hasShowNewCancel;
            }
            private set
            {
                hasShowNewCancel = value;
            }
        }

        public bool HasShowChangedCancel
        {
            get
            {
                return hasShowChangedCancel;
            }
            private set
            {
                hasShowChangedCancel = value;
            }
        }

        public bool HasShowNewAndChangedCancel
        {
            get
            {
                return hasShowNewAndChangedCancel;
            }
            private set
            {
                hasShowNewAndChangedCancel = value;
            }
        }

        public bool HasShowUnchangedCancel
        {
            get
            {
                return hasShowUnchangedCancel;
            }
            private set
            {
                hasShowUnchangedCancel = value;
            }
        }

        public ICommand CmdShowAll
        {
            get { return _cmdShowAll; }
        }

        private RelayCommand _cmdReopenFile;
        private bool hasOpenProtected;
        private RelayCommand _cmdShowInFolder;
        private RelayCommand _cmdOpenFile;
        private bool hasOpenAcdms;
        private bool hasOpenFromPathInClipboard;
        private string openAcdmsTooltip;
        private RelayCommand _cmdOpenFromPathInClipboard;
        private string cmdOpenFromPathInClipboardTooltip;

        public string FileName
        {
            get
            {
                return _fileName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Before the name changes, the first row found with a selection is reset to -1, so
                // the panel does not keep a highlighted row from the previous file.
                if (this.panelData != null)
                {
                    var lineNoinfo = this.panelData.FirstOrDefault(t => t.SelectedLineNo != -1);
                    if (lineNoinfo != null)
                        lineNoinfo.SelectedLineNo = -1;
                }

                // The dependent properties are announced by their string names, and only when Set
                // reports a change.
                if (Set<string>(ref _fileName, value))
                {
                    OnPropertyChanged("HasFile");
                    OnPropertyChanged("HasNoFile");
                    OnPropertyChanged("DragMessage");
                    OnPropertyChanged(nameof(HasRunInAccess));
                    OnPropertyChanged("HasShowInFolder");
                    OnPropertyChanged("HasOpenProtected");
                    OnPropertyChanged("HasOpenAcdms");
                    OnPropertyChanged("OpenAcdmsTooltip");
                    OnPropertyChanged("HasOpenFromPathInClipboard");
                }
            }
        }

        public bool HasFile
        {
            get { return !String.IsNullOrEmpty(this.FileName); }
        }

        public bool HasNoFile
        {
            get { return string.IsNullOrEmpty(this.FileName); }
        }

        public string DragMessage
        {
            get
            {
                if (this.HasFile)
                    return null;
                else
                {
                    return "Drop project file here";
                }
            }
        }

        public bool HasRunInAccess
        {
            // MainWindow is asked again on every read, using the current file name.
            get { return MainWindow.GetProjectHasRunInAccess(this.FileName); }
        }

        public bool HasShowInFolder
        {
            get { return !String.IsNullOrEmpty(this._fileName); }
        }

        public ICommand CmdShowInFolder
        {
            get { return _cmdShowInFolder; }
        }

        public bool HasOpenProtected
        {
            get { return this.hasOpenProtected; }
        }

        public bool HasOpenFromPathInClipboard
        {
            get { return this.hasOpenFromPathInClipboard; }
        }

        public bool HasOpenAcdms
        {
            get { return this.hasOpenAcdms; }
        }

        public string OpenAcdmsTooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.openAcdmsTooltip;
            }
        }

        public ICommand CmdOpenFile
        {
            get { return _cmdOpenFile; }
        }

        public ICommand CmdOpenFromPathInClipboard
        {
            get { return _cmdOpenFromPathInClipboard; }
        }

        public string CmdOpenFromPathInClipboardTooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cmdOpenFromPathInClipboardTooltip;
            }
        }

        public ICommand CmdReopenFile
        {
            get { return _cmdReopenFile; }
        }

        public ProjectPanel(bool isRight)
        {
            IsRight = isRight;
            cmdOpenFromPathInClipboardTooltip = "Open the .acdms file path or the connection string in the clipboard";
            // The two flags passed are always opposite: a left panel passes true, false and a
            // right panel passes false, true.
            _cmdOpenFile = new RelayCommand(p => MainWindow.Instance.OpenWithDialog(!IsRight, IsRight));
            // Reopen is enabled only while the panel has a file name.
            _cmdReopenFile = new RelayCommand(p => _ = MainWindow.Instance.Reopen(IsRight), p => HasFile);
            _cmdOpenFromPathInClipboard = new RelayCommand(p => _ = MainWindow.Instance.OpenFromClipboard(IsRight));
            // Show in folder is enabled only when the open info has a path to an existing file; a
            // missing info gives a null path, for which File.Exists returns false.
            _cmdShowInFolder = new RelayCommand(p => ShowInFolder(), p => System.IO.File.Exists(OpenInfo?.FilePath));
            _cmdShowAll = new RelayCommand(p => ShowAll());
        }

        /// <summary>
        /// Null when the app state has no project on this side.
        /// </summary>
        internal ProjectOpenInfo OpenInfo => (IsRight ? global::GarmeZo.Data.AppState.Instance.Right
            : global::GarmeZo.Data.AppState.Instance.Left)?.OpenInfo;

        internal void SetCounts(List<ProjectItemCountInfo> counts)
        {
            // The private setter raises no notification, so the new list is announced here.
            Counts = counts;
            OnPropertyChanged(nameof(Counts));
        }

        void ShowInFolder()
        {
            // Explorer's /select switch opens the folder with the file highlighted; the path is
            // quoted so spaces survive. OpenInfo is expected to be non-null here, since the
            // command is only enabled when its file exists.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + OpenInfo.FilePath + "\"");
        }

        void ShowAll()
        {
            selectedHistory?.Clear();
            // Each row's setter re-announces its own colours; a null row list is treated as empty.
            foreach (var row in panelData ?? new List<ProjectItemCountInfo>())
                row.SelectedLineNo = -1;
            // Counts is re-announced so the list view refreshes after the selections are cleared.
            OnPropertyChanged(nameof(Counts));
        }

        public string ConnectionString { get; set; }

        /// <summary>The panel as the recent pairs name it when they set its connection.</summary>
        public ProjectPanel TableDataDiffModel => this;
    }
}
