/*
 * Backs the dialog that collects connection details for a left and a right SQL Server database.
 * Each side is described either by server, authentication, user, password and database fields, or
 * by one connection string per side. The constructor seeds the fields from saved appearance
 * settings and from any ProjectOpenInfo passed in, starts a background server search and wires the
 * commands. Fill pushes an info into one side, UseFields leaves connection string mode by parsing
 * the strings into fields, and CreateOpenInfo turns the current state back into a ProjectOpenInfo
 * for testing, saving to an .acdms file or closing. Close with OK stores both results, writes the
 * dialog's settings back and raises CloseRequested.
 */
namespace AccdbMerge.ViewModel
{
    using MssqlMerge.Data;
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class OpenProtectedWindow : ViewModelBase, IDialogWindow
    {
        #region fields

        /// <summary>
        /// Nullable so an unset value can be told apart; DisplayPasswords reads null as true, so
        /// only an explicit false hides passwords.
        /// </summary>
        private bool? _displayPasswords;
        private string _serverLeft;
        private string _serverRight;
        private Authentication _authenticationLeft;
        private Authentication _authenticationRight;
        private string _userLeft;
        private string _userRight;
        private string _userPasswordLeft;
        private string _userPasswordRight;
        private string _databaseLeft;
        private string _databaseRight;
        private string _connectionResultLeft;
        private string _connectionResultRight;
        private bool _savePasswords;
        /// <summary>
        /// When true, both sides are described by their connection strings: the field inputs are
        /// disabled, and CreateOpenInfo ignores the fields, including the shared-login choice.
        /// </summary>
        private bool _useConnStrings;
        private bool _existsConnString;
        private string _connStringLeft;
        private string _connStringRight;
        /// <summary>
        /// When set in field mode, the right side reuses the left side's server, authentication,
        /// user and password in CreateOpenInfo and keeps only its own database.
        /// </summary>
        private bool _useTheSameForBoth;
        /// <summary>
        /// Stay null until Close(true) fills both; Close(false) sets them back to null.
        /// </summary>
        private ProjectOpenInfo _resultLeft;
        private ProjectOpenInfo _resultRight;
        /// <summary>
        /// Starts empty and is filled by FillServers once the background search returns.
        /// </summary>
        private ObservableCollection<string> _servers;

        private RelayCommand _cmdClose;
        private RelayCommand _cmdSaveAcdms;
        private RelayCommand _cmdLoadAcdms;
        private RelayCommand _cmdOpenFromPathInClipboard;
        private RelayCommand _cmdTestConnection;
        private RelayCommand _cmdTestConnectionCopyResult;

        #endregion fields

        #region properties

        /// <summary>
        /// These plain setters raise no change notification, so any code that writes the backing
        /// fields directly, as Fill does, must raise OnPropertyChanged itself for the view to see
        /// the new values.
        /// </summary>
        public string ServerLeft
        {
            get
            {
                return _serverLeft;
            }
            set
            {
                _serverLeft = value;
            }
        }

        public string ServerRight
        {
            get
            {
                return _serverRight;
            }
            set
            {
                _serverRight = value;
            }
        }

        public Authentication AuthenticationLeft
        {
            get
            {
                return _authenticationLeft;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The dependent flags are re-announced only when Set reports a change;
                // IsUserLeftEnabled reads AuthenticationLeft, and the other two flags are
                // announced along with it.
                if (Set(ref _authenticationLeft, value))
                {
                    OnPropertyChanged(nameof(IsUserLeftEnabled));
                    OnPropertyChanged(nameof(IsServerAndAuthenticationRightEnabled));
                    OnPropertyChanged(nameof(UseTheSameForBothEnabled));
                }
            }
        }

        public Authentication AuthenticationRight
        {
            get
            {
                return _authenticationRight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only the right user and password inputs depend on the right side's
                // authentication.
                if (Set(ref _authenticationRight, value))
                {
                    OnPropertyChanged(nameof(IsUserRightEnabled));
                }
            }
        }

        public string UserLeft
        {
            get
            {
                return _userLeft;
            }
            set
            {
                _userLeft = value;
            }
        }

        public string UserRight
        {
            get
            {
                return _userRight;
            }
            set
            {
                _userRight = value;
            }
        }

        public string UserPasswordLeft
        {
            get
            {
                return _userPasswordLeft;
            }
            set
            {
                _userPasswordLeft = value;
            }
        }

        public string UserPasswordRight
        {
            get
            {
                return _userPasswordRight;
            }
            set
            {
                _userPasswordRight = value;
            }
        }

        public string DatabaseLeft
        {
            get
            {
                return _databaseLeft;
            }
            set
            {
                _databaseLeft = value;
            }
        }

        public string DatabaseRight
        {
            get
            {
                return _databaseRight;
            }
            set
            {
                _databaseRight = value;
            }
        }

        public string ConnectionResultLeft
        {
            get { return _connectionResultLeft; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Announcing IsLeftCopyEnabled here updates the flag, but the copy command's
                // enablement is also requeried by TestConnection after it stores a result.
                if (Set(ref _connectionResultLeft, value))
                {
                    OnPropertyChanged(nameof(IsLeftCopyEnabled));
                }
            }
        }

        public bool IsLeftCopyEnabled
        {
            // True once a test has produced any text, whether the success line or an error
            // message.
            get { return !String.IsNullOrEmpty(_connectionResultLeft);}
        }

        public string ConnectionResultRight
        {
            get { return _connectionResultRight; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Set(ref _connectionResultRight, value))
                {
                    OnPropertyChanged(nameof(IsRightCopyEnabled));
                }
            }
        }

