using System.Collections.Generic;
using GarmeZo.Updates;

namespace GarmeZo.Data;


/// <summary>
/// A table as the ID-remap merge sees it.
/// </summary>
public interface IFkTable
{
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

    IFkTable IdParent { get; }

    List<IFkTable> ChildTables { get; }

    /// <summary>
    /// Null when the table has no primary key.
    /// </summary>
    List<string> PrimaryKeyFields { get; }
}
