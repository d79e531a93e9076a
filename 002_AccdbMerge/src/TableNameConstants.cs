/// <summary>
/// Names for tables that come in left and right pairs. Constants ending in 1 are the left side and
/// those ending in 2 the right, for example TableTriggers1 and TableTriggers2. NE is the not-equal
/// marker. Static fields hold each side's table, schema, file path and label, plus an array of
/// excluded names.
/// </summary>
internal class TableNameConstants
{
    internal const string NotEqualMarker = "NE";
    internal const string TableTriggersLeft = "TableTriggers1";
    internal const string TableTriggersRight = "TableTriggers2";
    internal const string TableUniqueLeft = "TableUCs1";
    internal const string TableUniqueRight = "TableUCs2";
    internal const string TableDefaultsLeft = "TableDefaults1";
    internal const string TableDefaultsRight = "TableDefaults2";
    internal const string TableChecksLeft = "TableChecks1";
    internal const string TableChecksRight = "TableChecks2";
    internal const string IndexesLeft = "Indexes1";
    internal const string IndexesRight = "Indexes2";
    internal static string LeftTableName;
    internal static string RightTableName;
    internal static string LeftSchemaName;
    internal static string RightSchemaName;
    internal static string LeftFilePath;
    internal static string RightFilePath;
    internal static string LeftLabel;
    internal static string RightLabel;
    internal static string[] ExcludedNames;
}
