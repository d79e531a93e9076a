/*
 * Backs a tab for editing the text-compare options of one text diff tab. Assigning _textDiffTab
 * sets this tab's key and title from that diff tab. Apply copies the edited options into the
 * stored settings and saves them. It then passes the options and both layout flags to the diff
 * tab, and reopens that tab if the parent still lists it.
 */
using System.Windows.Input;
using AccdbMerge.Common;

namespace AccdbMerge.ViewModel
{
	public class TextCompareSettingsTab : TabBase
	{
		private TextDiffTab _textDiffTabValue;
		internal Settings.TextDiffSettings _currentCompareOptions;
		internal bool _hasLayoutOptions;
		private RelayCommand _cmdApply;

		internal TextDiffTab _textDiffTab
		{
			get { return _textDiffTabValue; }
			set
			{
				_textDiffTabValue = value;
				// For a diff tab whose TabKey is null and whose DisplayName is "X", this yields
				// "TextCompareSettings-X". With no diff tab, the key is just
				// "TextCompareSettings-".
				TabKey = "TextCompareSettings-" + (value?.TabKey ?? value?.DisplayName);
				// Gives "Compare options: X", or plain "Compare options" when there is no diff tab
				// or it has no name.
				DisplayName = "Compare options" + (value?.DisplayName == null ? string.Empty : ": " + value.DisplayName);
			}
		}

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Resources/Icons/20-comparedata.png";
			}
		}

		public Settings.TextDiffSettings CompareOptions
		{
			get { return _currentCompareOptions; }
		}

		public bool HasLayoutOptions
		{
			get { return _hasLayoutOptions; }
		}

		public bool ButtonStateLayoutNoBinary { get; set; }

		public bool ButtonStateLayoutNoVersion { get; set; }

		public ICommand CmdApply
		{
			get
			{
				if (_cmdApply == null)
					_cmdApply = new RelayCommand(obj => Apply(), obj => _currentCompareOptions != null);
				return _cmdApply;
			}
		}

		private void Apply()
		{
			var stored = Settings.Instance.TextDiff;
			// When there are no stored settings, nothing is saved, but the diff tab still receives
			// the options.
			if (stored != null)
			{
				stored.CaseInsensitive = _currentCompareOptions.CaseInsensitive;
				stored.WhitespaceInsensitive = _currentCompareOptions.WhitespaceInsensitive;
				stored.AllWhitespaceInsensitive = _currentCompareOptions.AllWhitespaceInsensitive;
				stored.EmptyLineInsensitive = _currentCompareOptions.EmptyLineInsensitive;
				stored.TrimTrailingSemicolon = _currentCompareOptions.TrimTrailingSemicolon;
				stored.ChangedViewUnchangedLinesCount = _currentCompareOptions.ChangedViewUnchangedLinesCount;
				stored.ShowTabsAndWhitespaces = _currentCompareOptions.ShowTabsAndWhitespaces;
				stored.ShowLineNumbers = _currentCompareOptions.ShowLineNumbers;
				Program.SaveSettings(false);
			}
			if (_textDiffTab == null)
				return;
			_textDiffTab.ApplyCompareOptions(_currentCompareOptions, ButtonStateLayoutNoBinary, ButtonStateLayoutNoVersion);
			// The diff is shown again under the new options; a preview inside another tab is re-run where it stands.
			if (Parent.Tabs.Contains(_textDiffTab))
				Parent.OpenTab(_textDiffTab);
		}
	}
}
