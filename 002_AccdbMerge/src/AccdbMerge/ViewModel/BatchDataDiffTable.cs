/*
 * Wraps one BatchTableComparison as a row of the batch data-diff grid. The constructor copies the
 * comparison's type, display name, both record sets, mapping and query. It then calls Update,
 * which copies the counts, flags and error into bindable properties. Update can run again later to
 * refresh the row, and the same comparison object stays behind Comparison and IsUnchanged. The
 * drill-down command opens one detail tab, picked by what the row came from: a saved query first,
 * then a saved table mapping, else a plain table-data diff named after the row.
 */
namespace AccdbMerge.ViewModel
{
	using global::GarmeZo.Client;
	using Pages;
	using System;
	using System.Runtime.CompilerServices;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using MssqlMerge ;
	using MssqlMerge.BatchTool ;
	using global::GarmeZo.Data.BatchTool ;
	using global::GarmeZo.Xml ;
	using PageLorString ;
	using global::GarmeZo.Data;
	using MssqlMerge.Data;
	using static MssqlMerge.Data.FileIo;
	using static global::GarmeZo.Data.DiffProfile;

	[System.Diagnostics.DebuggerDisplay("{TableName}")]
	public partial class BatchDataDiffTable : ViewModelBase , IClosable 
	{
		#region Constructor -------------------------------------------------------------
		private bool                                  _checked ;
		private string                                _totalInLeft ;
		private string                                _totalInRight ;
		private string                                _newInLeft ;
		private string                                _newInRight ;
		private string                                _changed ;
		private string                                _error ;
		private string                                _type;
		private BatchTableType                        _tableType ;
		private IRecordSet                            _recordSet1 ;
		private IRecordSet                            _recordSet2 ;
		private bool                                  _hasCommonKey ;
		private bool                                  _changedColumns ;
		private int?                                  _dependencyLevelLeft;
		private int?                                  _dependencyLevelRight;
		private Query                                 _diffProfileQuery ;
		private TableMapping                          _diffProfileMapping ;
		private const string                          DRILLDOWN_PATH = ".." ;
		private RelayCommand                          _cmdDrillDown ;
		private BatchTableComparison                  _comparison ;

