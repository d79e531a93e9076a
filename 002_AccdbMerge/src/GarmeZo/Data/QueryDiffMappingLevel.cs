namespace GarmeZo.Data;


/// <summary>
/// How far a key-field mapping of a query diff reaches: nowhere yet, one result set, or every
/// result set of the query.
/// </summary>
public enum QueryDiffMappingLevel
{
    None,
    Resultset,
    Query,
}
