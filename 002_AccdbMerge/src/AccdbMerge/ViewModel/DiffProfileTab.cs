/*
 * Row view models for a saved diff profile, one class each for table mappings, queries and data
 * slices, kept in the tab's three lists. Each row holds the profile object it was built from in
 * Object. On mappings and queries, the ShowInBatchDD flag reads and writes that object directly
 * and saves the profile through Owner on every change. Each row's commands are created on first
 * read around its handler methods and then reused. EnumerationMember pairs a display text with a
 * value of any type.
 */
namespace AccdbMerge.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using AccdbMerge.View;
	using AccdbMerge.Utility;
	using AccdbMerge.ViewModel.BatchToolUi;
	using global::GarmeZo.Data;
	using global::GarmeZo.Data.BatchTool;
	using static global::GarmeZo.Data.DiffProfile;
	using global::GarmeZo.LocalCache;
	using MssqlMerge.BatchTool;
	using MssqlMerge.Data;
	using System.Windows;
	using System.Windows.Input;
	using MssqlMerge;
	using Microsoft.Win32;

	public partial class DiffProfileTab : TabBase , IDialogWindow
	{
		#region Constructor -------------------------------------------------------------
		private OpenArg                _arg ;
		public  override string        IconPath     { get { return AccdbMerge.Resources.IconPaths.Instance.DiffProfile ; } }
		/// <summary>
		/// Get-only, so it can be assigned only while the tab is being constructed.
		/// </summary>
		public  string                 FileName     { get ; }
		/// <summary>
		/// Row models built from the profile, one list per kind of saved item; built anew when the
		/// tab is opened again.
		/// </summary>
		public  List<TableMapping>     TableMappings { get ; private set ; }
		public  List<Query>            Queries      { get ; private set ; }
		public  List<DataSlice>        DataSlices   { get ; private set ; }
		#endregion ----------------------------------------------------------------------

		#region Nested data types -------------------------------------------------------
		public partial class TableMapping : ViewModelBase
		{
			private string               _columns ;
			private string               _tableName ;
			/// <summary>
			/// Written with global:: because, inside DiffProfileTab, the bare name TableMapping
			/// means this nested row class rather than the profile's type.
			/// </summary>
			private global::GarmeZo.Data.DiffProfile.TableMapping _object ;
			private DateTime             _created ;
			private RelayCommand         _cmdEditMapping ;
			private RelayCommand         _cmdOpenData ;
			private RelayCommand         _cmdDeleteMapping ;

			public string                TableName { get { return _tableName ; } set { _tableName = value ; } }
			public string                ColumnsInfo { get { return _columns ; } set { _columns = value ; } }
			/// <summary>
			/// Must be set before ShowInBatchDD is read or written, because both dereference
			/// _object.
			/// </summary>
			internal global::GarmeZo.Data.DiffProfile.TableMapping Object { get { return _object ; } set { _object = value ; } }
			public DateTime              Created { get { return _created ; } set { _created = value ; } }
			/// <summary>The profile's own value: the batch reads it there, so a change is saved at once.</summary>
			public bool                  ShowInBatchDD { get { return _object.ShowInBatchDD ; }
				set { _object.ShowInBatchDD = value ; Owner.SaveProfile () ; } }
			/// <summary>
			/// Inverse of ShowInBatchDD for bindings that need the opposite sense; it has no
			/// setter.
			/// </summary>
			public bool                  DontShowInBatchDD { get { return ! ShowInBatchDD ; } }

			public ICommand CmdEditMapping
            {
				[MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
					// Built once on first read; later reads return the same instance, as with
					// every command on these rows.
					if ( _cmdEditMapping == null ) {
						_cmdEditMapping = new RelayCommand ( OnEditMapping ) ;
					}
					return _cmdEditMapping ;
				}
            }

			public ICommand CmdOpenData
            {
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					if ( _cmdOpenData == null ) {
						_cmdOpenData = new RelayCommand ( OnOpenData ) ;
					}
					return _cmdOpenData ;
				}
			}

			public ICommand CmdDeleteMapping
            {
                get
                {
					if ( _cmdDeleteMapping == null ) {
						_cmdDeleteMapping = new RelayCommand ( OnDeleteMapping ) ;
					}
					return _cmdDeleteMapping ;
				}
            }
		}

		public partial class Query
		{
			private string                _title ;
			private string                _text ;
			private global::GarmeZo.Data.DiffProfile.Query _object ;
			private DateTime              _created ;
			private RelayCommand          _cmdOpenQuery ;
			private RelayCommand          _cmdDeleteQuery ;

			public string                 Title { get { return _title ; } set { _title = value ; } }
			public string                 Text { get { return _text ; } set { _text = value ; } }
			public global::GarmeZo.Data.DiffProfile.Query Object { get { return _object ; } internal set { _object = value ; } }
			public DateTime               Created { get { return _created ; } set { _created = value ; } }
			/// <summary>
			/// Works the same way as on table mappings: reading it before Object is set throws, and
			/// each assignment saves the whole profile.
			/// </summary>
			public bool                   ShowInBatchDD { get { return _object.ShowInBatchDD ; }
				set { _object.ShowInBatchDD = value ; Owner.SaveProfile () ; } }
			public bool                   DontShowInBatchDD { get { return ! ShowInBatchDD ; } }

			public ICommand CmdOpenQuery
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					if ( _cmdOpenQuery == null ) {
						_cmdOpenQuery = new RelayCommand ( OnOpenQuery ) ;
					}
					return _cmdOpenQuery ;
				}
			}

			public ICommand CmdDeleteQuery
			{
				get
				{
					if ( _cmdDeleteQuery == null ) {
						_cmdDeleteQuery = new RelayCommand ( OnDeleteQuery ) ;
					}
					return _cmdDeleteQuery ;
				}
			}
		}

		public partial class DataSlice : ViewModelBase
		{
			private string                       _name ;
			private int                          _itemCount ;
			private global::GarmeZo.Data.DiffProfile.DataSlice _object ;
			private DateTime                     _created ;
			private RelayCommand                 _cmdOpenDataSlice ;
			private RelayCommand                 _cmdDeleteDataSlice ;

			public string                        Name { get { return _name ; } set { _name = value ; } }
			/// <summary>
			/// A stored value set separately from Object, so it is not recomputed from the slice.
			/// </summary>
			public int                           ItemCount { get { return _itemCount ; } set { _itemCount = value ; } }
			internal global::GarmeZo.Data.DiffProfile.DataSlice Object { get { return _object ; } set { _object = value ; } }
			public DateTime                      Created { get { return _created ; } set { _created = value ; } }

			public ICommand CmdOpenDataSlice
            {
				[MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
					if ( _cmdOpenDataSlice == null ) {
						_cmdOpenDataSlice = new RelayCommand ( OnOpenDataSlice ) ;
					}
					return _cmdOpenDataSlice ;
				}
            }

			public ICommand CmdDeleteDataSlice
            {
                get
                {
					if ( _cmdDeleteDataSlice == null ) {
						_cmdDeleteDataSlice = new RelayCommand ( OnDeleteDataSlice ) ;
					}
					return _cmdDeleteDataSlice ;
				}
            }
		}
		#endregion ----------------------------------------------------------------------
	}

	/// <summary>
	/// Value is typed object, so members whose values have different types can share one list.
	/// </summary>
	public class EnumerationMember
	{
		private string           _description;
		private object           _value;

		public string Description
		{
			get { return _description ; }
			set { _description = value ; }
		}
		public object Value
		{
			get { return _value  ; }
			set { _value = value ; }
		}
	}
}