		/// <summary>
		/// The label is worked out again on each read: Both, Left and Right each pick their own
		/// PageLor string, which is kept in _type and returned.
		/// </summary>
		public string                                 Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch ( TableType )
				{
				case BatchTableType.Both:    _type = PageLor.Driller_TableType_Both;   break;
				case BatchTableType.Left:    _type = PageLor.Driller_TableType_Left;   break;
				case BatchTableType.Right:   _type = PageLor.Driller_TableType_Right;  break;
				}
				return _type;
			}
		}
		#endregion ----------------------------------------------------------------------

		#region Properties --------------------------------------------------------------
		/// <summary>
		/// Set in the constructor from comparison.Type.
		/// </summary>
		internal BatchTableType                        TableType { get { return _tableType ; } private set { _tableType = value ; } }
		/// <summary>
		/// True only when TableType is Both.
		/// </summary>
		internal bool                                  IsTable { get { return TableType == BatchTableType.Both ; } }
		public string                                  TableName { get; set; }
		public IRecordSet                              RecordSet1 { get { return _recordSet1 ; } set { _recordSet1 = value ; } }
		public IRecordSet                              RecordSet2 { get { return _recordSet2 ; } set { _recordSet2 = value ; } }
		public bool                                    HasCommonKey { get { return _hasCommonKey ; } set { _hasCommonKey = value ; } }
		public bool                                    ChangedColumns { get { return _changedColumns ; } set { _changedColumns = value ; } }
		public int?                                    DependencyLevelLeft { get { return _dependencyLevelLeft ; } set { _dependencyLevelLeft = value ; } }
		public int?                                    DependencyLevelRight { get { return _dependencyLevelRight ; } set { _dependencyLevelRight = value ; } }
		public Query                                   DiffProfileQuery { get { return _diffProfileQuery ; } internal set { _diffProfileQuery = value ; } }
		public TableMapping                            DiffProfileMapping { get { return _diffProfileMapping ; } internal set { _diffProfileMapping = value ; } }
		public bool                                    Checked
		{
			get { return _checked ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _checked = value ; OnPropertyChanged(); }
		}
		public string                                  TotalInLeft
		{
			get { return _totalInLeft ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_totalInLeft = value ;
				OnPropertyChanged();
			}
		}
		public string TotalInLeftStr { get { return _totalInLeft ; } }
		public string                                  TotalInRight
		{
			get { return _totalInRight ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_totalInRight = value ;
				OnPropertyChanged();
			}
		}
		public string TotalInRightStr { get { return _totalInRight ; } }
		public string                                  NewInLeft
		{
			get { return _newInLeft ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_newInLeft = value ;
				OnPropertyChanged();
			}
		}
		public string NewInLeftStr { get { return _newInLeft ; } }
		public string                                  NewInRight
		{
			get { return _newInRight ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_newInRight = value ;
				OnPropertyChanged();
			}
		}
		public string NewInRightStr { get { return _newInRight ; } }
		public string                                  Changed
		{
			get { return _changed ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_changed = value ;
				OnPropertyChanged();
			}
		}
		public string ChangedStr { get { return _changed ; } }
		public string                                  Error
		{
			get { return _error ; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_error = value ;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// OK only when the two sides share a key and no column changed. For example, HasCommonKey
		/// true with ChangedColumns false gives OK, while HasCommonKey false gives NG whatever
		/// ChangedColumns holds.
		/// </summary>
		public ItemListDiffType                        ScrollDiffType
		{
			get
			{
				if ( HasCommonKey == false ) {
					return ItemListDiffType.NG ;
				}
				if ( ChangedColumns ) {
					return ItemListDiffType.NG ;
				}
				else {
					return ItemListDiffType.OK ;
				}
			}
		}
		#endregion ----------------------------------------------------------------------

		internal BatchTableComparison                  Comparison { get { return _comparison ; } }

		/// <summary>
		/// Reads the comparison directly, so it can differ from the copied count properties until
		/// Update runs again.
		/// </summary>
		internal bool                                  IsUnchanged { get { return _comparison.IsUnchanged ; } }

		/// <summary>
		/// The as casts leave RecordSet1 or RecordSet2 null when that side's table is not an
		/// IRecordSet. Update must come last, because it reads from _comparison, which is assigned
		/// first.
		/// </summary>
		internal BatchDataDiffTable ( BatchTableComparison comparison )
		{
			_comparison = comparison ;
			TableType = comparison.Type ;
			TableName = comparison.DisplayName ;
			RecordSet1 = comparison.LeftTable as IRecordSet ;
			RecordSet2 = comparison.RightTable as IRecordSet ;
			DiffProfileMapping = comparison.Mapping ;
			DiffProfileQuery = comparison.Query ;
			Update () ;
		}

		/// <summary>
		/// Builds the comparison from a saved mapping, then takes the same path as the main
		/// constructor; the query overload below does the same for a query.
		/// </summary>
		internal BatchDataDiffTable ( TableMapping mapping ) : this ( BatchTableComparison.FromMapping ( mapping ) ) { }

		internal BatchDataDiffTable ( Query query ) : this ( BatchTableComparison.FromQuery ( query ) ) { }

		/// <summary>A count not taken stays blank.</summary>
		internal void Update ()
		{
			// The comparison's counts are nullable, and ?. turns a missing one into a null string
			// rather than "0". For example, a TotalInLeft of 42 shows "42".
			HasCommonKey   = _comparison.HasCommonKey ;
			ChangedColumns = _comparison.ChangedColumns ;
			TotalInLeft    = _comparison.TotalInLeft?.ToString () ;
			TotalInRight   = _comparison.TotalInRight?.ToString () ;
			NewInLeft      = _comparison.NewInLeft?.ToString () ;
			NewInRight     = _comparison.NewInRight?.ToString () ;
			Changed        = _comparison.Changed?.ToString () ;
			Error          = _comparison.Error ;
			// ScrollDiffType has no field of its own, and the HasCommonKey and ChangedColumns
			// setters raise nothing. This call is therefore how bindings hear that the key or
			// column state changed.
			OnPropertyChanged ( nameof ( ScrollDiffType ) ) ;
		}

		public ICommand CmdDrillDown
		{
			get {
				// Created on first read and reused afterwards, so every binding gets the same
				// command instance.
				if ( _cmdDrillDown == null ) {
					_cmdDrillDown = new RelayCommand ( OnClickCmdDrillDown ) ;
				}
				return _cmdDrillDown ;
			}
		}

		/// <summary>
		/// Order matters here. A row built from a query opens a query diff tab, and a row built
		/// from a mapping opens that mapping's data through DiffProfileTab. Each branch returns, so
		/// only one tab opens.
		/// </summary>
		private void OnClickCmdDrillDown ( object parameter )
		{
			var main = MainWindow.Instance ;
			if ( DiffProfileQuery != null ) {
				main.OpenTab ( Construct<QueryDiffTab> ( t => t.DiffProfileQuery = DiffProfileQuery ) ) ;
				return ;
			}
			if ( DiffProfileMapping != null ) {
				DiffProfileTab.OpenMappingData ( DiffProfileMapping ) ;
				return ;
			}
			var columns = DiffProfileMapping?.ColumnMappings ;
			// The remaining case opens a table-data diff tab, filled in by the initializer passed
			// to Construct.
			main.OpenTab ( Construct<TablesDataDiffTab> ( t =>
			{
				t._tableName = DiffProfileMapping?.TableName1?.Name ?? TableName ;
				// A view's key (its clustered index) is not found among the tables: the batch's is passed.
				if ( _comparison.IsView && HasCommonKey ) {
					t.leftKeys  = _comparison.KeyFields ;
					t.rightKeys = _comparison.KeyFields ;
				}
				if ( columns != null ) {
					t._selectedLeft  = string.Join ( "," , columns.Select ( c => c.Name1 ?? c.Name ) ) ;
					t._selectedRight = string.Join ( "," , columns.Select ( c => c.Name2 ?? c.Name ) ) ;
				}
			} ) ) ;
		}
	}
}
