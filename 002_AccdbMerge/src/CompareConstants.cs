/// <summary>
/// Holds the sheet names for columns, constraints, indexes, triggers and change tracking as string
/// constants.
/// </summary>
internal class CompareConstants
{
    internal const string ColumnsSheetName = "Columns";
    internal const string ConstraintsSheetName = "Constraints";
    internal const string IndexesSheetName = "Indexes";
    internal const string TriggersSheetName = "Triggers";
    internal const string CtSheetName = "ChangeTracking";
}
