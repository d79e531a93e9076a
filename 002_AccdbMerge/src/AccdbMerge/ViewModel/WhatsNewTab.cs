/*
 * Tab showing the update results carried in its open argument. Its tab key is always "WhatsNew".
 */
using GarmeZo.Properties;
using GarmeZo.Updates;

namespace AccdbMerge.ViewModel
{
	public class WhatsNewTab : TabBase, IDialogWindow
	{
		private OpenArg _openArg;

		/// <summary>One such tab is open at a time.</summary>
		public WhatsNewTab(OpenArg openArg)
		{
			_openArg = openArg;
			TabKey = "WhatsNew";
			DisplayName = "What's new";
		}
		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Icons/20-whatsnew.png";
			}
		}

		public UpdatesResult UpdatesResult
		{
			get
			{
				// The open argument is read without a check, so the tab needs a non-null OpenArg.
				return _openArg.UpdatesResult;
			}
		}

		public class OpenArg
		{
			private UpdatesResult _updatesResult;

			public UpdatesResult UpdatesResult
			{
				get { return _updatesResult; }
				set { _updatesResult = value; }
			}
		}
	}
}
