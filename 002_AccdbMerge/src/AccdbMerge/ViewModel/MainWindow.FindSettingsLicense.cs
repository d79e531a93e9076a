using System.Windows;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        partial void InitFindSettingsLicenseCommands()
        {
            findCommand = new RelayCommand(p => OpenTab(new FindTab(new FindTab.OpenArg(p as string))));
            // Zoom and tab header width take effect once the window is closed (a cancel puts back what is in force).
            settingsCommand = new RelayCommand(p =>
            {
                new global::AccdbMerge.SettingsWindow(new SettingsWindow())
                    { Owner = Application.Current?.MainWindow }.ShowDialog();
                ApplyZoom();
                foreach (var tab in Tabs)
                    tab.OnSettingsChanged();
            });
            licenseInfoCommand = new RelayCommand(p =>
                new global::AccdbMerge.LicenseInfo(new ServerConnectionInfo())
                    { Owner = Application.Current?.MainWindow }.ShowDialog());
        }
    }
}
