namespace AccdbMerge.ViewModel
{
    using Microsoft.Win32;
    using MssqlMerge;
    using MssqlMerge.Ddl;
    using System.Collections.Generic;

    /// <summary>
    /// View model for the dialog shown after a batch object script fails; it lists the failed items
    /// and asks whether to go on.
    /// </summary>
    public class BatchObjectScriptError : ViewModelBase
    {
        private bool canProceed;
        private List<string> failedItems;
        private bool sendReport;
        private bool proceed;
        private string email;

        public bool CanProceed { get; private set; }
        /// <summary>
        /// Read-only, so it is worked out from CanProceed and not stored.
        /// </summary>
        public bool CanNotProceed { get; }
        public List<string> FailedItems { get; private set; }

        public bool SendReport { get; set; }
        public bool Proceed { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// The caller passes these values in when it opens the dialog.
        /// </summary>
        public class OpenArg
        {
            private bool canProceed;
            private List<string> failedItems;

            public bool CanProceed { get; set; }
            public List<string> FailedItems { get; set; }
        }

        /// <summary>
        /// The user's choices are returned to the caller here; Default stands for the dialog having
        /// no result.
        /// </summary>
        public class Result
        {
            private bool sendReport;
            private bool proceed;
            private string email;

            public static BatchObjectScriptError.Result Default;

            public bool SendReport { get; set; }
            public bool Proceed { get; set; }
            public string Email { get; set; }
        }
    }
}
