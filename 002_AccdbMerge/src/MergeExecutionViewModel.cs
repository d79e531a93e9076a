/*
 * Holds the state behind a merge-execution dialog. It covers what is merged (first target table,
 * count of others, action name, object and row counts) and the run options: identity insert,
 * transaction and stop on first error. It also holds progress counters and status, plus script and
 * result text. Per-object scripts and results sit in MergeInfoCache and MergeResultCache, and
 * identity prefix and suffix scripts in two dictionaries keyed by long. Id remapping uses a
 * two-level dictionary of IdRemapEntry plus IdRemapParentsCache. Move, Copy and Run are commands
 * created on first use around click handlers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Principal ;
using System.Text;
using System.Threading;
using System.Windows ;
using System.Windows.Input;
using AccdbMerge.View ;
using AccdbMerge.ViewModel ;
using GarmeZo.Data;
using GarmeZo.Data.BatchTool;
using GarmeZo.Data.MergeInstruction ;
using GarmeZo.Xml;
using MssqlMerge.BatchTool;
using MssqlMerge.BatchTool.Xml ;
using MssqlMerge.Data;
using MssqlMerge.Data.ViewModel ;
using MssqlMerge.Extensions;
using MssqlMerge.MvvmTemp;
using MssqlMerge.Splash;
using MssqlMerge.Utility;
using GarmeZo.Client;
using MssqlMerge ;
using MssqlMerge.CheckIntegrity ;
using GarmeZo.LocalCache ;
using Microsoft.Data.Sqlite ;

internal partial class MergeExecutionViewModel : ViewModelBase , IConfirmDialog
{
	#region Constructor -------------------------------------------------------------
	private List<string>                        _targetTables;
	private int                                 _otherTargetTableCount ;
	private string                              _actionName ;
	private long                                _objectCount ;
	private long                                _dataRowCount ;
	private Action                              _afterMergeAction ;
	private bool								_hasErrors = false;
	private long                                _processedObjectCount ;
	private long                                _processedRowCount ;
	private string                              _executionStatus;
	private bool                                _identityInsert ;
	private bool                                _withTransaction ;
	private bool                                _stopOnFirstError ;
	private long                                _recordNo ;
	private string                              _scriptText ;
	private string                              _resultText ;
	private string                              _runActionText ;
	private bool                                _isNotStarted ;
	private bool                                _canRunOrCancel ;
	private bool                                _canClose ;
	private bool                                _hasIdentity;
	private CancellationTokenSource             _cts = null ;
	private bool                                _isCancelAfterProcess;
	private bool                                _isDelete ;
	private ProjectOpenInfo                     _targetOpenInfo;
	private MergeInfoCache                      _objectScripts ;
	private MergeResultCache                    _scriptResults ;
	private Dictionary<long, string>            _identityScriptPrefix ;
	private Dictionary<long, string>            _identityScriptSuffix ;
	private Dictionary<string, Dictionary<string, IdRemapEntry>>         _idRemapPerTable ;
	private IdRemapParentsCache                                          _idRemapParentIds ;
	private RelayCommand                        _cmdMove ;
	private RelayCommand                        _cmdCopy ;
	private RelayCommand                        _cmdRun ;

	public string                               Database { get ; }
	/// <summary>
	/// Fills the localized title template. HOLD_POS_0 becomes the first target table, and
	/// HOLD_POS_1 becomes the count of other tables only when that count is not zero. For example,
	/// "Orders" first with OtherTargetTableCount 3 puts "Orders" and "3" into the template.
	/// TargetTables must hold at least one name, or the index read throws.
	/// </summary>
	public string                               TargetTable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			StringBuilder sb = new StringBuilder ( PageLorString.PageLor.PageDataMergeTitleButIs_Format_Suffix , PageLorString.PageLor.PageDataMergeTitleButIs_Format_Suffix.Length ) ;
			sb.Replace ( FormatPlaceholders.HOLD_POS_0 , TargetTables[0] ) ;
			int otherTargetTableCount = _otherTargetTableCount ;
			if ( otherTargetTableCount == 0 ) {
				return sb.ToString() ;
			}
			else {
				sb.Replace ( FormatPlaceholders.HOLD_POS_1 , otherTargetTableCount.ToString() ) ;
				return sb.ToString() ;
			}
		}
	}
	public List<string> TargetTables
	{
		get { return _targetTables ; }
		set { _targetTables = value ; }
	}
	public int OtherTargetTableCount
	{
		get { return _otherTargetTableCount ; }
		set { _otherTargetTableCount = value ; }
	}
	public string ActionName
	{
		get { return _actionName ; }
		set { _actionName = value ; }
	}
	public long ObjectCount
	{
		get { return _objectCount ; }
		set { _objectCount = value ; }
	}
	public long DataRowCount
	{
		get { return _dataRowCount ; }
		set { _dataRowCount = value ; }
	}
	public Action                           AfterMergeAction
	{
		get { return _afterMergeAction ; }
		set { _afterMergeAction = value ; }
	}
	internal bool                           HasErrors
	{
		get { return _hasErrors ; }
	}
	public string                           ExecutionStatus
	{
		get { return _executionStatus ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _executionStatus = value ; OnPropertyChanged() ; }
	}
	public bool                              IdentityInsert
	{
		get { return _identityInsert ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _identityInsert = value ; OnPropertyChanged() ; }
	}
	public bool                              WithTransaction
	{
		get { return _withTransaction ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _withTransaction = value ; OnPropertyChanged() ; }
	}
	public bool                              StopOnFirstError
	{
		get { return _stopOnFirstError ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _stopOnFirstError = value ; OnPropertyChanged() ; }
	}
	public long                              RecordNo
	{
		get { return _recordNo ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _recordNo = value ; OnPropertyChanged() ; }
	}
	public string                            ScriptText
	{
		get { return _scriptText ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _scriptText = value ; OnPropertyChanged() ; }
	}
	public string                            ResultText
	{
		get { return _resultText ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _resultText = value ; OnPropertyChanged() ; }
	}
	public string                            RunActionText
	{
		get { return _runActionText ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _runActionText = value ; OnPropertyChanged() ; }
	}
	public bool                              IsNotStarted
	{
		get { return _isNotStarted ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _isNotStarted = value ; OnPropertyChanged() ; }
	}
	public bool                              CanRunOrCancel
	{
		get { return _canRunOrCancel ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _canRunOrCancel = value ; OnPropertyChanged() ; }
	}
	public bool                              CanClose
	{
		get { return _canClose ; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		set { _canClose = value ; OnPropertyChanged() ; }
	}
	public bool                              HasIdentity
	{
		get { return _hasIdentity ; }

		set { _hasIdentity = value ; OnPropertyChanged() ; }
	}
	/// <summary>
	/// Identity handling is offered only for merges that are not deletes, so HasIdentity true with
	/// IsDelete true gives false.
	/// </summary>
	public bool HasIdentityOnUi { get { return HasIdentity && ! IsDelete ; } }
	/// <summary>
	/// The enabled text is picked only when identity exists but is kept off the UI, which means
	/// HasIdentity and IsDelete are both true. HasIdentity true with IsDelete false gives the
	/// disabled text, and so does no identity at all.
	/// </summary>
	public string                            IdentityText
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return ( HasIdentityOnUi == false && HasIdentity ) ? PageLorString.PageLor.PageDataMerge_IdentityTextEnabled : PageLorString.PageLor.PageDataMerge_IdentityTextDisabled ;
		}
	}
	/// <summary>
	/// Uses the same test as IdentityText, so the two texts always agree.
	/// </summary>
	public string                            IdentityTextComment
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return ( HasIdentityOnUi == false && HasIdentity ) ? PageLorString.PageLor.PageDataMerge_IdentityTextEnabledComment : PageLorString.PageLor.PageDataMerge_IdentityTextDisabledComment ;
		}
	}
	/// <summary>
	/// A plain field, read by HasIdentityOnUi and by both identity texts on each access.
	/// </summary>
	public bool                         IsDelete
	{
		get { return _isDelete ; }
		set { _isDelete = value ; }
	}

	internal ProjectOpenInfo                TargetOpenInfo { get { return _targetOpenInfo ; } set { _targetOpenInfo = value ; OnPropertyChanged() ; } }
	internal MergeInfoCache                 ObjectScripts { get { return _objectScripts ; } set { _objectScripts = value ; OnPropertyChanged() ; } }
	internal MergeResultCache               ScriptResults { get { return _scriptResults ; } set { _scriptResults = value ; OnPropertyChanged() ; } }
	/// <summary>
	/// Each setter replaces the whole dictionary and calls OnPropertyChanged; the suffix dictionary
	/// is handled the same way.
	/// </summary>
	internal Dictionary<long,string>        IdentityScriptPrefix { get { return _identityScriptPrefix ; } set { _identityScriptPrefix = value ; OnPropertyChanged() ; } }
	internal Dictionary<long,string>        IdentityScriptSuffix { get { return _identityScriptSuffix ; } set { _identityScriptSuffix = value ; OnPropertyChanged() ; } }
	/// <summary>
	/// A two-level lookup by string down to IdRemapEntry. Unlike the members above, this setter and
	/// the next call no OnPropertyChanged.
	/// </summary>
	internal Dictionary<string, Dictionary<string, IdRemapEntry>>    IdRemapPerTable { get { return _idRemapPerTable ; } set { _idRemapPerTable = value ;  } }
	internal IdRemapParentsCache                                     IdRemapParentIds { get { return _idRemapParentIds ; } set { _idRemapParentIds = value ;  } }
	#endregion ----------------------------------------------------------------------

	public ICommand CmdMove
	{
		get {
			// Created once on first read; Copy and Run below follow the same pattern, so bindings
			// always receive one instance each.
			if ( _cmdMove == null ) {
				_cmdMove= new RelayCommand ( OnClickCmdMove ) ;
			}
			return _cmdMove ;
		}
	}

	public ICommand CmdCopy
	{
		get {
			if ( _cmdCopy == null ) {
				_cmdCopy = new RelayCommand ( OnClickCmdCopy ) ;
			}
			return _cmdCopy ;
		}
	}

	public ICommand CmdRun
	{
		get {
			if ( _cmdRun == null ) {
				_cmdRun = new RelayCommand ( OnClickCmdRun ) ;
			}
			return _cmdRun ;
		}
	}

	/// <summary>
	/// One remap pair of string keys plus an IsParent flag, all three plain settable values.
	/// </summary>
	internal class IdRemapEntry
    {
		private string                          _sourceKey;
		private string                          _targetKey;
		private bool                            _isParent;
		internal string             SourceKey { get { return _sourceKey ; }   set { _sourceKey = value ; } }
		internal string             TargetKey { get { return _targetKey ; }   set { _targetKey = value ; } }
		internal bool               IsParent { get { return _isParent ; }     set { _isParent = value ; } }
	}

	#region Enumerations ------------------------------------------------------------
	/// <summary>
	/// Six values, which pair script and result each with clipboard-current, clipboard-all and
	/// file-all.
	/// </summary>
	internal enum       CopyType
    {
		ScriptClipboardCurrent,
		ScriptClipboardAll,
		ScriptFileAll,
		ResultClipboardCurrent,
		ResultClipboardAll,
		ResultFileAll
	}

	internal enum       NavigationTarget { First, Previous, Next, Last }
	#endregion ----------------------------------------------------------------------
}
