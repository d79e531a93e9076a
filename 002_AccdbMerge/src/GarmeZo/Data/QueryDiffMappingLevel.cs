/*
 * Three mapping levels, None, Resultset and Query, numbered 0 to 2 in order.
 */
namespace GarmeZo.Data;


public enum QueryDiffMappingLevel
{
    None,
    Resultset,
    Query,
}
