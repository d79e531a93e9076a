/*
 * Product identity constants: the app id, the product and display names, the error log file name,
 * the command-line executable name and the folder name.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using GarmeZo.Resources;
using static GarmeZo.View.Win32;

class ProductInfo
{
	internal const GarmeZo.Updates.AppId ProductAppId = GarmeZo.Updates.AppId.mssql;
	internal const string ProductName = "MssqlMerge";
	internal const string ProductDisplayName = "MssqlMerge";
	internal const string ErrorLogFileName = "MssqlMergeErrorLog.txt";
	internal const string CommandLineExeName = "MssqlMergeCmd.exe";
	internal const string ProductFolderName = "mssqlmerge";
}
