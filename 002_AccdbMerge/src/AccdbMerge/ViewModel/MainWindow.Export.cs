using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Win32;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        /// <summary>
        /// CmdExportToExcel: the active tab's export tables go to a workbook the user names.
        /// </summary>
        partial void InitExportCommands()
        {
            exportToExcelCommand = new RelayCommand(p => ExportToExcel(), p => HasExportTables(ActiveTab));
        }

        /// <summary>
        /// Whether the tab has tables to export, without building them.
        /// </summary>
        static bool HasExportTables(TabBase tab)
        {
            return tab is TableStructureDiffTab
                || (tab is ViewDefinitionDiffTab definition && definition.ViewDefinitionData != null)
                || (tab is TableDiffTab data && data.TotalPages > 0);
        }

        /// <summary>
        /// The tables a tab exports, one sheet each, paired with the sheet names; null for a tab
        /// that has none (a view definition diff has none until its definitions are loaded).
        /// </summary>
        static List<Tuple<string, DataTable>> ExportTablesOf(TabBase tab)
        {
            if (tab is TableStructureDiffTab structure)
                return structure.ExportData;
            if (tab is ViewDefinitionDiffTab definition && definition.ViewDefinitionData != null)
                return definition.ExportData;
            if (tab is TableDiffTab data)
                return data.ConfirmExportData();
            return null;
        }

        /// <summary>
        /// Asks for the .xlsx file, proposing the tab's name, and writes the active tab's tables
        /// to it. A file that cannot be written is reported.
        /// </summary>
        void ExportToExcel()
        {
            var tab = ActiveTab;
            var tables = ExportTablesOf(tab);
            if (tables == null)
                return;
            var dialog = new SaveFileDialog
            {
                Filter = "Excel workbook (*.xlsx)|*.xlsx" + (tab is TableDiffTab ? "|CSV (*.csv)|*.csv" : ""),
                DefaultExt = ".xlsx",
                FileName = ExportFileName(tab.DisplayName),
                OverwritePrompt = true,
            };
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                // CSV: a file per side, named by the opener or after the chosen file.
                if (dialog.FilterIndex == 2 && tab is TableDiffTab data)
                {
                    string folder = Path.GetDirectoryName(dialog.FileName),
                        name = Path.GetFileNameWithoutExtension(dialog.FileName);
                    DelimitedText.WriteFile(Path.Combine(folder, data.FileToExportLeft ?? name + "_Left.csv"), tables[0].Item2);
                    DelimitedText.WriteFile(Path.Combine(folder, data.FileToExportRight ?? name + "_Right.csv"), tables[1].Item2);
                }
                else
                    ProjectTarget.Export(dialog.FileName, tables);
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
            {
                global::GarmeZo.Common.Log.Write.Line(exc);
                AppMessageBox.Block(dialog.FileName, exc.Message);
            }
        }

        /// <summary>
        /// The tab's name with the characters a file name cannot hold replaced by "_".
        /// </summary>
        static string ExportFileName(string name)
        {
            name = string.IsNullOrEmpty(name) ? "Export" : name;
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name + ".xlsx";
        }
    }
}
