namespace AccdbMerge.ViewModel
{
    using System.Windows;

    /// <summary>
    /// View model for the dialog that asks whether to export all pages of data or only the current
    /// one.
    /// </summary>
    public class DataExportConfirm : ViewModelBase, IDialogWindow
    {
        private bool exportAllPages;
        private bool exportAllPagesDontAskEveryTime;

        public bool ExportAllPages { get; set; }

        /// <summary>
        /// Lets the user keep the choice and skip this prompt on later exports.
        /// </summary>
        public bool ExportAllPagesDontAskEveryTime { get; set; }

        public class Result
        {
            private bool isOk;
            private bool exportAllPages;

            /// <summary>
            /// Shared default result for when no choice is made.
            /// </summary>
            public static DataExportConfirm.Result Default;

            public bool IsOk { get; set; }

            public bool ExportAllPages { get; set; }
        }
    }
}
