/*
 * Backs the dialog shown when scripting some objects in a batch failed. The dialog lists the
 * failed items as text and lets the user proceed, send a report and give an email address.
 * GetResult lets the user proceed only when the OpenArg allowed it.
 */
namespace AccdbMerge.ViewModel
{
    using Microsoft.Win32;
    using MssqlMerge;
    using MssqlMerge.Ddl;
    using System.Collections.Generic;

    public class BatchObjectScriptError : ViewModelBase
    {
        private bool canProceed;
        private List<string> failedItems;
        private bool sendReport;
        private bool proceed;
        private string email;

        public bool CanProceed { get => canProceed; private set => canProceed = value; }
        public bool CanNotProceed { get => !CanProceed; }
        public List<string> FailedItems { get => failedItems; private set => failedItems = value; }

        public bool SendReport { get => sendReport; set => Set(ref sendReport, value); }
        public bool Proceed { get => proceed; set => Set(ref proceed, value); }
        public string Email { get => email; set => Set(ref email, value); }

        /// <summary>
        /// Puts one failed item on each line; with no items the text is empty.
        /// </summary>
        public string FailedItemsText => string.Join(System.Environment.NewLine, FailedItems ?? new List<string>());

        public BatchObjectScriptError(OpenArg arg)
        {
            CanProceed = arg.CanProceed;
            // A null list from the OpenArg becomes an empty one, so FailedItems is never null
            // after construction.
            FailedItems = arg.FailedItems ?? new List<string>();
        }

        public Result GetResult(bool proceed)
        {
            // A request to proceed is dropped when CanProceed is false; proceed true with
            // CanProceed false gives Proceed false.
            Proceed = proceed && CanProceed;
            return new Result { Proceed = Proceed, SendReport = SendReport, Email = Email };
        }

        public class OpenArg
        {
            private bool canProceed;
            private List<string> failedItems;

            public bool CanProceed { get; set; }
            public List<string> FailedItems { get; set; }
        }

        public class Result
        {
            private bool sendReport;
            private bool proceed;
            private string email;

            /// <summary>
            /// Default holds all-default values: both flags false and Email null.
            /// </summary>
            public static BatchObjectScriptError.Result Default = new BatchObjectScriptError.Result();

            public bool SendReport { get; set; }
            public bool Proceed { get; set; }
            public string Email { get; set; }
        }
    }
}
