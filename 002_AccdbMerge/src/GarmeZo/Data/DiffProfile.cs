/*
 * Holds a diff profile (table mappings, queries and named data slices) stored as XML through
 * DataContractSerializer, plus a static slot for the profile currently in use. Load looks at the
 * root element's namespace and reads version 1 files through DiffProfileV1 before converting them,
 * so callers get only this shape. The overload taking a settings entry resolves the file name,
 * stores either the profile or the error text on the entry, and sets Current only on success. Save
 * stamps CurrentVersion and records the path, so the parameterless Save writes back to the file
 * last loaded or saved. AddToList writes an empty profile for a new path before putting its entry
 * first in the list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using GarmeZo;
using GarmeZo.Dal;
using MssqlMerge.Data;

namespace GarmeZo.Data {
  /// <summary>
  /// Version 3 (see <see cref="XmlNamespace"/>). Added support for named data slices.
  /// </summary>
  [DataContract(Name = "DiffProfile", Namespace = DiffProfile.XmlNamespace)]
  public class DiffProfile {
    /// <summary>
    /// Any root namespace other than the version 1 one is read with this contract, so a file whose
    /// root carries neither makes ReadObject throw a SerializationException.
    /// </summary>
    internal const string XmlNamespace = "http://profiles.example/diffProfile/v3";

    /// <summary>
    /// Written even when zero. Save overwrites it with CurrentVersion before each write.
    /// </summary>
    [DataMember(Name = "Version", EmitDefaultValue = true)]
    public int Version { get; set; }

    /// <summary>
    /// Because EmitDefaultValue is false, a null list is left out of the XML and comes back null on
    /// load, so readers of these lists must allow null.
    /// </summary>
    [DataMember(Name = "TableMappings", EmitDefaultValue = false)]
    public List<TableMapping> TableMappings { get; set; }

    [DataMember(Name = "Queries", EmitDefaultValue = false)]
    public List<Query> Queries { get; set; }

    [DataMember(Name = "DataSlices", EmitDefaultValue = false)]
    public List<DataSlice> DataSlices { get; set; }

    /// <summary>
    /// Not a data member, so it is never serialized. Only Load and Save(path) set it.
    /// </summary>
    internal string SourcePath { get; private set; }

    /// <summary>
    /// One static slot shared by every caller. It changes only through Current, which the
    /// settings-entry Load sets on success.
    /// </summary>
    static DiffProfile current;

    internal static DiffProfile Current {
      get => current;
      set => current = value;
    }

    /// <summary>Returns <see cref="Current"/>, but will automatically create an instance if necessary.</summary>
    internal static DiffProfile Default => Current ?? new DiffProfile();

    /// <summary>
    /// Save writes this into Version, and the version 1 conversion writes it into converted
    /// profiles.
    /// </summary>
    internal const int CurrentVersion = 3;

    /// <summary>
    /// The root element's namespace tells the version; the result remembers its path.
    /// </summary>
    internal static DiffProfile Load(string path) {
      DiffProfile profile;
      // Opening the file here raises the IO, access and argument errors that the settings-entry
      // overload catches.
      using (var reader = XmlReader.Create(path)) {
        // Skips the declaration, comments and whitespace, so NamespaceURI is the root element's
        // namespace rather than that of a leading node.
        reader.MoveToContent();
        if (reader.NamespaceURI == DiffProfileV1.XmlNamespaceV1)
          profile = ((DiffProfileV1)new DataContractSerializer(typeof(DiffProfileV1)).ReadObject(reader)).ToCurrent();
        else
          profile = (DiffProfile)new DataContractSerializer(typeof(DiffProfile)).ReadObject(reader);
      }
      // Set after the reader is disposed and only when reading succeeded, so a failed load leaves
      // no path behind.
      profile.SourcePath = path;
      return profile;
    }

    /// <summary>
    /// On success the profile becomes the current one; on failure the entry holds the error text.
    /// </summary>
    internal static bool Load(AccdbMerge.Common.Settings.DiffProfileInfo info, string folder) {
      // A rooted name is used as it stands and a relative one is joined to folder. A null name
      // counts as empty, so the path becomes the folder itself.
      var path = Path.IsPathRooted(info.FileName) ? info.FileName : Path.Combine(folder, info.FileName ?? string.Empty);
      try {
        // Errors is cleared only here, so a stale message survives until a later load succeeds.
        info.Data = Load(path);
        info.Errors = null;
        Current = info.Data;
        return true;
      }
      catch (System.Exception exc) when (exc is IOException || exc is XmlException || exc is SerializationException
        || exc is System.UnauthorizedAccessException || exc is System.ArgumentException) {
        // Current keeps its previous value on failure. Exception types not listed in the filter
        // propagate to the caller.
        info.Data = null;
        info.Errors = exc.Message;
        return false;
      }
    }

    internal void Save(string path) {
      // Stamped before writing, so a profile converted from version 1 is saved as the current
      // version.
      Version = CurrentVersion;
      var settings = new XmlWriterSettings { Indent = true };
      // XmlWriter.Create replaces any existing file at path. Disposing the writer flushes the XML.
      using (var writer = XmlWriter.Create(path, settings))
        new DataContractSerializer(typeof(DiffProfile)).WriteObject(writer, this);
      // Updated only after the write succeeded, so a failing write keeps the old path for later
      // parameterless saves.
      SourcePath = path;
    }

    /// <summary>
    /// Writes to the path from the last Load or Save(path).
    /// </summary>
    internal void Save() => Save(SourcePath);

    /// <summary>
    /// Makes an empty profile when no file exists yet; null for a file already on the list.
    /// </summary>
    internal static AccdbMerge.Common.Settings.DiffProfileInfo AddToList(
      List<AccdbMerge.Common.Settings.DiffProfileInfo> list, string path) {
      // Compares the stored strings ignoring case and does no path normalization, so the same file
      // given once relative and once full counts as two entries.
      if (list.Any(i => string.Equals(i.FileName, path, System.StringComparison.OrdinalIgnoreCase)))
        return null;
      // An existing file is left untouched. A new one gets empty (not null) lists, which are
      // written as empty elements and load back as empty lists.
      if (!System.IO.File.Exists(path))
        new DiffProfile { TableMappings = new List<TableMapping>(), Queries = new List<Query>(),
          DataSlices = new List<DataSlice>() }.Save(path);
      var info = new AccdbMerge.Common.Settings.DiffProfileInfo { FileName = path };
      // Inserted at index 0, so the newest entry comes first.
      list.Insert(0, info);
      return info;
    }

    /// <summary>
    /// Same members as the version 1 column mapping, which the conversion copies one to one.
    /// </summary>
    [DataContract(Name = "ColumnMapping", Namespace = XmlNamespace)]
    public class ColumnMapping {
      [DataMember(Name = "Type", EmitDefaultValue = true)]
      public FieldMapItemType Type { get; set; }

      /// <summary>
      /// Null means no sort order and is left out of the XML.
      /// </summary>
      [DataMember(Name = "SortOrder", EmitDefaultValue = false)]
      public ListSortDirection? SortOrder { get; set; }

      [DataMember(Name = "Name", EmitDefaultValue = false)]
      public string Name { get; set; }

      [DataMember(Name = "Name1", EmitDefaultValue = false)]
      public string Name1 { get; set; }

      [DataMember(Name = "Name2", EmitDefaultValue = false)]
      public string Name2 { get; set; }
    }

    /// <summary>
    /// Conversion from version 1 leaves Schema null when the old table name had no dot.
    /// </summary>
    [DataContract(Name = "TableName", Namespace = XmlNamespace)]
    public class TableName {
      [DataMember(Name = "Name", EmitDefaultValue = false)]
      public string Name { get; set; }

      [DataMember(Name = "Schema", EmitDefaultValue = false)]
      public string Schema { get; set; }
    }

    /// <summary>
    /// TableName1 and TableName2 name the table on each side of the comparison.
    /// </summary>
    [DataContract(Name = "TableMapping", Namespace = XmlNamespace)]
    public class TableMapping {
      /// <summary>
      /// Guid.Empty and the default DateTime are left out of the XML, because EmitDefaultValue is
      /// false on these members.
      /// </summary>
      [DataMember(Name = "Id", EmitDefaultValue = false)]
      public System.Guid Id { get; set; }

      [DataMember(Name = "DisplayName", EmitDefaultValue = false)]
      public string DisplayName { get; set; }

      [DataMember(Name = "Created", EmitDefaultValue = false)]
      public System.DateTime Created { get; set; }

      [DataMember(Name = "TableName1", EmitDefaultValue = false)]
      public TableName TableName1 { get; set; }

      [DataMember(Name = "TableName2", EmitDefaultValue = false)]
      public TableName TableName2 { get; set; }

      [DataMember(Name = "ColumnMappings", EmitDefaultValue = false)]
      public List<ColumnMapping> ColumnMappings { get; set; }

      /// <summary>
      /// False is the default here and is not written.
      /// </summary>
      [DataMember(Name = "OnlyKeys", EmitDefaultValue = false)]
      public bool OnlyKeys { get; set; }

      [DataMember(Name = "ShowInBatchDD", EmitDefaultValue = false)]
      public bool ShowInBatchDD { get; set; }

      /// <summary>
      /// Of a query's key fields: the result set (from 1) they hold for; 0 for every result set.
      /// </summary>
      [DataMember(Name = "Resultset", EmitDefaultValue = false)]
      public int Resultset { get; set; }
    }

    /// <summary>
    /// A single item of a <see cref="DataSlice"/>.
    /// </summary>
    [DataContract(Name = "DataSliceItem", Namespace = XmlNamespace)]
    public class DataSliceItem {
      /// <summary>
      /// Written even at the enum's default value, unlike the other members of this item.
      /// </summary>
      [DataMember(Name = "Type", EmitDefaultValue = true)]
      public BatchTableType Type { get; set; }

      [DataMember(Name = "DisplayName", EmitDefaultValue = false)]
      public string DisplayName { get; set; }

      [DataMember(Name = "CustomItemId", EmitDefaultValue = false)]
      public System.Guid CustomItemId { get; set; }
    }

    /// <summary>
    /// A named data slice, made up of multiple items.
    /// </summary>
    [DataContract(Name = "DataSlice", Namespace = XmlNamespace)]
    public class DataSlice {
      /// <summary>
      /// Null when the XML had no Items element.
      /// </summary>
      [DataMember(Name = "Items", EmitDefaultValue = false)]
      public List<DataSliceItem> Items { get; set; }

      [DataMember(Name = "Name", EmitDefaultValue = false)]
      public string Name { get; set; }

      [DataMember(Name = "Created", EmitDefaultValue = false)]
      public System.DateTime Created { get; set; }
    }

    /// <summary>
    /// Text, Text1 and Text2 are separate strings. The conversion from version 1 copies all three
    /// unchanged.
    /// </summary>
    [DataContract(Name = "Query", Namespace = XmlNamespace)]
    public class Query {
      [DataMember(Name = "Id", EmitDefaultValue = false)]
      public System.Guid Id { get; set; }

      [DataMember(Name = "Title", EmitDefaultValue = false)]
      public string Title { get; set; }

      [DataMember(Name = "Created", EmitDefaultValue = false)]
      public System.DateTime Created { get; set; }

      [DataMember(Name = "Text", EmitDefaultValue = false)]
      public string Text { get; set; }

      [DataMember(Name = "Text1", EmitDefaultValue = false)]
      public string Text1 { get; set; }

      [DataMember(Name = "Text2", EmitDefaultValue = false)]
      public string Text2 { get; set; }

      [DataMember(Name = "TableMappings", EmitDefaultValue = false)]
      public List<TableMapping> TableMappings { get; set; }

      /// <inheritdoc cref="DiffProfileV1.Query.RunAgainst" />
      [DataMember(Name = "RunAgainst", EmitDefaultValue = false)]
      public byte? RunAgainst { get; set; }

      [DataMember(Name = "ShowInBatchDD", EmitDefaultValue = false)]
      public bool ShowInBatchDD { get; set; }

      /// <summary>
      /// Stored in RunAgainst. The version 1 query uses the same two values, which lets the
      /// conversion copy the byte directly.
      /// </summary>
      internal const byte RunAgainstSource = 1;

      internal const byte RunAgainstTarget = 2;

      /// <summary>
      /// RunAgainst as a direction; no value is both.
      /// </summary>
      public QueryDirection QueryDirection {
        // Example: 1 gives LeftToRight, 2 gives RightToLeft, and null or any other byte, such as
        // 3, gives Both.
        get => RunAgainst == RunAgainstSource ? QueryDirection.LeftToRight
          : RunAgainst == RunAgainstTarget ? QueryDirection.RightToLeft
          : QueryDirection.Both;
        // Setting Both stores null, which is then left out of the XML.
        set => RunAgainst = value == QueryDirection.LeftToRight ? RunAgainstSource
          : value == QueryDirection.RightToLeft ? RunAgainstTarget
          : (byte?)null;
      }
    }
  }
}
