/*
 * Decides whether a data export covers all pages, either from saved settings or by asking the user
 * in a modal dialog. Ask returns the saved choice without a dialog when there is nothing paged or
 * asking is turned off. Accept can store the user's answer and turn off further asking.
 */
namespace AccdbMerge.ViewModel
{
    using System.Windows;

    public class DataExportConfirm : ViewModelBase, IDialogWindow
    {
        private bool exportAllPages;
        private bool exportAllPagesDontAskEveryTime;

        public bool ExportAllPages { get; set; }

        public bool ExportAllPagesDontAskEveryTime { get; set; }

        public DataExportConfirm()
        {
            ExportAllPages = AccdbMerge.Common.Settings.Instance.DataDiff.ExportAllPages;
        }

        internal Result Accept()
        {
            // Only when "don't ask every time" is ticked are the choice stored, asking switched
            // off and the settings saved.
            if (ExportAllPagesDontAskEveryTime)
            {
                var settings = AccdbMerge.Common.Settings.Instance.DataDiff;
                settings.ExportAllPages = ExportAllPages;
                settings.ExportAllPagesAskEveryTime = false;
                AccdbMerge.Program.SaveSettings(false);
            }
            return new Result { IsOk = true, ExportAllPages = ExportAllPages };
        }

        internal static Result Ask(bool hasPages)
        {
            var settings = AccdbMerge.Common.Settings.Instance.DataDiff;
            // Without pages, or with asking turned off, the saved ExportAllPages choice is
            // returned as accepted.
            if (!hasPages || !settings.ExportAllPagesAskEveryTime)
                return new Result { IsOk = true, ExportAllPages = settings.ExportAllPages };
            var window = new AccdbMerge.DataExportConfirmWindow(new DataExportConfirm())
                { Owner = Application.Current?.MainWindow };
            window.ShowDialog();
            // A window closed without a Result counts as cancelled and returns IsOk false.
            return window.Result ?? new Result { IsOk = false };
        }

        public class Result
        {
            private bool isOk;
            private bool exportAllPages;

            public static DataExportConfirm.Result Default;

            public bool IsOk { get; set; }

            public bool ExportAllPages { get; set; }
        }
    }
}