        public bool IsRightCopyEnabled
        {
            get { return !String.IsNullOrEmpty(_connectionResultRight); }
        }

        public bool IsUseTheSameForBothEnabled 
        {
            // The shared-login checkbox can be changed only in field mode.
            get { return !UseConnStrings; }
        }

        public bool DisplayPasswords 
        {
            get
            { 
                return _displayPasswords != false;
            }
            set
            {
                Set(ref _displayPasswords, value);
            }
        }

        public bool SavePasswords 
        {
            get
            { 
                return _savePasswords;
            }
            set
            {
                Set(ref _savePasswords, value);
            }
        }

        public bool UseConnStrings
        {
            get { return _useConnStrings; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Switching modes changes every flag that reads UseConnStrings, so all six are
                // re-announced; UseTheSameForBothEnabled is among them because it drops to false
                // in connection string mode even while the box stays ticked.
                if (Set(ref _useConnStrings, value))
                {
                    OnPropertyChanged(nameof(DontUseConnStrings));
                    OnPropertyChanged(nameof(IsServerAndAuthenticationRightEnabled));
                    OnPropertyChanged(nameof(IsLeftEnabled));
                    OnPropertyChanged(nameof(IsRightEnabled));
                    OnPropertyChanged(nameof(IsUseTheSameForBothEnabled));
                    OnPropertyChanged(nameof(UseTheSameForBothEnabled));
                }
            }
        }

        public bool DontUseConnStrings
        {
            get { return !UseConnStrings; }
        }

        public string ConnStringLeft 
        {
            get { return _connStringLeft; }
            set
            {
                _connStringLeft = value;
            }
        }
                    
        public string ConnStringRight
        {
            get { return _connStringRight; }
            set
            {
                _connStringRight = value;
            }
        }

