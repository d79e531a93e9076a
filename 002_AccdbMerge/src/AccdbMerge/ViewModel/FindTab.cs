/*
 * Searches the loaded left and right projects for text and collects the matches as rows a user can
 * open. CmdFindAll checks the query, clears FindResults and walks the project tables of each
 * enabled side. SearchInItem sends code-like objects to a line-by-line scan of their document text
 * and all other objects to a match on their name. Both paths decide through MatchesQuery, which
 * applies the MatchCase, MatchWholeWord and MatchRegex settings. Each hit is added through
 * TryAddFindResult on the main thread, which also reports it in the status bar. A FindResultItem's
 * CmdDrillDown opens that object's diff tab on the side it came from and selects the matched line.
 */
using MssqlMerge.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    public class FindTab : TabBase, IDialogWindow
    {
        /// <summary>
        /// Carries the text a find tab is opened with; its TabKey embeds that text, so searches for
        /// different text get different keys.
        /// </summary>
        public class OpenArg
        {
            public OpenArg(string searchFor)
            {
                SearchFor = searchFor;
            }

            public string SearchFor { get; private set; }

            public string TabKey
            {
                get
                {
                    return $"Search for '{SearchFor}'";
                }
            }
        }

        /// <summary>
        /// SearchInLeft and SearchInRight start checked exactly for the sides that have a project
        /// loaded when the tab is built.
        /// </summary>
        public FindTab(OpenArg arg)
        {
            TabKey = arg.TabKey;
            DisplayName = "Find";
            SearchFor = arg.SearchFor;
            FindResults = new ObservableCollection<FindResultItem>();
            SearchInLeft = CanSearchInLeft;
            SearchInRight = CanSearchInRight;
        }

        public override string IconPath
        {
            get
            {
                return "/Images/PackageSearch_16.ico";
            }
        }

        private string _searchFor;
        public string SearchFor
        {
            get
            {
                return this._searchFor;
            }
            set
            {
                _searchFor = value;
                this.OnPropertyChanged(nameof(this.SearchFor));
            }
        }
        private bool _matchWholeWord;
        public bool MatchWholeWord
        {
            get
            {
                return _matchWholeWord;
            }
            set
            {
                _matchWholeWord = value;
                this.OnPropertyChanged(nameof(this.MatchWholeWord));
            }
        }
        private bool _matchCase;
        public bool MatchCase
        {
            get
            {
                return _matchCase;
            }
            set
            {
                _matchCase = value;
                this.OnPropertyChanged(nameof(this.MatchCase));
            }
        }
        private bool _matchRegex;
        public bool MatchRegex
        {
            get
            {
                return _matchRegex;
            }
            set
            {
                _matchRegex = value;
                this.OnPropertyChanged(nameof(this.MatchRegex));
                // CanMatchWholeWord is derived from MatchRegex, so its change is raised here as
                // well.
                this.OnPropertyChanged(nameof(this.CanMatchWholeWord));
            }
        }
        /// <summary>
        /// Whole-word matching is offered only outside regex mode; MatchesQuery tests MatchRegex
        /// first, so a MatchWholeWord left set has no effect while a pattern is used.
        /// </summary>
        public bool CanMatchWholeWord
        {
            get
            {
                return !this.MatchRegex;
            }
        }
        private ObservableCollection<FindResultItem> _findResults;
        public ObservableCollection<FindResultItem> FindResults
        {
            get
            {
                return this._findResults;
            }
            private set
            {
                _findResults = value;
                this.OnPropertyChanged(nameof(this.FindResults));
            }
        }
        private bool _searchInLeft;
        public bool SearchInLeft
        {
            get
            {
                return this._searchInLeft;
            }
            set
            {
                _searchInLeft = value;
                this.OnPropertyChanged(nameof(this.SearchInLeft));
            }
        }
        private bool _searchInRight;
        public bool SearchInRight
        {
            get
            {
                return this._searchInRight;
            }
            set
            {
                _searchInRight = value;
                this.OnPropertyChanged(nameof(this.SearchInRight));
            }
        }
        /// <summary>
        /// The configured side names become the Project value of each result, which is how
        /// FindResultItem.CmdDrillDown finds the side again.
        /// </summary>
        public string LeftProjectName
        {
            get
            {
                return Config.LeftProjectName;
            }
        }
        public string RightProjectName
        {
            get
            {
                return Config.RightProjectName;
            }
        }
        /// <summary>
        /// Read from Project on every call, unlike SearchInLeft, which holds the choice made in the
        /// constructor or by the user.
        /// </summary>
        public bool CanSearchInLeft
        {
            get
            {
                return Project.Left != null;
            }
        }
        public bool CanSearchInRight
        {
            get
            {
                return Project.Right != null;
            }
        }

        private string _error;
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                this.OnPropertyChanged(nameof(this.Error));
                // HasError is derived from Error, so both changes are raised together.
                this.OnPropertyChanged(nameof(this.HasError));
            }
        }
        /// <summary>
        /// True for any non-empty message; setting Error to null or to an empty string hides it.
        /// </summary>
        public bool HasError
        {
            get
            {
                return !string.IsNullOrEmpty(Error);
            }
        }
        private RelayCommand _cmdFindAll;
        public ICommand CmdFindAll
        {
            get
            {
                // The command is built on first read and the same instance is returned afterwards.
                if (_cmdFindAll == null)
                {
                    _cmdFindAll = new RelayCommand(arg =>
                    {
                        // Any previous message is cleared first, so a search that passes the
                        // checks shows no error.
                        Error = null;
                        // A query made only of spaces is refused, as is an empty one.
                        if (string.IsNullOrWhiteSpace(this.SearchFor))
                        {
                            Error = "Search for is empty";
                            return;
                        }
                        // An invalid pattern is refused the same way, with the parser's message.
                        if (this.MatchRegex)
                        {
                            try
                            {
                                // Matching against an empty string forces the pattern to be
                                // parsed; the match result itself is discarded.
                                Regex.IsMatch(string.Empty, this.SearchFor);
                            }
                            catch (ArgumentException exc)
                            {
                                Error = exc.Message;
                                return;
                            }
                        }
                        // Old results are cleared only after both checks pass, so a refused query
                        // leaves the previous results in place.
                        FindResults.Clear();
                        App.AppInst.ExecuteInMainThread(() =>
                        {
                            // A side is searched only when its box is checked and its project is
                            // still loaded; the inner check covers a project closed after the box
                            // was set.
                            if (SearchInLeft)
                            {
                                if (Project.Left != null)
                                {
                                    foreach (var projectTable in Project.Left.Projects)
                                    {

                                        // Each project table of the side is scanned with the
                                        // side's configured name attached to every hit.
                                        this.SearchInProject(app: App.AppInst, project: projectTable, projectName: this.LeftProjectName);
                                    }
                                }
                            }
                            if (SearchInRight)
                            {
                                if (Project.Right != null)
                                {
                                    foreach (var projectTable in Project.Right.Projects)
                                    {

                                        this.SearchInProject(app: App.AppInst, project: projectTable, projectName: this.RightProjectName);
                                    }
                                }
                            }
                        });
                    });
                }
                return _cmdFindAll;
            }
        }

        /// <summary>
        /// Generic over the item type, so one method scans any project table; a null table is
        /// skipped.
        /// </summary>
        private void SearchInProject<TObject>(App app, ProjectTableBase<TObject> project, string projectName) where TObject : ProjectItemBase
        {
            if (null == project)
            {
                return;
            }
            foreach (var loopItem in project.List)
            {
                SearchInItem(app: app, value: loopItem, projectName: projectName);
            }
        }

        /// <summary>
        /// Functions, procedures, tables and views are searched in their document text line by
        /// line; every other object type is matched by its name only.
        /// </summary>
        private void SearchInItem<TObject>(App app, TObject value, string projectName) where TObject : ProjectItemBase
        {
            switch (value.ObjectType)
            {
                case ProjectItemType.Function:
                case ProjectItemType.Procedure:
                case ProjectItemType.Table:
                case ProjectItemType.View:
                    SearchInDocument(app: app, value: value, projectName: projectName);
                    break;
                default:
                    SearchInStandardField(app: app, value: value, projectName: projectName);
                    break;
            }
        }
        /// <summary>
        /// Decides one candidate string against the current options. Null or empty strings never
        /// match, so blank lines and unnamed items yield no result, even for a pattern that would
        /// match empty text.
        /// </summary>
        private bool MatchesQuery(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return false;
            }
            var query = this.SearchFor;
            // Case is ignored unless MatchCase is set; the plain search below makes the same
            // choice through an ordinal comparison.
            var options = this.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
            if (this.MatchRegex)
            {
                // In regex mode the search text is used as a pattern as written; CmdFindAll has
                // refused an invalid pattern before the search.
                return Regex.IsMatch(fieldValue, query, options);
            }

            if (this.MatchWholeWord)
            {
                // The query is escaped so its characters are taken literally, then bounded by \b.
                // For example, 'Order' matches 'Order Details' but not 'Orders', because the 's'
                // after 'Order' is a word character and leaves no boundary.
                return Regex.IsMatch(fieldValue, @"\b" + Regex.Escape(query) + @"\b", options);
            }
            else
            {
                // The plain search is an ordinal substring test: 'ord' finds 'Orders' unless
                // MatchCase is set.
                return fieldValue.IndexOf(query, this.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
        private void SearchInStandardField<TObject>(App app, TObject value, string projectName) where TObject : ProjectItemBase
        {
            if (MatchesQuery(value.Name))
            {
                app.ExecuteInMainThread(() =>
                {
                    TryAddFindResult(
                        projectName: projectName,
                        objectType: value.ObjectType,
                        objectName: ObjectListDiff.Key(value),
                        parentObjectName: null,
                        lineNo: 0,
                        occurrence: value.Name
                    );
                });
            }
        }


        private void SearchInDocument<TObject>(App app, TObject value, string projectName) where TObject : ProjectItemBase
        {
            var lineNo = 0;
            // An item without document text falls back to DocumentLines.Empty, so the loop needs
            // no null check.
            var lines = (value.DocumentLines ?? DocumentLines.Empty).LineArray;
            for (var i = 0; i < lines.Length; i++)
            {
                lineNo++;
                if (this.MatchesQuery(lines[i].Text))
                {
                    // The closure gets a copy taken in this iteration; capturing lineNo itself
                    // would show whatever value the loop has reached by the time the delegate
                    // runs.
                    var foundLineNo = lineNo;
                    // The stored occurrence has leading and trailing white space removed, while
                    // the match above was made on the untrimmed text.
                    var occurrence = lines[i].Text.Trim();
                    app.ExecuteInMainThread(() => {
                        this.TryAddFindResult(
                            projectName: projectName,
                            objectType: value.ObjectType,
                            objectName: ObjectListDiff.Key(value),
                            parentObjectName: value.ParentObject?.Name,
                            lineNo: foundLineNo,
                            occurrence: occurrence
                        );
                    });
                }
            }
        }
        /// <summary>
        /// Adds one result and echoes it in the status bar. The colour is set to success before the
        /// add. An exception from building or adding the row does not propagate; it turns the
        /// status into a failure message that names the object.
        /// </summary>
        private void TryAddFindResult(
            string projectName, 
            ProjectItemType objectType,
            string objectName, 
            string parentObjectName, 
            int lineNo, 
            string occurrence)
        {
            try
            {
                Apply.StatusMessageColor = Enumerations.MessageColor.Success;
                var findResult = new FindResultItem()
                {
                    Project = projectName,
                    ObjectType = objectType,
                    ObjectName = objectName,
                    ParentObjectName = parentObjectName,
                    LineNo = lineNo,
                    Occurrence = occurrence
                };
                this.FindResults.Add(findResult);
                // With a parent, the message joins project, type, parent and object with dots;
                // without one, the parent part is left out.
                if (ValueHelper.IsEmpty(parentObjectName))
                {
                    Apply.StatusMessage = $"Matched {projectName}.{objectType}.{objectName}";
                }
                else
                {
                    Apply.StatusMessage = $"Matched {projectName}.{objectType}.{parentObjectName}.{objectName}";
                }
            }
            catch (Exception ex)
            {
                Apply.StatusMessageColor = Enumerations.MessageColor.Fail;
                if (ValueHelper.IsEmpty(parentObjectName))
                {
                    Apply.StatusMessage = $"Cannot search {projectName}.{objectType}.{objectName}: {ex.Message}";
                }
                else
                {
                    Apply.StatusMessage = $"Cannot search {projectName}.{objectType}.{parentObjectName}.{objectName}: {ex.Message}";
                }
            }
        }

        /// <summary>
        /// One row of FindResults; its CmdDrillDown reopens the object the row names.
        /// </summary>
        public class FindResultItem : ViewModelBase
        {
            private string _project;
            public string Project
            {
                get
                {
                    return _project;
                }
                set
                {
                    _project = value;
                    this.OnPropertyChanged(nameof(this.Project));
                }
            }
            private ProjectItemType _objectType;
            public ProjectItemType ObjectType
            {
                get
                {
                    return _objectType;
                }
                set
                {
                    _objectType = value;
                    this.OnPropertyChanged(nameof(this.ObjectType));
                }
            }
            private string _objectName;
            public string ObjectName
            {
                get
                {
                    return _objectName;
                }
                set
                {
                    _objectName = value;
                    this.OnPropertyChanged(nameof(this.ObjectName));
                }
            }
            private string _parentObjectName;
            public string ParentObjectName
            {
                get
                {
                    return _parentObjectName;
                }
                set
                {
                    _parentObjectName = value;
                    this.OnPropertyChanged(nameof(this.ParentObjectName));
                }
            }
            private int _lineNo;
            public int LineNo
            {
                get
                {
                    return _lineNo;
                }
                set
                {
                    _lineNo = value;
                    this.OnPropertyChanged(nameof(this.LineNo));
                }
            }

            private string _occurrence;
            public string Occurrence
            {
                get
                {
                    return _occurrence;
                }
                set
                {
                    _occurrence = value;
                    this.OnPropertyChanged(nameof(this.Occurrence));
                }
            }

            private RelayCommand _cmdDrillDown;
            public ICommand CmdDrillDown
            {
                get
                {
                    if (_cmdDrillDown == null)
                    {
                        _cmdDrillDown = new RelayCommand(arg =>
                        {
                            var tabs = App.AppInst.MainPage.Tabs;

                            // The side is found by comparing the stored project name with the
                            // configured names, left first. A result whose name matches neither
                            // only raises a warning.
                            if (this.Project == Config.LeftProjectName)
                            {
                                if (tabs.Project.Left == null)
                                {
                                    return;
                                }
                                // The cast yields null for any other tab type, and the command
                                // then stops without selecting a line.
                                var page = tabs.Project.Left.CreateOrChangeProjectTab(
                                    collection: tabs.Collection, 
                                    objectType: this.ObjectType, 
                                    objectName: this.ObjectName,
                                    addToTabControl: true) as ObjectListDiffTab;
                                if (page == null)
                                {
                                    return;
                                }
                                // The line number goes to the tab as the line to select, on the side
                                // it was found on; name-only matches pass line 0.
                                page.SelectedLineIsRight = false;
                                page.SelectedLineNo = this.LineNo;
                                return;
                            }
                            if (this.Project == Config.RightProjectName)
                            {
                                if (tabs.Project.Right == null)
                                {
                                    return;
                                }
                                var page = tabs.Project.Right.CreateOrChangeProjectTab(
                                    collection: tabs.Collection,
                                    objectType: this.ObjectType,
                                    objectName: this.ObjectName,
                                    addToTabControl: true) as ObjectListDiffTab;
                                if (page == null)
                                {
                                    return;
                                }
                                // SelectedLineIsRight is set before SelectedLineNo because the
                                // SelectedLineNo setter passes it on to the text diff.
                                page.SelectedLineIsRight = true;
                                page.SelectedLineNo = this.LineNo;
                                return;
                            }
                            App.AppInst.Warning($"Unknown project type '{this.Project}' in search result");
                        });
                    }
                    return _cmdDrillDown;
                }
            }

        }
    }
}
