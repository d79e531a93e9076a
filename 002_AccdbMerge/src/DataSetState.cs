/*
 * Holds small pieces of shared state: a DataSet paired with a revision number, a process-wide dark
 * mode flag, and static application status values with a fixed version string.
 */
using System;
using System.Data;


    internal class DataSetState
    {
        private DataSet dataSet;
        private int revision;

        internal DataSet Data { get; set; }


        /// <summary>
        /// Revision is a separate settable value, and assigning Data does not change it.
        /// </summary>
        internal int Revision { get; set; }
    }


    internal static class DarkMode
    {
        private static bool _DarkMode;

        internal static bool IsEnabled { set; get; }
    }


    /// <summary>
    /// Every member is static, so all parts of the process read and write one shared set of status
    /// values.
    /// </summary>
    internal static class AppStatus
    {
        internal const string Blank = "";
        internal const string Version = "1.34.3";
        internal static readonly DateTime BuildDate;

        private static bool isLoaded;
        private static bool isBusy;
        private static bool isReady;
        private static DateTime lastChecked;
        private static string lastMessage;
        private static int errorCount;
        private static readonly string[] items;

        internal static bool IsLoaded { get; set; }



        internal static bool IsBusy { get; set; }

        internal static bool IsReady { get; set; }

        internal static DateTime LastChecked { get; set; }

        internal static string LastMessage { get; set; }

        internal static int ErrorCount { get; set; }
    }