        public bool UseTheSameForBoth
        {
            get { return _useTheSameForBoth; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Set(ref _useTheSameForBoth, value))
                {
                    // The shared login changes both its effective flag and whether the right
                    // server and authentication inputs can be edited.
                    OnPropertyChanged(nameof(UseTheSameForBothEnabled));
                    OnPropertyChanged(nameof(IsServerAndAuthenticationRightEnabled));
                }
            }
        }

        public bool UseTheSameForBothEnabled
        {
            // The tick takes effect only in field mode: UseTheSameForBoth true with UseConnStrings
            // true gives false.
            get { return UseTheSameForBoth && !UseConnStrings; }
        }

        public bool IsLeftEnabled
        {
            get { return !UseConnStrings; }
        }

        public bool IsRightEnabled
        {
            get { return !UseConnStrings; }
        }

        public bool IsServerAndAuthenticationRightEnabled
        {
            // The right server and authentication inputs are editable only in field mode, and only
            // when the right side is not borrowing the left side's login.
            get { return !UseConnStrings && !UseTheSameForBoth; }
        }

        public bool IsUserLeftEnabled
        {
            // User name and password matter only with SQL Server authentication; CreateOpenInfo
            // also drops them for any other mode.
            get { return AuthenticationLeft == Authentication.SqlServer; }
        }

        public bool IsUserRightEnabled
        {
            get { return AuthenticationRight == Authentication.SqlServer; }
        }

        /// <summary>
        /// These two options round-trip through the settings in the constructor and in Close and
        /// raise no notification when set.
        /// </summary>
        public bool ShowSaveLoad
        {
            get; set;
        }

        public bool SaveLoadEncryptPasswords 
        {
            get; set;
        }

        public ProjectOpenInfo ResultLeft
        {
            get
            {
                return _resultLeft;
            }
            private set
            {
                _resultLeft = value;
            }
        }

        public ProjectOpenInfo ResultRight
        {
            get
            {
                return _resultRight;
            }
            private set
            {
                _resultRight = value;
            }
        }

        public ObservableCollection<String> Servers
        {
            get { return _servers; }
            private set { _servers = value; }
        }

        #endregion properties

        #region commands

        public ICommand CmdClose
        {
            get { return _cmdClose; }
        }

        public ICommand CmdSaveAcdms
        {
            get { return _cmdSaveAcdms; }
        }

        public ICommand CmdLoadAcdms
        {
            get { return _cmdLoadAcdms; }
        }

        public ICommand CmdOpenFromPathInClipboard
        {
            get { return _cmdOpenFromPathInClipboard; }
        }

        public ICommand CmdTestConnection
        {
            get { return _cmdTestConnection; }
        }

        public ICommand CmdTestConnectionCopyResult
        {
            get { return _cmdTestConnectionCopyResult; }
        }

        #endregion commands

        /// <summary>True for OK (the results are set), false for cancel.</summary>
        public event Action<bool> CloseRequested;

        /// <summary>
        /// The dialog's settings twin is Settings.Appearance.OpenProtectedWindow; servers are
        /// searched in the background.
        /// </summary>
        public OpenProtectedWindow(ProjectOpenInfo left, ProjectOpenInfo right)
        {
            // A missing appearance section falls back to a fresh default settings object, so the
            // fields below start from defaults instead of failing on null.
            var settings = Common.Settings.Instance.Appearance?.OpenProtectedWindow
                ?? new Common.Settings.AppearanceSettings.OpenProtectedWindowSettings();
            _serverLeft = settings.ServerLeft;
            _serverRight = settings.ServerRight;
            _useTheSameForBoth = settings.UseTheSameForBoth;
            _displayPasswords = settings.DisplayPasswords;
            _savePasswords = settings.SavePasswords;
            ShowSaveLoad = settings.ShowSaveLoad;
            SaveLoadEncryptPasswords = settings.SaveLoadEncryptPasswords;
            // Fill runs after the settings so that an info passed in overrides the saved servers;
            // the left side goes first because filling the right side compares it with the left
            // fields already set.
            if (left != null)
                Fill(false, left);
            if (right != null)
                Fill(true, right);
            // The collection exists before the search starts, so the additions in FillServers have
            // a target.
            Servers = new ObservableCollection<string>();
            // The task is discarded, so the dialog is built without waiting and the server list
            // grows when the search finishes.
            _ = FillServers();

            // The parameter decides OK or cancel: true or the text "True" in any case closes with
            // results, and anything else cancels.
            _cmdClose = new RelayCommand(p => Close(IsTrue(p)));
            // The test runs as a discarded task, so the command returns at once and the result
            // text arrives later.
            _cmdTestConnection = new RelayCommand(p => _ = TestConnection(IsRight(p)));
            // Copies whichever side's result the parameter names; the ?? keeps Clipboard.SetText
            // from receiving null, which it rejects. The second lambda enables the command only
            // when that side has a result.
            _cmdTestConnectionCopyResult = new RelayCommand(
                p => System.Windows.Clipboard.SetText((IsRight(p) ? ConnectionResultRight : ConnectionResultLeft)
                    ?? string.Empty),
                p => IsRight(p) ? IsRightCopyEnabled : IsLeftCopyEnabled);
            _cmdSaveAcdms = new RelayCommand(p => SaveAcdms(IsRight(p)));
            _cmdLoadAcdms = new RelayCommand(p => LoadAcdms(IsRight(p)));
            _cmdOpenFromPathInClipboard = new RelayCommand(p => OpenFromPathInClipboard(IsRight(p)));
        }

        /// <summary>
        /// Accepts a bool or the text "Right" in any case, so a command parameter given as text
        /// works too; anything else, including null, means the left side.
        /// </summary>
        static bool IsRight(object parameter) => parameter is bool b ? b
            : string.Equals(parameter as string, "Right", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Same rule as IsRight for the text "True"; null or any other value means false.
        /// </summary>
        static bool IsTrue(object parameter) => parameter is bool b ? b
            : string.Equals(parameter as string, "True", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The recent list may be null when there is no FileOpen section and is passed on as it is.
        /// The search runs on the thread pool, and its results are added to Servers one by one
        /// after the await.
        /// </summary>
        async Task FillServers()
        {
            var recent = Common.Settings.Instance.FileOpen?.RecentList;
            var servers = await Task.Run(() => MssqlMerge.Utils.SqlServerList.Search(recent));
            foreach (var server in servers)
                Servers.Add(server);
        }

        /// <summary>
        /// A side opened by fields fills its connection string box too, for when the other side
        /// switches the dialog to connection strings.
        /// </summary>
        void Fill(bool isRight, ProjectOpenInfo info)
        {
            var connString = info.HasConnString ? info.ConnString : info.GetConnectionString();
            if (isRight) _connStringRight = connString; else _connStringLeft = connString;
            // A connection string on either side switches the whole dialog to connection string
            // mode; the fields of the side being filled are then left as they were.
            if (info.HasConnString)
                UseConnStrings = true;
            else if (isRight)
            {
                // The right fields are written straight to their backing fields and announced by
                // the loop below. Example for the shared-login check that follows: left server
                // "SRV" with Windows authentication and a right info on "srv" with Windows keeps
                // it on, because server names compare ignoring case; a right info with SQL Server
                // login "a" against left user "b" turns it off.
                _serverRight = info.ServerName;
                // Authentication goes through the property so that IsUserRightEnabled is
                // re-announced.
                AuthenticationRight = info.Authentication;
                _userRight = info.UserName;
                _userPasswordRight = info.Password;
                _databaseRight = info.Database;
                // A right side on another server or login is not the left one's: it opens with its own.
                UseTheSameForBoth = UseTheSameForBoth
                    && string.Equals(info.ServerName, _serverLeft, StringComparison.OrdinalIgnoreCase)
                    && info.Authentication == _authenticationLeft
                    && (info.Authentication == Authentication.Windows || info.UserName == _userLeft);
            }
            else
            {
                // Filling the left side never touches the shared-login flag; that flag is only
                // re-checked when the right side is filled.
                _serverLeft = info.ServerName;
                AuthenticationLeft = info.Authentication;
                _userLeft = info.UserName;
                _userPasswordLeft = info.Password;
                _databaseLeft = info.Database;
            }
            // All ten field names are announced whichever side was filled, because none of these
            // plain setters notifies.
            foreach (var name in new[] { nameof(ServerLeft), nameof(ServerRight), nameof(UserLeft), nameof(UserRight),
                nameof(UserPasswordLeft), nameof(UserPasswordRight), nameof(DatabaseLeft), nameof(DatabaseRight),
                nameof(ConnStringLeft), nameof(ConnStringRight) })
                OnPropertyChanged(name);
        }

        /// <summary>With "the same for both" on, the left side's server and login serve both sides.</summary>
        internal ProjectOpenInfo CreateOpenInfo(bool isRight)
        {
            // In connection string mode only the side's string and SavePasswords travel; the
            // fields and the shared-login choice play no part.
            if (UseConnStrings)
                return new ProjectOpenInfo { ConnString = isRight ? ConnStringRight : ConnStringLeft,
                    OpenedWithSavePasswords = SavePasswords };
            // sameAsLeft is true for the left side itself and for the right side when it borrows
            // the left login. Example: isRight true with UseTheSameForBoth true gives ServerLeft,
            // AuthenticationLeft, UserLeft and UserPasswordLeft, combined with DatabaseRight.
            var sameAsLeft = !isRight || UseTheSameForBoth;
            var authentication = sameAsLeft ? AuthenticationLeft : AuthenticationRight;
            // User and password are set to null for any authentication other than SQL Server, so a
            // login typed earlier does not travel with a Windows connection; the database always
            // comes from the side itself.
            return new ProjectOpenInfo
            {
                ServerName = sameAsLeft ? ServerLeft : ServerRight,
                Authentication = authentication,
                UserName = authentication == Authentication.SqlServer ? (sameAsLeft ? UserLeft : UserRight) : null,
                Password = authentication == Authentication.SqlServer
                    ? (sameAsLeft ? UserPasswordLeft : UserPasswordRight) : null,
                Database = isRight ? DatabaseRight : DatabaseLeft,
                OpenedWithSavePasswords = SavePasswords,
            };
        }

        async Task TestConnection(bool isRight)
        {
            // The info is built on the calling thread, so the field values are read before the
            // worker starts; the connection is then opened and disposed on the thread pool.
            var info = CreateOpenInfo(isRight);
            string result;
            try
            {
                result = await Task.Run(() =>
                {
                    using (var connection = info.OpenConnection())
                        return "Connected: " + info.GetDisplayName() + ", server version " + connection.ServerVersion;
                });
            }
            catch (Exception exc) when (exc is System.Data.Common.DbException || exc is SqlExceptionWithOpenInfo
                || exc is InvalidOperationException || exc is ArgumentException)
            {
                // Failures of the listed kinds become the result text shown for that side; other
                // exception types are not caught here.
                result = exc.Message;
            }
            // The result goes to the side that was tested, and its setter announces that side's
            // copy flag.
            if (isRight)
                ConnectionResultRight = result;
            else
                ConnectionResultLeft = result;
            // The copy command's CanExecute reads the result text, so WPF is asked to re-evaluate
            // command states now instead of waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>The password only when passwords are saved; encrypted when SaveLoadEncryptPasswords is on.</summary>
        void SaveAcdms(bool isRight)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "Connection (*.acdms)|*.acdms",
                DefaultExt = Common.Acdms.Extension };
            // A cancelled or closed file dialog (false or null) saves nothing.
            if (dialog.ShowDialog() != true)
                return;
            // The file receives the info as CreateOpenInfo builds it at this moment, so in
            // connection string mode only the string and the SavePasswords flag are written.
            Common.Acdms.FromOpenInfo(CreateOpenInfo(isRight), SavePasswords, SaveLoadEncryptPasswords).Save(dialog.FileName);
        }

        void LoadAcdms(bool isRight)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Connection (*.acdms)|*.acdms" };
            if (dialog.ShowDialog() != true)
                return;
            ProjectOpenInfo info;
            try
            {
                // Failures of the listed kinds while reading or decrypting show a message naming
                // the file and leave the dialog unchanged.
                info = Common.Acdms.Load(dialog.FileName).ToOpenInfo();
            }
            catch (Exception exc) when (exc is System.IO.IOException || exc is UnauthorizedAccessException
                || exc is System.Runtime.Serialization.SerializationException
                || exc is System.Security.Cryptography.CryptographicException)
            {
                AppMessageBox.Block(dialog.FileName, exc.Message);
                return;
            }
            // UseFields first switches to field mode, parsing any current connection strings into
            // fields; Fill then turns connection string mode back on if the loaded info carries a
            // string.
            UseFields();
            Fill(isRight, info);
        }

        /// <summary>
        /// Leaving connection strings, a side's fields are read from its connection string, as OK
        /// opens the fields.
        /// </summary>
        void UseFields()
        {
            // Connection strings are parsed only when the dialog is in connection string mode;
            // both sides are visited so that each keeps a matching field set.
            if (UseConnStrings)
                foreach (var isRight in new[] { false, true })
                {
                    var connString = isRight ? _connStringRight : _connStringLeft;
                    try
                    {
                        // An empty or null string leaves that side's fields untouched.
                        if (!string.IsNullOrEmpty(connString))
                            Fill(isRight, Common.Acdms.FromConnString(connString));
                    }
                    catch (ArgumentException)
                    {
                        // a connection string that can't be read leaves that side's fields as they are
                    }
                }
            // Set after the loop, so field mode holds whatever the Fill calls above did to
            // UseConnStrings.
            UseConnStrings = false;
        }

        /// <summary>
        /// False when the clipboard could not be read (the user is told); info is null when it
        /// holds no connection.
        /// </summary>
        internal static bool TryReadClipboard(out ProjectOpenInfo info)
        {
            // Assigned before the try so that the out parameter has a value on the failing path
            // too.
            info = null;
            try
            {
                info = ProjectOpenInfo.FromClipboardText(System.Windows.Clipboard.GetText());
                return true;
            }
            catch (Exception exc) when (exc is System.IO.IOException || exc is UnauthorizedAccessException
                || exc is System.Runtime.Serialization.SerializationException
                || exc is System.Security.Cryptography.CryptographicException)
            {
                AppMessageBox.Block("Open from clipboard", exc.Message);
                return false;
            }
        }

        void OpenFromPathInClipboard(bool isRight)
        {
            // Both a failed read, which the user has already been told about, and clipboard text
            // that holds no connection end here without changing the dialog.
            if (!TryReadClipboard(out var info) || info == null)
                return;
            // An info described by fields leaves connection string mode first; an info with a
            // string needs no switch because Fill turns that mode on.
            if (!info.HasConnString)
                UseFields();
            Fill(isRight, info);
        }

        void Close(bool ok)
        {
            if (ok)
            {
                // Both results are built before the settings are written, so they reflect exactly
                // what the dialog showed at OK.
                ResultLeft = CreateOpenInfo(false);
                ResultRight = CreateOpenInfo(true);
                var appearance = Common.Settings.Instance.Appearance;
                // Without an appearance section nothing is persisted, though the results are still
                // set; a missing dialog section is created and attached to the appearance before
                // it is filled.
                if (appearance != null)
                {
                    var settings = appearance.OpenProtectedWindow = appearance.OpenProtectedWindow
                        ?? new Common.Settings.AppearanceSettings.OpenProtectedWindowSettings();
                    settings.ServerLeft = ServerLeft;
                    settings.ServerRight = ServerRight;
                    settings.UseTheSameForBoth = UseTheSameForBoth;
                    settings.DisplayPasswords = DisplayPasswords;
                    settings.SavePasswords = SavePasswords;
                    settings.ShowSaveLoad = ShowSaveLoad;
                    settings.SaveLoadEncryptPasswords = SaveLoadEncryptPasswords;
                    Program.SaveSettings(false);
                }
            }
            else
            {
                ResultLeft = null;
                ResultRight = null;
            }
            // Raised last, so the results are already in place when a handler reads them.
            CloseRequested?.Invoke(ok);
        }
    }
}
