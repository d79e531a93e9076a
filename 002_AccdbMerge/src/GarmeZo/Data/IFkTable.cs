using System.Collections.Generic;
using GarmeZo.Updates;

namespace GarmeZo.Data;


/// <summary>
/// A table as the ID-remap merge sees it: its name, primary key and the tables linked to it by
/// foreign keys.
/// </summary>
public interface IFkTable
{
    /// <summary>
    /// The database system the table belongs to.
    /// </summary>
    AppId Dbms { get; }

    /// <summary>
    /// Schema-qualified name.
    /// </summary>
    string Name { get; }

    string BracketName { get; }

    /// <summary>
    /// Null when the table reports no dependency level.
    /// </summary>
    int? DependencyLevel { get; }

    /// <summary>
    /// The parent table whose IDs this table's IDs follow, or null.
    /// </summary>
    IFkTable IdParent { get; }

    List<IFkTable> ChildTables { get; }

    /// <summary>
    /// Null when the table has no primary key.
    /// </summary>
    List<string> PrimaryKeyFields { get; }
}
