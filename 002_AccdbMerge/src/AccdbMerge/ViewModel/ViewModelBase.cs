using System.ComponentModel;

namespace AccdbMerge.ViewModel
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Subscribers get property change notifications for data binding; the notifying helpers
		/// are defined outside this file.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region DisplayName

		public virtual string DisplayName { get; protected set; }

		#endregion

		public bool IsFree { get; }

		public System.Windows.Visibility ProVisibility { get; }
		public System.Windows.Visibility FreeVisibility { get; }
		public System.Windows.Visibility AmVisibility { get; }
		public System.Windows.Visibility NonAmVisibility { get; }
		public System.Windows.Visibility AmHidden { get; }
		public System.Windows.Visibility XmVisibility { get; }
		public System.Windows.Visibility NonXmVisibility { get; }

		private bool _isAm
		{
			get;
		}
		private bool _isXdbms
		{
			get;
		}
	}
}
