/// <summary>
/// Default SQL type for binary data and a shared CLR type field.
/// </summary>
static class DataTypeDefaults
{
	internal const MssqlMerge.Data.DataType BinaryDataType = MssqlMerge.Data.DataType.varbinary;
	internal static System.Type ClrType;
}
