/*
 * Describes a column within a table by table and schema name and a key flag. It holds column
 * details for the source side and the target side separately.
 */
using System;
using MssqlMerge.Data;

internal class TableDescriptor {
  public string tableName;
  public TableDescriptor.ColumnDescriptor sourceColumn;
  public TableDescriptor.ColumnDescriptor targetColumn;
  public string schemaName;
  public bool isKey;

  internal class ColumnDescriptor {
    private string name;

    public string Name {
      get => name;
      set => name = value;
    }

    private DataType? dataType;

    public DataType? DataType {
      get => dataType;
      set => dataType = value;
    }

    private bool isNullable;

    public bool IsNullable {
      get => isNullable;
      set => isNullable = value;
    }

    /// <summary>
    /// Turns a column value into display text. It may be null, and nothing here sets a default.
    /// </summary>
    private Func<object, string> formatter;

    public Func<object, string> Formatter {
      get => formatter;
      set => formatter = value;
    }
  }
}
