/*
 * Supplies fixed pack URI strings for small PNG icons stored under the Icons folder of a resource
 * assembly, for use as image sources for tabs, object-type entries and a few commands. Each
 * property is a getter that returns a string literal, so nothing is loaded or checked here: a
 * wrong path only shows up when the consumer tries to resolve the image. The class holds no state
 * of its own, and callers reach the paths through one shared static instance.
 */
namespace AccdbMerge.Resources
{
	/// <summary>
	/// The properties are instance members rather than static ones, so callers go through an
	/// object; the shared Instance below provides that object.
	/// </summary>
	public class IconPaths
	{
		/// <summary>
		/// Created once when the type is initialized and shared by every caller.
		/// </summary>
		public static IconPaths Instance = new IconPaths();

		/// <summary>
		/// The tab icons come first; each one names the kind of comparison view it decorates.
		/// </summary>
		public string ProjectTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/home_small.png"; }
		public string BatchDataDiffTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_multiple_small.png"; }
		public string BatchDataDiffDataSliceTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/data_slice_small.png"; }
		public string FindTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/find_small.png"; }
		public string QueryDiffTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/query_diff_small.png"; }
		public string DataDiffTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_small.png"; }
		/// <summary>
		/// Returns the same file as ObjectTypeTables, so replacing table_structures_small.png
		/// changes both the tab icon and the object-type icon.
		/// </summary>
		public string TableStructureDiffTab { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_structures_small.png"; }

		/// <summary>
		/// The object-type group maps each kind of database object to its own icon file, though not
		/// every entry has a unique file.
		/// </summary>
		public string ObjectTypeTables { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_structures_small.png"; }
		public string ObjectTypeTablesText { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_text_small.png"; }
		/// <summary>
		/// Shares table_relationships_small.png with ObjectTypeFKs.
		/// </summary>
		public string ObjectTypeRelations { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_relationships_small.png"; }
		public string ObjectTypeViews { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/views_small.png"; }
		public string ObjectTypeViewsText { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/views_text_small.png"; }
		public string ObjectTypeViewIndexes { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/view_indexes_small.png"; }
		public string ObjectTypeViewTriggers { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/view_triggers_small.png"; }
		public string ObjectTypeForms { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/forms_small.png"; }
		public string ObjectTypeReports { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/reports_small.png"; }
		public string ObjectTypeMacros { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/macros_small.png"; }
		public string ObjectTypeModules { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/modules_small.png"; }
		public string ObjectTypeReferences { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/references_small.png"; }
		public string ObjectTypeTriggers { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/triggers_small.png"; }
		public string ObjectTypeFunctions { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/functions_small.png"; }
		public string ObjectTypeSPs { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/sps_small.png"; }
		public string ObjectTypeDefaultConstraints { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/defaults_small.png"; }
		public string ObjectTypeCheckConstraints { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/checks_small.png"; }
		public string ObjectTypeUniqueConstraints { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/ucs_small.png"; }
		public string ObjectTypeIndexes { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/indexes_small.png"; }
		/// <summary>
		/// Returns the same file as ObjectTypeRelations, so relations and foreign keys appear with
		/// one icon.
		/// </summary>
		public string ObjectTypeFKs { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_relationships_small.png"; }
		public string ObjectTypeUDDTs { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/uddts_small.png"; }
		public string ObjectTypeUDTTs { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/udtts_small.png"; }
		public string ObjectTypeSchemas { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/schemas_small.png"; }
		/// <summary>
		/// Unlike most entries, this file name has no _small suffix, so the image may differ in
		/// size from its neighbours.
		/// </summary>
		public string ObjectTypeTableChangeTracking { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/track_changes.png"; }
		public string ObjectTypeSequences { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/sequences_small.png"; }
		public string ObjectTypeXmlSchemaCollections { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/xsd_small.png"; }
		public string ObjectTypeDdlTriggers { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/ddl_triggers_small.png"; }

		/// <summary>
		/// Icon for comparing the value of a single column, pointing at the table cell image.
		/// </summary>
		public string CompareColumnValue { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/table_cell_small.png"; }

		/// <summary>
		/// WhatsNew and DiffProfile also point at files without the _small suffix, like
		/// ObjectTypeTableChangeTracking.
		/// </summary>
		public string WhatsNew { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/update.png"; }
		public string DiffProfile { get => "pack://application:,,/MssqlMerge.Resources;Component/Icons/database_save.png"; }
	}
}
