namespace AccdbMerge.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Xml;
	using Profile = global::GarmeZo.Data.DiffProfile;

	public partial class DiffProfileTab
	{
		private readonly Profile _profile ;

		/// <summary>
		/// Shows the profile read from fileName: one row per table mapping, query and data slice.
		/// </summary>
		public DiffProfileTab ( string fileName , Profile profile )
		{
			_profile     = profile ;
			FileName     = fileName ;
			TabKey       = fileName ;
			DisplayName  = Path.GetFileNameWithoutExtension ( fileName ) ;
			TableMappings = ( profile.TableMappings ?? new List<Profile.TableMapping> () )
				.Select ( m => new TableMapping { Owner = this , Object = m , TableName = m.DisplayName ?? m.TableName1?.Name ,
					ColumnsInfo = string.Join ( ", " , ( m.ColumnMappings ?? new List<Profile.ColumnMapping> () ).Select ( c => c.Name ?? c.Name1 ) ) ,
					Created = m.Created , ShowInBatchDD = m.ShowInBatchDD } )
				.ToList () ;
			Queries = ( profile.Queries ?? new List<Profile.Query> () )
				.Select ( q => new Query { Owner = this , Object = q , Title = q.Title , Text = q.Text ?? q.Text1 , Created = q.Created , ShowInBatchDD = q.ShowInBatchDD } )
				.ToList () ;
			DataSlices = ( profile.DataSlices ?? new List<Profile.DataSlice> () )
				.Select ( s => new DataSlice { Owner = this , Object = s , Name = s.Name , ItemCount = s.Items?.Count ?? 0 , Created = s.Created } )
				.ToList () ;
		}

		/// <summary>
		/// Writes the profile back to its file, in the form it is read in.
		/// </summary>
		private void SaveProfile ()
		{
			var serializer = new DataContractSerializer ( typeof ( Profile ) ) ;
			using ( var writer = XmlWriter.Create ( FileName , new XmlWriterSettings { Indent = true } ) )
				serializer.WriteObject ( writer , _profile ) ;
		}

		/// <summary>
		/// Opens the data diff of a table mapping: the mapped columns of the first table against
		/// those of the second.
		/// </summary>
		private TableDiffTab OpenMappingData ( Profile.TableMapping mapping )
		{
			var columns = mapping.ColumnMappings ?? new List<Profile.ColumnMapping> () ;
			var tab = Constructr<TablesDataDiffTab> ( t =>
			{
				t._tableName     = mapping.TableName1?.Name ;
				t._selectedLeft  = string.Join ( "," , columns.Select ( c => c.Name1 ?? c.Name ) ) ;
				t._selectedRight = string.Join ( "," , columns.Select ( c => c.Name2 ?? c.Name ) ) ;
			} ) ;
			return Parent.OpenTab ( tab ) as TableDiffTab ;
		}

		/// <summary>
		/// Opens the data diff of one table by name.
		/// </summary>
		private void OpenTableData ( string tableName )
		{
			Parent.OpenTab ( Constructr<TablesDataDiffTab> ( t => t._tableName = tableName ) ) ;
		}

		public partial class TableMapping
		{
			internal DiffProfileTab Owner { get ; set ; }

			private void OnEditMapping ( object arg )
			{
				// The mapping is edited in the field mapping of its data diff.
				var tab = Owner.OpenMappingData ( Object ) ;
				if ( tab?.CmdFieldMapping != null && tab.CmdFieldMapping.CanExecute ( null ) )
					tab.CmdFieldMapping.Execute ( null ) ;
			}

			private void OnOpenData ( object arg )
			{
				Owner.OpenMappingData ( Object ) ;
			}

			private void OnDeleteMapping ( object arg )
			{
				Owner._profile.TableMappings?.Remove ( Object ) ;
				Owner.TableMappings.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( TableMappings ) ) ;
			}
		}

		public partial class Query
		{
			internal DiffProfileTab Owner { get ; set ; }

			private void OnOpenQuery ( object arg )
			{
				Owner.Parent.OpenTab ( Constructr<QueryDiffTab> ( t => t.DiffProfileQuery = Object ) ) ;
			}

			private void OnDeleteQuery ( object arg )
			{
				Owner._profile.Queries?.Remove ( Object ) ;
				Owner.Queries.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( Queries ) ) ;
			}
		}

		public partial class DataSlice
		{
			internal DiffProfileTab Owner { get ; set ; }

			/// <summary>
			/// Opens the data diff of every item of the slice: a custom item through its table
			/// mapping, any other item by its table name.
			/// </summary>
			private void OnOpenDataSlice ( object arg )
			{
				foreach ( var item in Object.Items ?? new List<Profile.DataSliceItem> () )
				{
					var mapping = item.CustomItemId == Guid.Empty ? null
						: Owner._profile.TableMappings?.FirstOrDefault ( m => m.Id == item.CustomItemId ) ;
					if ( mapping != null )
						Owner.OpenMappingData ( mapping ) ;
					else
						Owner.OpenTableData ( item.DisplayName ) ;
				}
			}

			private void OnDeleteDataSlice ( object arg )
			{
				Owner._profile.DataSlices?.Remove ( Object ) ;
				Owner.DataSlices.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( DataSlices ) ) ;
			}
		}
	}
}
