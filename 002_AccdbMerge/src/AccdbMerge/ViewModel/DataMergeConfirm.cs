/*
 * Settles the options for a data merge and asks the user only when something needs asking. Ask
 * builds the view model from an OpenArg and the DataDiff settings. When NeedsAsking is false it
 * calls Accept at once; otherwise it shows DataMergeConfirmWindow modally and takes that window's
 * Result, or Result.Default when there is none. Accept writes any "don't ask again" choice back to
 * the settings, saves them only if one changed, and returns the final options. A question is
 * visible only when the caller says it applies and the settings still ask every time.
 */
namespace AccdbMerge.ViewModel
{
	using System;
	using AccdbMerge.View;
	using GarmeZo;
	using global::GarmeZo.Client;
	using global::GarmeZo.Data;
	using global::GarmeZo.Data.MergeInstruction ;
	using Extensions;
	using MssqlMerge.Data;
	using MssqlMerge.Splash;
	using PageLorString ;
	using MssqlMerge.CheckIntegrity ;
	using global::GarmeZo.LocalCache ;
	using System.Windows ;
	using static PremiumCheck ;

	public class DataMergeConfirm : ViewModelBase , IDialogWindow
	{
		#region Constructor -------------------------------------------------------------
		private string                            _targetDb ;
		private string                            _action ;
		private bool                              _mergeNoDataBackupVisible ;
		private bool                              _mergeNoDataBackupDontAskEveryTime ;
		private string                            _mergeNoDataBackupDontAskEveryTimeMsg;
		private bool                              _mergeAllPagesVisiblePro ;
		private bool                              _mergeAllPagesVisibleFree ;
		private bool                              _mergeAllPages ;
		private bool                              _mergeAllPagesDontAskEveryTime ;
		private bool                              _updateOnlyChangedVisible ;
		private bool                              _updateOnlyChanged ;
		private bool                              _updateOnlyChangedDontAskEveryTime ;
		private bool                              _hasIdRemap;
		private bool                              _hasIdRemapError_DifferentDLs;
		private bool                              _hasIdRemapError_NoDL ;
		private bool                              _enableIdRemap;

