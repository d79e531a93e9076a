/*
 * Folder paths and the schema version shared across the app, plus a log writer that takes either a
 * message or a format with one argument.
 */
using System.Data.Common;
using System.Windows;
using GarmeZo.Updates;

static class AppPaths
{
	internal static string DataFolder;
	internal static string LogFolder;
	internal static string TempFolder;
	internal static string BackupFolder;
	internal static string ConfigFolder;
	internal const int CurrentSchemaVersion = 1;
}

interface ILogWriter
{
	void Write(string message);
	void Write(string format, object arg);
}
