/*
 * Reads profiles in the version 1 XML layout and turns them into DiffProfile. DiffProfile.Load
 * picks this contract when the root element carries XmlNamespaceV1, reads the file, and calls
 * ToCurrent at once, so nothing else holds on to these types. A version 1 mapping names one table
 * as a single string, and queries have no ids or batch flags. The conversion splits that string
 * into schema and name for both sides and creates fresh ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using GarmeZo;
using GarmeZo.Dal;
using MssqlMerge.Data;

namespace GarmeZo.Data {
  /// <summary>
  /// Version 1 (see <see cref="XmlNamespaceV1"/>).
  /// </summary>
  [DataContract(Name = "DiffProfile", Namespace = DiffProfileV1.XmlNamespaceV1)]
  public class DiffProfileV1 {
    internal const string XmlNamespaceV1 = "http://legacy-profiles.example/diffProfile/v1";

    [DataMember(Name = "Version", EmitDefaultValue = true)]
    public int Version { get; set; }

    [DataMember(Name = "TableMappings", EmitDefaultValue = false)]
    public List<TableMapping> TableMappings { get; set; }

    [DataMember(Name = "Queries", EmitDefaultValue = false)]
    public List<Query> Queries { get; set; }

    internal string SourcePath { get; private set; }

    /// <summary>
    /// Each mapping and query gets a new Id; there are no data slices.
    /// </summary>
    internal DiffProfile ToCurrent() {
      // Null lists stay null. Query fields are copied as they are, and ShowInBatchDD and
      // DataSlices stay at their defaults.
      return new DiffProfile {
        Version = DiffProfile.CurrentVersion,
        TableMappings = TableMappings?.Select(ToCurrent).ToList(),
        Queries = Queries?.Select(q => new DiffProfile.Query {
          Id = System.Guid.NewGuid(),
          Title = q.Title,
          Created = q.Created,
          Text = q.Text,
          Text1 = q.Text1,
          Text2 = q.Text2,
          TableMappings = q.TableMappings?.Select(ToCurrent).ToList(),
          RunAgainst = q.RunAgainst,
        }).ToList(),
      };
    }

    /// <summary>
    /// A version 1 mapping names one table, which stands for both sides.
    /// </summary>
    static DiffProfile.TableMapping ToCurrent(TableMapping m) {
      // Both sides get separate TableName objects built from the same string, so changing one side
      // later leaves the other as it was. DisplayName, ShowInBatchDD and Resultset keep their
      // defaults.
      return new DiffProfile.TableMapping {
        Id = System.Guid.NewGuid(),
        Created = m.Created,
        TableName1 = ToTableName(m.TableName),
        TableName2 = ToTableName(m.TableName),
        ColumnMappings = m.ColumnMappings?.Select(c => new DiffProfile.ColumnMapping {
          Type = c.Type, SortOrder = c.SortOrder, Name = c.Name, Name1 = c.Name1, Name2 = c.Name2,
        }).ToList(),
        OnlyKeys = m.OnlyKeys,
      };
    }

    /// <summary>
    /// Splits at the last dot. "dbo.Orders" gives schema "dbo" and name "Orders", "a.b.c" gives
    /// "a.b" and "c", and "Orders" gives a null schema.
    /// </summary>
    static DiffProfile.TableName ToTableName(string tableName) {
      if (tableName == null)
        return null;
      // With a trailing dot, as in "dbo.", the name becomes the empty string.
      var dot = tableName.LastIndexOf('.');
      return new DiffProfile.TableName {
        Schema = dot < 0 ? null : tableName.Substring(0, dot),
        Name = dot < 0 ? tableName : tableName.Substring(dot + 1),
      };
    }

    /// <summary>
    /// Contract names match those of the current types, and only the namespace tells the two
    /// versions apart.
    /// </summary>
    [DataContract(Name = "ColumnMapping", Namespace = XmlNamespaceV1)]
    public class ColumnMapping {
      [DataMember(Name = "Type", EmitDefaultValue = true)]
      public FieldMapItemType Type { get; set; }

      [DataMember(Name = "SortOrder", EmitDefaultValue = false)]
      public ListSortDirection? SortOrder { get; set; }

      [DataMember(Name = "Name", EmitDefaultValue = false)]
      public string Name { get; set; }

      [DataMember(Name = "Name1", EmitDefaultValue = false)]
      public string Name1 { get; set; }

      [DataMember(Name = "Name2", EmitDefaultValue = false)]
      public string Name2 { get; set; }
    }

    [DataContract(Name = "TableMapping", Namespace = XmlNamespaceV1)]
    public class TableMapping {
      /// <summary>
      /// One string for both sides, possibly with a schema prefix before the last dot.
      /// </summary>
      [DataMember(Name = "TableName", EmitDefaultValue = false)]
      public string TableName { get; set; }

      [DataMember(Name = "Created", EmitDefaultValue = false)]
      public System.DateTime Created { get; set; }

      [DataMember(Name = "ColumnMappings", EmitDefaultValue = false)]
      public List<ColumnMapping> ColumnMappings { get; set; }

      [DataMember(Name = "OnlyKeys", EmitDefaultValue = false)]
      public bool OnlyKeys { get; set; }
    }

    [DataContract(Name = "Query", Namespace = XmlNamespaceV1)]
    public class Query {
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

      /// <summary>
      /// Indicates what database to run query against (source or target).
      /// </summary>
      [DataMember(Name = "RunAgainst", EmitDefaultValue = false)]
      public byte? RunAgainst { get; set; }

      /// <summary>
      /// Same values as DiffProfile.Query.RunAgainstSource and RunAgainstTarget, which the
      /// conversion relies on when copying the byte.
      /// </summary>
      internal const byte RunAgainstSource = 1;

      internal const byte RunAgainstTarget = 2;
    }
  }
}