		public string                             TargetDb                             { get { return _targetDb          ; } private set { _targetDb = value          ; OnPropertyChanged() ; } }
		public string                             Action                               { get { return _action            ; } private set { _action = value            ; OnPropertyChanged() ; } }
		public bool                               MergeNoDataBackupDontAskEveryTime    { get { return _mergeNoDataBackupDontAskEveryTime ; } set    { _mergeNoDataBackupDontAskEveryTime = value ; OnPropertyChanged() ; } }
		public string                             MergeNoDataBackupDontAskEveryTimeMsg { get { return _mergeNoDataBackupDontAskEveryTimeMsg ; } set    { _mergeNoDataBackupDontAskEveryTimeMsg = value ; OnPropertyChanged() ; } }
		public bool                               MergeNoDataBackupVisible             { get { return _mergeNoDataBackupVisible ; }       set    { _mergeNoDataBackupVisible = value ; OnPropertyChanged() ; } }
		public bool                               MergeAllPagesVisiblePro { get { return _mergeAllPagesVisiblePro ; } set { _mergeAllPagesVisiblePro = value ; OnPropertyChanged() ; } }
		public bool                               MergeAllPagesVisibleFree { get { return _mergeAllPagesVisibleFree ; } set { _mergeAllPagesVisibleFree = value ; OnPropertyChanged() ; } }
		public bool                               MergeAllPages { get { return _mergeAllPages ; } set { _mergeAllPages = value ; OnPropertyChanged() ; } }
		public bool                               MergeAllPagesDontAskEveryTime { get { return _mergeAllPagesDontAskEveryTime ; } set { _mergeAllPagesDontAskEveryTime = value ; OnPropertyChanged() ; } }
		public bool                               UpdateOnlyChangedVisible { get { return _updateOnlyChangedVisible ; } set { _updateOnlyChangedVisible = value ; OnPropertyChanged() ; } }
		public bool                               UpdateOnlyChanged { get { return _updateOnlyChanged ; } set { _updateOnlyChanged = value ; OnPropertyChanged() ; } }
		public bool                               UpdateOnlyChangedDontAskEveryTime { get { return _updateOnlyChangedDontAskEveryTime ; } set { _updateOnlyChangedDontAskEveryTime = value ; OnPropertyChanged() ; } }
		public bool                               HasIdRemap { get { return _hasIdRemap ; } private set { _hasIdRemap = value ; OnPropertyChanged() ; } }
		public bool                               HasIdRemapError_DifferentDLs { get { return _hasIdRemapError_DifferentDLs ; } set { _hasIdRemapError_DifferentDLs = value ; OnPropertyChanged() ; } }
		public bool                               HasIdRemapError_NoDL { get { return _hasIdRemapError_NoDL ; } set { _hasIdRemapError_NoDL = value ; OnPropertyChanged() ; } }
		/// <summary>
		/// True when either remap error holds. CanEnableIdRemap and CanNotEnableIdRemap split
		/// HasIdRemap on this value, so with a remap present exactly one of them is true, and with
		/// none both are false.
		/// </summary>
		public bool                               HasIdRemapError { get { return HasIdRemapError_DifferentDLs || HasIdRemapError_NoDL ; } }
		public bool                               CanEnableIdRemap { get { return HasIdRemap && ! HasIdRemapError ; } }
		public bool                               CanNotEnableIdRemap { get { return HasIdRemap && HasIdRemapError ; } }
		/// <summary>
		/// The user's tick alone does not turn remapping on: Accept passes it on only while
		/// CanEnableIdRemap holds.
		/// </summary>
		public bool                               EnableIdRemap { get { return _enableIdRemap ; } set { _enableIdRemap = value ; OnPropertyChanged() ; } }
		public string                             IdRemapAutoIncTitle {
			[System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get { return m_lor.DataMergeConfirm_IdRemapAutoIncTitle ; } }
		#endregion ----------------------------------------------------------------------

		#region Asking ------------------------------------------------------------------
		public DataMergeConfirm ( OpenArg arg )
		{
			// The option values are preloaded from the settings, so a question that stays hidden
			// still yields the stored choice. The backup question depends on its setting alone,
			// while the other two also need the caller's Show flag.
			var settings = global::AccdbMerge.Common.Settings.Instance.DataDiff ;
			TargetDb = arg.TargetDb ;
			Action = arg.Action ;
			MergeNoDataBackupVisible = settings.MergeNoDataBackupAskEveryTime ;
			MergeNoDataBackupDontAskEveryTimeMsg = "Don't warn about the backup again" ;
			MergeAllPagesVisiblePro = arg.ShowMergeAllPages && settings.MergeAllPagesAskEveryTime ;
			MergeAllPages = settings.MergeAllPages ;
			UpdateOnlyChangedVisible = arg.ShowUpdateOnlyChanged && settings.UpdateOnlyChangedAskEveryTime ;
			UpdateOnlyChanged = settings.UpdateOnlyChanged ;
			HasIdRemap = arg.HasIdRemap ;
			HasIdRemapError_DifferentDLs = arg.HasIdRemapError_DifferentDLs ;
			HasIdRemapError_NoDL = arg.HasIdRemapError_NoDL ;
		}

		/// <summary>
		/// An id remap always forces the dialog, with or without an error, because HasIdRemap comes
		/// only from the caller and has no setting to silence it.
		/// </summary>
		internal bool NeedsAsking { get { return MergeNoDataBackupVisible || MergeAllPagesVisiblePro
			|| UpdateOnlyChangedVisible || HasIdRemap ; } }

		/// <summary>
		/// Only questions that were visible and had "don't ask again" ticked are written back; a
		/// hidden question leaves the settings alone. For example, with MergeAllPagesVisiblePro
		/// true, its box ticked and MergeAllPages false, the settings get MergeAllPages false and
		/// MergeAllPagesAskEveryTime false. The next dialog then hides that question and preloads
		/// false.
		/// </summary>
		internal Result Accept ()
		{
			var settings = global::AccdbMerge.Common.Settings.Instance.DataDiff ;
			bool changed = false ;
			// The backup warning has no option value to store, so ticking its box only stops the
			// warning.
			if ( MergeNoDataBackupVisible && MergeNoDataBackupDontAskEveryTime ) {
				settings.MergeNoDataBackupAskEveryTime = false ;
				changed = true ;
			}
			if ( MergeAllPagesVisiblePro && MergeAllPagesDontAskEveryTime ) {
				settings.MergeAllPages = MergeAllPages ;
				settings.MergeAllPagesAskEveryTime = false ;
				changed = true ;
			}
			if ( UpdateOnlyChangedVisible && UpdateOnlyChangedDontAskEveryTime ) {
				settings.UpdateOnlyChanged = UpdateOnlyChanged ;
				settings.UpdateOnlyChangedAskEveryTime = false ;
				changed = true ;
			}
			// Saving is skipped when nothing changed. That is the case for every call from Ask
			// that skips the dialog, since then no question is visible.
			if ( changed )
				global::AccdbMerge.Program.SaveSettings ( false ) ;
			// MergeAllPages and UpdateOnlyChanged are returned even when their question was
			// hidden, and then carry the values preloaded from the settings.
			return new Result { IsOk = true , MergeAllPages = MergeAllPages , UpdateOnlyChanged = UpdateOnlyChanged ,
				EnableIdRemap = CanEnableIdRemap && EnableIdRemap } ;
		}

		/// <summary>
		/// For example, with all three ask-every-time settings off and no id remap, no window
		/// opens. The result is IsOk true, MergeAllPages and UpdateOnlyChanged taken from the
		/// settings, and EnableIdRemap false.
		/// </summary>
		internal static Result Ask ( OpenArg arg )
		{
			var viewModel = new DataMergeConfirm ( arg ) ;
			if ( ! viewModel.NeedsAsking )
				return viewModel.Accept () ;
			// Owner is the application's main window when there is a current Application, and null
			// otherwise.
			var window = new global::AccdbMerge.DataMergeConfirmWindow ( viewModel ) { Owner = Application.Current?.MainWindow } ;
			window.ShowDialog () ;
			// A null Result from the window becomes Result.Default, whose IsOk is false, so
			// callers can test IsOk alone.
			return window.Result ?? Result.Default ;
		}
		#endregion ----------------------------------------------------------------------

		#region Data structures ---------------------------------------------------------
		/// <summary>
		/// The caller's description of the merge. The Show flags say which questions apply, and the
		/// id-remap flags pass to the view model unchanged.
		/// </summary>
		public class OpenArg
		{
			private string                    _targetDb ;
			private string                    _action ;
			private bool                      _showMergeAllPages ;
			private bool                      _showUpdateOnlyChanged ;
			private bool                      _hasIdRemap;
			private bool                      _hasIdRemapError_DifferentDLs;
			private bool                      _hasIdRemapError_NoDL ;

			public string                     TargetDb { get { return _targetDb ; } set { _targetDb = value ; } }
			public string                     Action { get { return _action ; } set { _action = value ; } }
			public bool                       ShowMergeAllPages { get { return _showMergeAllPages ; } set { _showMergeAllPages = value ; } }
			public bool                       ShowUpdateOnlyChanged { get { return _showUpdateOnlyChanged ; } set { _showUpdateOnlyChanged = value ; } }
			public bool                       HasIdRemap { get { return _hasIdRemap ; } set { _hasIdRemap = value ; } }
			public bool                       HasIdRemapError_DifferentDLs { get { return _hasIdRemapError_DifferentDLs ; } set { _hasIdRemapError_DifferentDLs = value ; } }
			public bool                       HasIdRemapError_NoDL { get { return _hasIdRemapError_NoDL ; } set { _hasIdRemapError_NoDL = value ; } }
		}

		/// <summary>
		/// Every option starts at false until it is set.
		/// </summary>
		public class Result
		{
			private bool isOk = false;
			private bool mergeAllPages = false;
			private bool updateOnlyChanged = false;
			private bool enableIdRemap = false;

			/// <summary>
			/// A single shared instance, handed back when the window yields no result, with IsOk
			/// false.
			/// </summary>
			public static DataMergeConfirm.Result Default = new DataMergeConfirm.Result() { IsOk = false };

			public bool IsOk { get { return this.isOk; } set { this.isOk = value; } }
			public bool MergeAllPages { get { return this.mergeAllPages; } set { this.mergeAllPages = value; } }
			public bool UpdateOnlyChanged { get { return this.updateOnlyChanged; } set { this.updateOnlyChanged = value; } }
			public bool EnableIdRemap { get { return this.enableIdRemap; } set { this.enableIdRemap = value; } }
		}
		#endregion ----------------------------------------------------------------------
	}
}
