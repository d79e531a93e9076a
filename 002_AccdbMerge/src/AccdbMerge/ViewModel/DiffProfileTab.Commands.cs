using GarmeZo.Dal;
namespace AccdbMerge.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Xml;
	using System.Windows.Data;
	using global::MssqlMerge.Data;
	using global::GarmeZo.Dal;
	using Profile = global::GarmeZo.Data.DiffProfile;

	public partial class DiffProfileTab
	{
		private Profile _profile ;

		/// <summary>
		/// Shows the profile read from fileName: one row per table mapping, query and data slice.
		/// </summary>
		public DiffProfileTab ( string fileName , Profile profile )
		{
			_profile     = profile ;
			FileName     = fileName ;
			TabKey       = fileName ;
			DisplayName  = Path.GetFileNameWithoutExtension ( fileName ) ;
			LoadLists () ;
		}

		/// <summary>
		/// Opened again, the tab shows the profile as it is loaded now, with the items saved since.
		/// </summary>
		internal override void Reopen ( TabBase tab )
		{
			_profile = ( ( DiffProfileTab ) tab )._profile ;
			LoadLists () ;
		}

		private void LoadLists ()
		{
			var profile = _profile ;
			TableMappings = ( profile.TableMappings ?? new List<Profile.TableMapping> () )
				.Select ( m => new TableMapping { Owner = this , Object = m , TableName = m.DisplayName ?? m.TableName1?.Name ,
					ColumnsInfo = string.Join ( ", " , ( m.ColumnMappings ?? new List<Profile.ColumnMapping> () )
						.Select ( c => c.Name ?? c.Name1 ) ) ,
					Created = m.Created } )
				.ToList () ;
			Queries = ( profile.Queries ?? new List<Profile.Query> () )
				.Select ( q => new Query { Owner = this , Object = q , Title = q.Title , Text = q.Text ?? q.Text1 ,
					Created = q.Created } )
				.ToList () ;
			DataSlices = ( profile.DataSlices ?? new List<Profile.DataSlice> () )
				.Select ( s => new DataSlice { Owner = this , Object = s , Name = s.Name ,
					ItemCount = s.Items?.Count ?? 0 , Created = s.Created } )
				.ToList () ;
			OnPropertyChanged ( string.Empty ) ;
		}

		/// <summary>
		/// Writes the profile back to its file, in the form it is read in.
		/// </summary>
		private void SaveProfile ()
		{
			_profile.Save ( FileName ) ;
		}

		/// <summary>
		/// Opens the data diff of a table mapping: the mapped columns of the first table against
		/// those of the second.
		/// </summary>
		internal static TableDiffTab OpenMappingData ( Profile.TableMapping mapping )
		{
			var columns = mapping.ColumnMappings ?? new List<Profile.ColumnMapping> () ;
			var right   = mapping.TableName2 ;
			var tab = Construct<TablesDataDiffTab> ( t =>
			{
				t._tableName     = TableDisplayName ( mapping.TableName1 ) ;
				// A second table of its own is found on the right side by its schema and name.
				if ( right?.Name != null && TableDisplayName ( right ) != t._tableName )
					t.RightTableName = TableDisplayName ( right ) ;
				t._selectedLeft  = string.Join ( "," , columns.Select ( c => c.Name1 ?? c.Name ) ) ;
				t._selectedRight = string.Join ( "," , columns.Select ( c => c.Name2 ?? c.Name ) ) ;
				var keys = columns.Where ( c => c.Type == FieldMapItemType.Key ).ToList () ;
				if ( keys.Count > 0 )
				{
					t.leftKeys  = keys.Select ( c => c.Name1 ?? c.Name ).ToList () ;
					t.rightKeys = keys.Select ( c => c.Name2 ?? c.Name ).ToList () ;
				}
			} ) ;
			return MainWindow.Instance.OpenTab ( tab ) as TableDiffTab ;
		}

		/// <summary>
		/// "schema.name" as the table lists show it; a name without schema stays as it is.
		/// </summary>
		private static string TableDisplayName ( Profile.TableName name )
		{
			return name == null ? null : string.IsNullOrEmpty ( name.Schema ) ? name.Name : name.Schema + "." + name.Name ;
		}

		public partial class TableMapping
		{
			internal DiffProfileTab Owner { get ; set ; }

			/// <summary>
			/// Edits the mapping in the custom data diff window, filled with its tables and
			/// columns; on OK the mapping takes the window's tables and columns and is saved.
			/// </summary>
			private void OnEditMapping ( object arg )
			{
				var columns = Object.ColumnMappings ?? new List<Profile.ColumnMapping> () ;
				var window = new CustomDataDiffWindow { SaveToDiffProfile = false } ;
				window.TablesFromBothProjects = window.TablesFromBothProjectsEnabled ;
				window.LeftTable  = TableDisplayName ( Object.TableName1 ) ;
				window.RightTable = TableDisplayName ( Object.TableName2 ?? Object.TableName1 ) ;
				foreach ( var item in window.Items )
				{
					var column = columns.FirstOrDefault ( c => string.Equals ( c.Name1 ?? c.Name ,
						item.LeftField?.Name , StringComparison.OrdinalIgnoreCase ) ) ;
					if ( column == null )
					{
						item.MapItemType   = FieldMapItemType.None ;
						item.SortDirection = global::GarmeZo.Dal.CustomDataDiffSorting.None ;
						continue ;
					}
					item.RightField    = window.RightFields.FirstOrDefault ( f => string.Equals ( f.Name ,
						column.Name2 ?? column.Name , StringComparison.OrdinalIgnoreCase ) ) ?? item.RightField ;
					item.MapItemType   = column.Type ;
					item.SortDirection = column.SortOrder == System.ComponentModel.ListSortDirection.Ascending
						? global::GarmeZo.Dal.CustomDataDiffSorting.Ascending
						: column.SortOrder == System.ComponentModel.ListSortDirection.Descending
						? global::GarmeZo.Dal.CustomDataDiffSorting.Descending
						: global::GarmeZo.Dal.CustomDataDiffSorting.None ;
				}
				var view = new global::AccdbMerge.CustomDataDiffWindow ( window )
					{ Owner = System.Windows.Application.Current?.MainWindow } ;
				if ( view.ShowDialog () != true )
					return ;
				Object.TableName1 = ProfileName ( window.ResultLeftTable as Table ) ?? Object.TableName1 ;
				Object.TableName2 = ProfileName ( window.ResultRightTable as Table ) ?? Object.TableName2 ;
				Object.ColumnMappings = window.ResultFieldMap
					.Select ( f => new Profile.ColumnMapping { Type = f.ItemType , SortOrder = f.SortDirection ,
						Name1 = f.SourceName , Name2 = f.TargetName } ).ToList () ;
				ColumnsInfo = string.Join ( ", " , Object.ColumnMappings.Select ( c => c.Name ?? c.Name1 ) ) ;
				Owner.SaveProfile () ;
				OnPropertyChanged ( nameof ( ColumnsInfo ) ) ;
			}

			private static Profile.TableName ProfileName ( Table table )
			{
				return table == null ? null : new Profile.TableName { Name = table.Name , Schema = table.OwnerSchema } ;
			}

			private void OnOpenData ( object arg )
			{
				OpenMappingData ( Object ) ;
			}

			private void OnDeleteMapping ( object arg )
			{
				Owner._profile.TableMappings?.Remove ( Object ) ;
				Owner.TableMappings.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( TableMappings ) ) ;
				CollectionViewSource.GetDefaultView ( Owner.TableMappings )?.Refresh () ;
			}
		}

		public partial class Query
		{
			internal DiffProfileTab Owner { get ; set ; }

			private void OnOpenQuery ( object arg )
			{
				Profile.Current = Owner._profile ;
				Owner.Parent.OpenTab ( Construct<QueryDiffTab> ( t => t.DiffProfileQuery = Object ) ) ;
			}

			private void OnDeleteQuery ( object arg )
			{
				Owner._profile.Queries?.Remove ( Object ) ;
				Owner.Queries.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( Queries ) ) ;
				CollectionViewSource.GetDefaultView ( Owner.Queries )?.Refresh () ;
			}
		}

		public partial class DataSlice
		{
			internal DiffProfileTab Owner { get ; set ; }

			/// <summary>
			/// Opens the batch data diff of the slice's items; the slice's custom items are this
			/// profile's mappings and queries, so the profile becomes the current one.
			/// </summary>
			private void OnOpenDataSlice ( object arg )
			{
				Profile.Current = Owner._profile ;
				Owner.Parent.OpenTab ( new BatchDataDiffTab (
					new BatchDataDiffTab.OpenArg ( ProjectItemType.Table , Object ) ) ) ;
			}

			private void OnDeleteDataSlice ( object arg )
			{
				Owner._profile.DataSlices?.Remove ( Object ) ;
				Owner.DataSlices.Remove ( this ) ;
				Owner.SaveProfile () ;
				Owner.OnPropertyChanged ( nameof ( DataSlices ) ) ;
				CollectionViewSource.GetDefaultView ( Owner.DataSlices )?.Refresh () ;
			}
		}
	}
}
