using MssqlMerge.Data;
using MssqlMerge.Model;
using MssqlMerge.Properties;
using MssqlMerge.UI.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows;

namespace AccdbMerge.ViewModel
{
	public class ImportTablesWindow : ViewModelBase
	{
		private ObservableCollection<SelectableItem> _fields;
		private bool _importData;
		private bool _importIndexes;
		private bool _showFields;
		private bool _canImportData;
		private List<string> _selectedFields;


		public ObservableCollection<SelectableItem> Fields
		{
			get
			{
				return this._fields;
			}
			private set
			{
				SetProperty(ref this._fields, value);
			}
		}

		public bool ShowFields
		{
			get
			{
				return this._showFields;
			}
			private set
			{
				SetProperty(ref this._showFields, value);
			}
		}

		public bool ImportData
		{
			get
			{
				return this._importData;
			}
			set
			{
				// The guard skips notification when the value is unchanged.
				if (this._importData != value)
				{
					SetProperty(ref this._importData, value);
				}
			}
		}

		public bool CanImportData
		{
			get
			{
				return this._canImportData;
			}
			private set
			{
				SetProperty(ref this._canImportData, value);
			}
		}

		public bool ImportIndexes
		{
			get
			{
				return this._importIndexes;
			}
			set
			{
				SetProperty(ref this._importIndexes, value);
			}
		}

		public bool CanOK
		{
			get
			{
				if (this.ShowFields)
				{
					// When the field list is shown, OK needs at least one selected field. Without
					// the list, OK is always enabled.
					return _selectedFields.Count > 0;
				}
				else
				{
					return true;
				}
			}
		}

		public List<string> Tables { get; private set; }

		public List<string> SelectedFields
		{
			get
			{
				return _selectedFields;
			}
		}
	}
}
