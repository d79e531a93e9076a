/*
 * Base for view models. It raises PropertyChanged; Set and SetProperty store a value and notify
 * only when it differs under the default equality comparer. Construct creates a view model through
 * its parameterless constructor, public or not, and runs an initializer on it before returning it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AccdbMerge.ViewModel
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public object View { get; set; }

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void OnChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// An equal value returns false, leaves the field as it was and raises no event, so
			// setting 3 over 3 notifies nobody.
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			return Set(ref field, value, propertyName);
		}

		public static T Construct<T>(Action<T> initialize) where T : ViewModelBase
		{
			// Passing true lets private and protected parameterless constructors be used; a type
			// with no parameterless constructor cannot be built this way.
			var viewModel = (T)Activator.CreateInstance(typeof(T), true);
			initialize?.Invoke(viewModel);
			return viewModel;
		}

		#region DisplayName

		/// <summary>
		/// DisplayName goes through Set, so it raises a change only when the name differs.
		/// </summary>
		public virtual string DisplayName { get => displayName; protected set => Set(ref displayName, value); }
		string displayName;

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
