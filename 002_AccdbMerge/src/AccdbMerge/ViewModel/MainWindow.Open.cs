/*
 * Opens projects into the left and right sides, from the open dialog, the clipboard, a reopen of
 * one side or a refresh of both. Every route ends in OpenSides, which asks the reload question at
 * most once for the pair, starts OpenProject on the start tab's panel for each side given, and
 * waits for all of them. Opened then refreshes the recent pairs and the per-category counts, and
 * AfterReload reloads or closes the other tabs. The state they share is AppState.Instance's Left
 * and Right and Settings.Instance.FileOpen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AccdbMerge.Common;
using GarmeZo.Common.SettingOptions;
using GarmeZo.Data;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        partial void InitOpenCommands()
        {
            // The dialog always shows both sides; the two flags only choose which of its results
            // are opened.
            openFileCommand = new RelayCommand(p => OpenWithDialog(true, true));
            openLeftCommand = new RelayCommand(p => OpenWithDialog(true, false));
            openRightCommand = new RelayCommand(p => OpenWithDialog(false, true));
            // The returned task is discarded, so the command returns while the open goes on.
            openFromClipboardLeftCommand = new RelayCommand(p => _ = OpenFromClipboard(false));
            openFromClipboardRightCommand = new RelayCommand(p => _ = OpenFromClipboard(true));
            // Reopen is enabled only while that side holds a project.
            reopenLeftCommand = new RelayCommand(p => _ = Reopen(false), p => AppState.Instance.Left != null);
            reopenRightCommand = new RelayCommand(p => _ = Reopen(true), p => AppState.Instance.Right != null);
            refreshCommand = new RelayCommand(p => _ = Refresh(), p => AppState.Instance.AnySideLoaded);
        }

        /// <summary>
        /// Null when no ProjectTab is open; Panel then returns null for both sides.
        /// </summary>
        ProjectTab StartTab => Tabs.OfType<ProjectTab>().FirstOrDefault();

        ProjectPanel Panel(bool isRight) => isRight ? StartTab?.RightPanel : StartTab?.LeftPanel;

        static Project Side(bool isRight) => isRight ? AppState.Instance.Right : AppState.Instance.Left;

        /// <summary>The dialog comes up filled from the given sides (a recent pair's), else from the loaded ones.</summary>
        internal void OpenWithDialog(bool left, bool right, ProjectOpenInfo leftInfo = null, ProjectOpenInfo rightInfo = null)
        {
            // Infos passed in win over the loaded ones, so a recent pair fills the dialog even
            // while other projects are loaded.
            var dialog = new OpenProtectedWindow(leftInfo ?? Side(false)?.OpenInfo, rightInfo ?? Side(true)?.OpenInfo);
            if (ShowDialogFor.Show(dialog) != true)
                return;
            // A side not asked for goes in as null, so OpenSides leaves it as it is.
            _ = OpenSides(left ? dialog.ResultLeft : null, right ? dialog.ResultRight : null);
        }

        internal Task OpenFromClipboard(bool isRight)
        {
            // A false result returns quietly; a true result with a null info means the clipboard
            // was read but held nothing usable.
            if (!OpenProtectedWindow.TryReadClipboard(out var info))
                return Task.CompletedTask;
            if (info == null)
            {
                AppMessageBox.Block("Open from clipboard",
                    "The clipboard holds neither the path of an .acdms file nor a connection string.");
                return Task.CompletedTask;
            }
            // The info goes to the requested side only; the other side gets null and stays open.
            return OpenSides(isRight ? null : info, isRight ? info : null);
        }

        internal Task Reopen(bool isRight)
        {
            var info = Side(isRight)?.OpenInfo;
            return info == null ? Task.CompletedTask : OpenSides(isRight ? null : info, isRight ? info : null);
        }

        /// <summary>
        /// A side with no project gives a null info, so a refresh with only the left loaded reopens
        /// just the left.
        /// </summary>
        Task Refresh() => OpenSides(Side(false)?.OpenInfo, Side(true)?.OpenInfo);

        /// <summary>
        /// A null side is not opened. While a project is open on a side to open, the reload
        /// question decides first, once for the pair; the tabs reload once every side has opened.
        /// </summary>
        async Task OpenSides(ProjectOpenInfo left, ProjectOpenInfo right)
        {
            // The question is skipped only when no side to open already has a project: left to
            // open with no left project and right null gives Reload without a dialog, while left
            // to open over a loaded left calls AskReload.
            var option = (left == null || Side(false) == null) && (right == null || Side(true) == null)
                ? ProjectReloadOption.Reload : AskReload();
            if (option == ProjectReloadOption.Cancel)
                return;
            // Index 0 is the left and 1 the right; a null side becomes a completed task so WhenAll
            // still waits for the others.
            await Opened(new[] { left, right }
                .Select((info, i) => info == null ? Task.CompletedTask : OpenProject(info, Panel(i == 1))).ToArray());
            AfterReload(option);
        }

        /// <summary>
        /// Asked when the option is Ask or ProjectReloadAskEveryTime is on; "don't ask me again"
        /// stores the answer.
        /// </summary>
        ProjectReloadOption AskReload()
        {
            var fileOpen = Settings.Instance.FileOpen;
            var option = fileOpen.ProjectReloadOption;
            // The stored option is returned without a dialog unless it is Ask or asking every time
            // is on.
            if (!fileOpen.ProjectReloadAskEveryTime && option != ProjectReloadOption.Ask)
                return option;
            // Ask itself is not offered as an answer, so the dialog starts on Reload.
            var confirm = new ProjectReloadConfirm(option == ProjectReloadOption.Ask ? ProjectReloadOption.Reload : option);
            var window = new ProjectReloadConfirmWindow(confirm);
            // Closing the window or any non-OK result cancels the whole open, and OpenSides opens
            // nothing.
            if (ShowDialogFor.Show(window) != true || !window.Result.IsOk)
                return ProjectReloadOption.Cancel;
            // The answer becomes the stored option and asking every time is turned off, so later
            // opens take it without a dialog.
            if (confirm.DontAskMeAgain)
            {
                fileOpen.ProjectReloadAskEveryTime = false;
                fileOpen.ProjectReloadOption = window.Result.Option;
                Program.SaveSettings(false);
            }
            return window.Result.Option;
        }

        void AfterReload(ProjectReloadOption option)
        {
            // The loop walks a copy, so closing tabs does not change the sequence it enumerates.
            foreach (var tab in Tabs.Where(t => !(t is ProjectTab)).ToList())
            {
                // LeaveClosed closes every tab but the project tab; any other option reloads
                // object list tabs and leaves other tab kinds as they are.
                if (option == ProjectReloadOption.LeaveClosed)
                    OnTabRequestClose(tab, EventArgs.Empty);
                else if (tab is ObjectListDiffTab objectList)
                    objectList.Load();
            }
        }

        async Task Opened(params Task[] opens)
        {
            await Task.WhenAll(opens);
            OnProjectsChanged();
            // Nothing the user did ends the load, so the commands that wait for a project ask again.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Once both sides are loaded, the pair goes first in the recent list and the counts are shown.</summary>
        internal void OnProjectsChanged()
        {
            var state = AppState.Instance;
            // Nothing is recorded or counted until both sides hold a project.
            if (!state.BothSidesLoaded)
                return;
            var fileOpen = Settings.Instance.FileOpen;
            fileOpen.RecentList = fileOpen.RecentList ?? new List<Settings.RecentPair>();
            // The pair is recorded with the current time, and the settings are saved at once.
            RecentHelper.Record(fileOpen.RecentList, state.Left.OpenInfo, state.Right.OpenInfo, DateTime.Now);
            Program.SaveSettings(false);
            // A new collection is built so the start tab shows the list in its new order.
            if (StartTab != null)
                StartTab.RecentPairs =
                    new System.Collections.ObjectModel.ObservableCollection<Settings.RecentPair>(fileOpen.RecentList);

            var options = Settings.Instance.TextDiff;
            var objectTypes = Settings.Instance.FileOpen.ObjectTypes;
            // With no ObjectTypes setting every category is counted; otherwise only categories
            // marked Load are counted.
            var summaries = ObjectChangeSummary.Categories
                .Where(c => objectTypes == null || objectTypes.Any(t => t.Type == c && t.Load))
                .ToDictionary(c => c, c => ObjectChangeSummary.Compute(state.Left, state.Right, c, options));
            // Both panels get the same summaries, each tagged with its own side.
            foreach (var isRight in new[] { false, true })
                Panel(isRight)?.SetCounts(summaries.Select(x => new ProjectItemCountInfo(x.Key, isRight, x.Value)).ToList());
        }
    }
}
