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

		/// <summary>
		/// The tables to import; the field list shows for a single table, every field selected at
		/// first. Data can be imported when the source has rows to give.
		/// </summary>
		public ImportTablesWindow(List<string> tables, IEnumerable<string> fields, bool canImportData)
		{
			Tables = tables;
			_selectedFields = new List<string>();
			ShowFields = tables.Count == 1 && fields != null;
			CanImportData = canImportData;
			ImportData = canImportData;
			ImportIndexes = true;
			Fields = new ObservableCollection<SelectableItem>();
			if (ShowFields)
			{
				foreach (var field in fields)
				{
					var item = new SelectableItem { Name = field, IsSelected = true };
					item.PropertyChanged += (s, e) => UpdateSelectedFields();
					Fields.Add(item);
				}
			}
			UpdateSelectedFields();
		}

		void UpdateSelectedFields()
		{
			_selectedFields = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(
				System.Linq.Enumerable.Where(Fields, f => f.IsSelected), f => f.Name));
			OnPropertyChanged(nameof(SelectedFields));
			OnPropertyChanged(nameof(CanOK));
		}

		/// <summary>
		/// Imports a table from the source into the target in one transaction: its definition,
		/// the selected fields' rows when data is imported, and its indexes when they are.
		/// </summary>
		internal int Import(Table source, System.Data.Common.DbConnection sourceConnection,
			System.Data.Common.DbConnection targetConnection)
		{
			return MergeModel.ForTableImport(source, sourceConnection, ShowFields ? _selectedFields : null,
				ImportData && CanImportData, ImportIndexes).Apply(targetConnection);
		}
	}
}
