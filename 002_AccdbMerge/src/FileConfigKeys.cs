/// <summary>
/// Static folder paths for settings, logs, backups, scripts and output, with default version 1.
/// </summary>
internal static class FileConfigKeys
{
    internal static string SettingsFolder;
    internal static string LogFolder;
    internal static string BackupFolder;
    internal static string ScriptFolder;
    internal static string OutputFolder;
    internal const int DefaultVersion = 1;
}
