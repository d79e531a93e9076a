/*
 * Data model for a merge script: settings, source applications keyed by string, column sets, an
 * item list and tokens. Every item type implements IMergeItem, whose BuildScript returns script
 * text and whose Apply acts on the context. Both methods receive a ScriptContext carrying the
 * writer, variables, the project tab and a confirmation flag. Two abstract bases, ItemDiffBase and
 * DiffStepBase, hold the options their subclasses share, such as label, overwrite mode and
 * continuation mode. The nested classes are plain property holders with no initializers, so
 * references and lists start null and enum fields start at their zero member.
 */
using System.Collections.Generic;
using AccdbMerge.ViewModel;
using MssqlMerge.Data;

internal partial class MergeModel
{
    private MergeSettings _mergeOptions;
    /// <summary>
    /// Internal fields rather than properties, so any code in the assembly can read or replace
    /// these collections; each starts null.
    /// </summary>
    internal Dictionary<string, AppReference> sourceApps;
    internal Dictionary<string, ColumnSet> columnMappings;
    /// <summary>
    /// Holds any IMergeItem, so a loop over it can call BuildScript or Apply without knowing the
    /// concrete kind.
    /// </summary>
    internal List<IMergeItem> items;
    /// <summary>
    /// Each token records a start index, length and text; TokenInfo setters are private, so only
    /// TokenInfo code can set those values.
    /// </summary>
    internal List<TokenInfo> tokens;

    internal MergeSettings MergeOptions
    {
        get { return _mergeOptions; }
        set { _mergeOptions = value; }
    }

    /// <summary>
    /// One application reference; being a class, a single instance may be shared by several items,
    /// and a change made through one is seen by all of them.
    /// </summary>
    internal class AppReference
    {
        private string _displayName;
        private string _filePath;
        /// <summary>
        /// Nullable: null means no application id has been set.
        /// </summary>
        private GarmeZo.Updates.AppId? _appId;

