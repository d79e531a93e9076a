using System.Windows;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        partial void InitFindSettingsLicenseCommands()
        {
            findCommand = new RelayCommand(p => OpenTab(new FindTab(new FindTab.OpenArg(p as string))));
            settingsCommand = new RelayCommand(p =>
                new global::AccdbMerge.SettingsWindow(new SettingsWindow()) { Owner = Application.Current?.MainWindow }.ShowDialog());
            licenseInfoCommand = new RelayCommand(p =>
                new global::AccdbMerge.LicenseInfo(new ServerConnectionInfo()) { Owner = Application.Current?.MainWindow }.ShowDialog());
        }
    }
}
