/// <summary>
/// Shared constants: id defaults with -1 as the invalid short id, limits on identifier and preview
/// length, texts shown for not applicable, unsupported and NULL values, the source and target id
/// column names, and the default app id.
/// </summary>
class CommonConstants
{
	internal const short DefaultShortId = 0;
	internal const short InvalidShortId = -1;
	internal const int DefaultIntId = 0;
	internal const string KeyPrefix = "qct";
	internal static string DefaultCaption;
	internal static string DefaultFooter;
	internal static string[] ReservedNames;
	internal const int MaxIdentifierLength = 16;
	internal const int MaxPreviewLength = 100;
	public const string NotApplicable = "N/A";
	public const string NotSupported = "Not supported";
	public const string NullText = "NULL";
	internal const string SourceIdColumn = "SourceID";
	internal const string TargetIdColumn = "TargetID";
	public const GarmeZo.Updates.AppId DefaultAppId = GarmeZo.Updates.AppId.mssql;
}