        internal string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        internal string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        internal GarmeZo.Updates.AppId? AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }
    }

    /// <summary>
    /// A flat column list plus a list of column groups; nothing here keeps the two in step.
    /// </summary>
    internal class ColumnSet
    {
        private List<string> _columns;
        private List<List<string>> _columnGroups;

        internal List<string> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        internal List<List<string>> ColumnGroups
        {
            get { return _columnGroups; }
            set { _columnGroups = value; }
        }
    }

    /// <summary>
    /// Run options; with no initializers, OverwriteMode starts at StopScript, BatchSize at 0 and
    /// every flag at false.
    /// </summary>
    internal class MergeSettings
    {
        private string _profileName;
        private OverwriteMode _overwriteMode;
        /// <summary>
        /// Accepts any int, including zero or negatives; no range check is made here.
        /// </summary>
        private int _batchSize;
        private bool _dryRun;
        private bool _stopOnError;
        private bool _logChanges;
        private bool _verbose;

        internal string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }

        internal OverwriteMode OverwriteMode
        {
            get { return _overwriteMode; }
            set { _overwriteMode = value; }
        }

        internal int BatchSize
        {
            get { return _batchSize; }
            set { _batchSize = value; }
        }

        internal bool DryRun
        {
            get { return _dryRun; }
            set { _dryRun = value; }
        }

        internal bool StopOnError
        {
            get { return _stopOnError; }
            set { _stopOnError = value; }
        }

        internal bool LogChanges
        {
            get { return _logChanges; }
            set { _logChanges = value; }
        }

        internal bool Verbose
        {
            get { return _verbose; }
            set { _verbose = value; }
        }
    }

    /// <summary>
    /// A filter text with an on or off switch; a new rule is off and its text is null.
    /// </summary>
    internal class FilterRule
    {
        private string _filterText;
        private bool _isEnabled;

        internal string FilterText
        {
            get { return _filterText; }
            set { _filterText = value; }
        }

        internal bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    }

    internal partial class ScriptContext
    {
        /// <summary>
        /// Writer, Variables and ProjectTab have private setters, so only ScriptContext code
        /// assigns them; Confirmed can be set by any caller in the assembly.
        /// </summary>
        private ScriptWriter _writer;
        private Dictionary<string, object> _variables;
        private AccdbMerge.ViewModel.ProjectTab _projectTab;
        /// <summary>
        /// Three states: true, false, or null when no answer has been stored.
        /// </summary>
        private bool? _confirmed;
        /// <summary>
        /// One static slot shared by all code in the app domain, separate from any instance; it
        /// starts null.
        /// </summary>
        internal static ScriptContext current;

        public ScriptWriter Writer
        {
            get { return _writer; }
            private set { _writer = value; }
        }

        public Dictionary<string, object> Variables
        {
            get { return _variables; }
            private set { _variables = value; }
        }

        internal AccdbMerge.ViewModel.ProjectTab ProjectTab
        {
            get { return _projectTab; }
            private set { _projectTab = value; }
        }

        internal bool? Confirmed
        {
            get { return _confirmed; }
            set { _confirmed = value; }
        }
    }

    internal partial class OrderedSource : IFieldProvider
    {
        /// <summary>
        /// A sortable source entry tied to an AppReference; as an IFieldProvider it supplies field
        /// names for a context.
        /// </summary>
        private string _key;
        /// <summary>
        /// Sort settings start at Name and Asc, the zero members of their enums.
        /// </summary>
        private SortKey _sortKey;
        private SortDirection _sortDirection;
        private AppReference _source;
        /// <summary>
        /// Tri-state selection: true, false, or null.
        /// </summary>
        private bool? _selected;

        internal string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        internal SortKey SortKey
        {
            get { return _sortKey; }
            set { _sortKey = value; }
        }

        internal SortDirection SortDirection
        {
            get { return _sortDirection; }
            set { _sortDirection = value; }
        }

        internal AppReference Source
        {
            get { return _source; }
            set { _source = value; }
        }

        internal bool? Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }
    }

    internal partial class ChainedItem : IMergeItem
    {
        /// <summary>
        /// Links items into a chain through Next, where a null Next ends the chain; Inner supplies
        /// field names through IFieldProvider.
        /// </summary>
        private string _value;
        private IFieldProvider _inner;
        private IMergeItem _next;

        internal string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        internal IFieldProvider Inner
        {
            get { return _inner; }
            set { _inner = value; }
        }

        internal IMergeItem Next
        {
            get { return _next; }
            set { _next = value; }
        }
    }

    /// <summary>
    /// Abstract base for item diffs: subclasses must implement BuildScript and Apply, and they
    /// inherit item type, diff type, columns, label and both modes.
    /// </summary>
    internal abstract class ItemDiffBase : IMergeItem
    {
        private ProjectItemType _itemType;
        private ItemListDiffType _diffType;
        private ColumnSet _columns;
        private string _label;
        private OverwriteMode _mode;
        private ContinuationMode _continuationMode;

        public abstract string BuildScript(ScriptContext context);

        public abstract void Apply(ScriptContext context);

        /// <summary>
        /// Virtual get-only auto property with no initializer, so it reads false here; an override
        /// declared the same way also reads false unless its own constructor assigns it.
        /// </summary>
        internal virtual bool IsSupported { get; }

        internal ProjectItemType ItemType
        {
            get { return _itemType; }
            set { _itemType = value; }
        }

        internal ItemListDiffType DiffType
        {
            get { return _diffType; }
            set { _diffType = value; }
        }

        internal ColumnSet Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        internal string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        internal OverwriteMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        internal ContinuationMode ContinuationMode
        {
            get { return _continuationMode; }
            set { _continuationMode = value; }
        }
    }

    internal abstract partial class DiffStepBase : IMergeItem, IConstraintVisitor
    {
        /// <summary>
        /// Abstract base for diff steps that also implements IConstraintVisitor, so every concrete
        /// step must satisfy that interface too; selection and lock state start false.
        /// </summary>
        private bool _isSelected;
        private ItemListDiffType _changeType;
        private ContinuationMode _continuationMode;
        private bool _isLocked;
        private bool _enabled;
        private string _label;
        private OverwriteMode _overwriteMode;

        public abstract string BuildScript(ScriptContext context);

        public abstract void Apply(ScriptContext context);

        /// <summary>
        /// Same pattern as IsSupported: false unless an override assigns it.
        /// </summary>
        internal virtual bool IsAvailable { get; }

        internal bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        internal ItemListDiffType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        internal ContinuationMode ContinuationMode
        {
            get { return _continuationMode; }
            set { _continuationMode = value; }
        }

        internal bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

        internal string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        internal OverwriteMode OverwriteMode
        {
            get { return _overwriteMode; }
            set { _overwriteMode = value; }
        }
    }

    internal partial class NamedReference : IMergeItem
    {
        private AppReference _reference;
        private string _name;

        internal AppReference Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        internal string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

    internal partial class TargetReference : IMergeItem
    {
        private AppReference _reference;

        internal AppReference Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }
    }

    internal partial class DiffStatusItem : IMergeItem
    {
        private ItemListDiffType _changeType;
        private string _status;

        internal ItemListDiffType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        internal string Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }

    internal partial class RenameItem : ItemDiffBase, IMergeItem
    {
        /// <summary>
        /// Holds the references before and after a rename as two separate slots.
        /// </summary>
        private AppReference _oldReference;
        private AppReference _newReference;

        internal AppReference OldReference
        {
            get { return _oldReference; }
            set { _oldReference = value; }
        }

        internal AppReference NewReference
        {
            get { return _newReference; }
            set { _newReference = value; }
        }

        /// <summary>
        /// Get-only override: reads false unless a RenameItem constructor assigns it.
        /// </summary>
        internal override bool IsSupported { get; }
    }

    internal partial class RemoveItem : ItemDiffBase, IMergeItem
    {
        private AppReference _reference;

        internal AppReference Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        /// <summary>
        /// Get-only override: reads false unless a RemoveItem constructor assigns it.
        /// </summary>
        internal override bool IsSupported { get; }
    }

    internal partial class TableDataMapping : DiffStepBase
    {
        /// <summary>
        /// Kind starts at Table and RowLimit at 0; the setter takes any int, so callers decide what
        /// 0 or a negative limit means.
        /// </summary>
        private MappingKind _kind;
        private FilterRule _filter;
        private int _rowLimit;
        private string _sourceText;

        internal MappingKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        internal FilterRule Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        internal int RowLimit
        {
            get { return _rowLimit; }
            set { _rowLimit = value; }
        }

        internal string SourceText
        {
            get { return _sourceText; }
            set { _sourceText = value; }
        }
    }

    internal partial class ViewMapping : DiffStepBase
    {
        private AppReference _sourceReference;
        private AppReference _targetReference;
        /// <summary>
        /// Filter is null until assigned; sharing one FilterRule object between mappings also
        /// shares its IsEnabled switch.
        /// </summary>
        private FilterRule _filter;
        private bool _includeNew;

        internal AppReference SourceReference
        {
            get { return _sourceReference; }
            set { _sourceReference = value; }
        }

        internal AppReference TargetReference
        {
            get { return _targetReference; }
            set { _targetReference = value; }
        }

        internal FilterRule Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        internal bool IncludeNew
        {
            get { return _includeNew; }
            set { _includeNew = value; }
        }

        /// <summary>
        /// Get-only override: false unless a ViewMapping constructor assigns it.
        /// </summary>
        internal override bool IsAvailable { get; }
    }

    internal partial class CustomQueryMapping : DiffStepBase
    {
        private AppReference _sourceReference;
        private AppReference _targetReference;
        private FilterRule _filter;

        internal AppReference SourceReference
        {
            get { return _sourceReference; }
            set { _sourceReference = value; }
        }

        internal AppReference TargetReference
        {
            get { return _targetReference; }
            set { _targetReference = value; }
        }

        internal FilterRule Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// Get-only override: false unless a CustomQueryMapping constructor assigns it.
        /// </summary>
        internal override bool IsAvailable { get; }
    }

    internal partial class ItemOptions : IMergeItem
    {
        /// <summary>
        /// Scope starts at Total; the five include flags are tri-state and start null, which is
        /// neither true nor false.
        /// </summary>
        private ItemListDiffType _changeType;
        private DiffScope _scope;
        private bool? _includeFirst;
        private bool? _includeSecond;
        private bool? _includeThird;
        private bool? _includeFourth;
        private bool? _includeFifth;
        private string _title;
        private string _description;

        internal ItemListDiffType ChangeType
        {
            get { return _changeType; }
            set { _changeType = value; }
        }

        internal DiffScope Scope
        {
            get { return _scope; }
            set { _scope = value; }
        }

        internal bool? IncludeFirst
        {
            get { return _includeFirst; }
            set { _includeFirst = value; }
        }

        internal bool? IncludeSecond
        {
            get { return _includeSecond; }
            set { _includeSecond = value; }
        }

        internal bool? IncludeThird
        {
            get { return _includeThird; }
            set { _includeThird = value; }
        }

        internal bool? IncludeFourth
        {
            get { return _includeFourth; }
            set { _includeFourth = value; }
        }

        internal bool? IncludeFifth
        {
            get { return _includeFifth; }
            set { _includeFifth = value; }
        }

        internal string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        internal string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }

    internal partial class ScriptItem : IMergeItem
    {
        /// <summary>
        /// Raw script text, null until assigned.
        /// </summary>
        private string _text;

        internal string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    /// <summary>
    /// Explicit numbers fix each member's integer value, so casts to and from int keep their
    /// meaning if members are reordered; 0 is the default.
    /// </summary>
    internal enum SortDirection
    {
        Asc = 0,
        Desc = 1,
    }

    /// <summary>
    /// Zero, Access, is what an unassigned DatabaseKind holds.
    /// </summary>
    internal enum DatabaseKind
    {
        Access = 0,
        MySQL = 1,
        SQLServer = 2,
        SQLite = 3,
        PostgreSQL = 4,
        Oracle = 5,
    }

    internal enum DiffScope
    {
        Total = 0,
        TotalAndNew = 1,
        All = 2,
    }

    internal enum MappingKind
    {
        Table = 0,
        View = 1,
        MaterializedView = 2,
        CustomMapping = 3,
        CustomQuery = 4,
    }

    /// <summary>
    /// Its StopScript member is distinct from ContinuationMode.StopScript; the two enums do not
    /// convert without a cast.
    /// </summary>
    internal enum OverwriteMode
    {
        StopScript = 0,
        Overwrite = 1,
        Append = 2,
    }

    /// <summary>
    /// Proceed, the zero member, is what ContinuationMode fields in the item classes hold until
    /// set.
    /// </summary>
    internal enum ContinuationMode
    {
        Proceed = 0,
        StopCommand = 1,
        StopScript = 2,
    }

    /// <summary>
    /// Gives field names for a context, as OrderedSource does and as ChainedItem's Inner must.
    /// </summary>
    internal interface IFieldProvider
    {
        List<string> GetFieldNames(ScriptContext context);
    }

    /// <summary>
    /// Name is the default sort key.
    /// </summary>
    internal enum SortKey
    {
        Name = 0,
        DependencyLevel = 1,
    }

    /// <summary>
    /// Contract for every merge item: BuildScript returns text for a context and Apply acts on the
    /// same context.
    /// </summary>
    internal interface IMergeItem
    {
        string BuildScript(ScriptContext context);

        void Apply(ScriptContext context);
    }
}
