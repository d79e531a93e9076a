/*
 * Start tab view model. It builds a left and a right ProjectPanel and fills the recent pairs and
 * the diff profiles from the FileOpen section of the shared settings. Its Show* toggles read and
 * write that same settings section directly instead of keeping fields. The add-profile command
 * adds a file to the settings' profile list, saves the settings, puts the new row at the top and
 * loads it. The tab refuses both close and close-others.
 */
using static AccdbMerge.Common.Settings;
using AccdbMerge.GarmeZo.ViewModel;
using AccdbMerge.Model;
using MssqlMerge;
using MssqlMerge.Data;
using MssqlMerge.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
	public class ProjectTab : TabBase, IDialogWindow, IResultsetPaged
	{

		private ProjectPanel _leftPanel;
		private ProjectPanel _rightPanel;
		private ObservableCollection<RecentPair> _recentPairs;
		private bool _recentShow;

		private ObservableCollection<ProjectTabDiffProfile> _diffProfiles;
		private bool _diffProfilesShow = false;

		private ItemListDiffType _itemListDiffType;

		// Commands
		private RelayCommand _cmdAddProfile;

		private Func<CanExecuteWithReason> func;
		private Action action;


		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/assets/images/picture/massif.www.appdata.js";
			}
		}

		/// <summary>
		/// The start page: a panel per side, the recent pairs and the diff profiles from the
		/// settings.
		/// </summary>
		public ProjectTab()
		{
			// FileOpen may be null, so every read below falls back to an empty list or to false,
			// and the tab still opens with nothing listed.
			var fileOpen = Common.Settings.Instance.FileOpen;
			DisplayName = "Start";
			LeftPanel = new ProjectPanel(false);
			RightPanel = new ProjectPanel(true);
			RecentPairs = new ObservableCollection<RecentPair>(fileOpen?.RecentList ?? new List<RecentPair>());
			RecentShow = fileOpen?.RecentShow ?? false;
			DiffProfiles = new ObservableCollection<ProjectTabDiffProfile>();
			// Each profile row gets a callback that removes that row from DiffProfiles, so a row
			// can drop itself from the list without holding a reference to the tab.
			foreach (var info in fileOpen?.DiffProfilesList ?? new List<DiffProfileInfo>())
				DiffProfiles.Add(new ProjectTabDiffProfile(info, p => DiffProfiles.Remove(p)));
			DiffProfilesShow = fileOpen?.DiffProfilesShow ?? false;
		}

		#region Properties

		public ProjectPanel LeftPanel
		{
			get
			{
				return _leftPanel;
			}
			set
			{
				SetProperty(ref this._leftPanel, value);
			}
		}

		public ProjectPanel RightPanel
		{
			get
			{
				return _rightPanel;
			}
			set
			{
				SetProperty(ref this._rightPanel, value);
			}
		}

		public ObservableCollection<RecentPair> RecentPairs
		{
			get
			{
				return _recentPairs;
			}
			set
			{
				SetProperty(ref this._recentPairs, value);

				// A null list also hides the recent section, so the view never shows that section
				// with no collection behind it.
				if (value == null)
					RecentShow = false;
			}
		}

		public bool RecentShow
		{
			get
			{
				return this._recentShow;
			}
			set
			{
				SetProperty(ref this._recentShow, value);
			}
		}

		public ObservableCollection<ProjectTabDiffProfile> DiffProfiles
		{
			get
			{
				return _diffProfiles;
			}
			set
			{
				SetProperty(ref this._diffProfiles, value);
				// HasDiffProfiles is derived from the collection, so it is raised here by hand;
				// SetProperty raises only DiffProfiles.
				OnPropertyChanged(nameof(HasDiffProfiles));
			}
		}

		public bool HasDiffProfiles
		{
			get
			{
				// This checks only that a collection exists, so an empty collection still counts
				// as having profiles.
				return _diffProfiles != null;
			}
		}
		public bool DiffProfilesShow
		{
			get
			{
				return this._diffProfilesShow;
			}
			set
			{
				if (this._diffProfilesShow != value)
				{
					SetProperty(ref this._diffProfilesShow, value);
				}
			}
		}

		/// <summary>
		/// Returning false from both close checks keeps the start tab open at all times.
		/// </summary>
		public override bool CanClose
		{
			get
			{
				return false;
			}
		}
		public override bool CanCloseOthers
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Used by view

		public bool HasVerticalToolbar
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Commands

		public ICommand CmdAddProfile
		{
			get
			{
				// The command is built on the first get and the same instance is returned
				// afterwards.
				if (_cmdAddProfile == null)
					_cmdAddProfile = new RelayCommand(
						obj => {
							// A new file name makes an empty profile; an existing file is added as it is.
							var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "Diff profile (*.xml)|*.xml",
								DefaultExt = ".xml", OverwritePrompt = false };
							// ShowDialog returns a nullable bool, so a cancel or a closed dialog
							// leaves the settings and the list untouched.
							if (dialog.ShowDialog() != true)
								return;
							var info = global::GarmeZo.Data.DiffProfile.AddToList(
								Common.Settings.Instance.FileOpen.DiffProfilesList, dialog.FileName);
							// When AddToList gives back null, the command stops before it saves
							// settings or adds a row.
							if (info == null)
								return;
							// The settings are saved before the row appears, so the stored profile
							// list already holds the new entry by the time loading starts.
							Program.SaveSettings(false);
							var row = new ProjectTabDiffProfile(info, p => DiffProfiles.Remove(p));
							// Inserting at index 0 puts the new profile at the top; showing the
							// section then makes it visible before CmdLoad runs on it.
							DiffProfiles.Insert(0, row);
							DiffProfilesShow = true;
							row.CmdLoad.Execute(null);
						}
					);
				return _cmdAddProfile;
			}
		}

		#endregion


		/// <summary>
		/// These toggles have no backing field: they live in the FileOpen settings object, so any
		/// other reader of those settings sees the same values.
		/// </summary>
		public bool ShowTableConstraints
		{
			get
			{
				return Common.Settings.Instance.FileOpen.ShowTableConstraints;
			}
			set
			{
				Common.Settings.Instance.FileOpen.ShowTableConstraints = value;
				// Each change is also written to the trace output, tagged with the runtime type
				// name.
				Trace.WriteLine($"IsIncludeTableConstraints {this.GetType().Name} {value}");
				OnChanged(nameof(ShowTableConstraints));
			}
		}
		public bool ShowTableIndexes
		{
			get { return Common.Settings.Instance.FileOpen.ShowTableIndexes; }
			set { Common.Settings.Instance.FileOpen.ShowTableIndexes = value; OnChanged(nameof(ShowTableIndexes)); }
		}
		public bool ShowTriggers
		{
			get { return Common.Settings.Instance.FileOpen.ShowTriggers; }
			set { Common.Settings.Instance.FileOpen.ShowTriggers = value; OnChanged(nameof(ShowTriggers)); }
		}
		public bool ShowTableChangeTracking
		{
			get
			{
				return Common.Settings.Instance.FileOpen.ShowTableChangeTracking;
			}
			set
			{
				Common.Settings.Instance.FileOpen.ShowTableChangeTracking = value;
				System.Diagnostics.Trace.WriteLine($"IsIncludeTableChangeTracking {this.GetType().Name} {value}");
				OnChanged(nameof(ShowTableChangeTracking));
			}
		}
	}
}
