/*
 * Shows a modal message in the app's own dialog, with only an OK button. The text is split into
 * lines, each carried as a single text part, and every line after the first is marked as a new
 * paragraph. The dialog is owned by the main window when there is one. BlockButOk uses the
 * application name as the caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AccdbMerge
{
    public static class AppMessageBox
    {
        public static void Block(string title, string message)
        {
            var viewModel = new ViewModel.DratelorDialog
            {
                Caption = title,
                Lines = ToLines(message),
                OkText = "OK",
                HasCancel = false,
            };
            // Owner is null when there is no current Application or it has no main window, so the
            // dialog then has no owner.
            var dialog = new DratelorDialog(viewModel)
            {
                Owner = Application.Current?.MainWindow,
            };
            dialog.ShowDialog();
        }

        public static void BlockButOk(string message)
        {
            Block(App.ApplicationName, message);
        }

        /// <summary>Each line after the first starts a paragraph.</summary>
        static List<ViewModel.DratelorDialog.Line> ToLines(string message)
        {
            // A null message becomes one empty line. "a\r\nb\n" gives three lines, a, b and an
            // empty last one, because empty entries are kept. A lone \r is not a break and stays
            // in the text.
            return (message ?? string.Empty)
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Select((text, index) => new ViewModel.DratelorDialog.Line
                {
                    IsNewPara = index > 0,
                    Parts = new List<ViewModel.DratelorDialog.LinePart> { new ViewModel.DratelorDialog.LinePart { Text = text } },
                })
                .ToList();
        }
    }
}
