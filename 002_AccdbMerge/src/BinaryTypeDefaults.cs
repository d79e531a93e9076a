/// <summary>
/// Holds the default binary type, varbinary, and a static CLR type field.
/// </summary>
internal static class BinaryTypeDefaults
{
    internal const MssqlMerge.Data.DataType DefaultBinaryType = MssqlMerge.Data.DataType.varbinary;
    internal static System.Type DefaultClrType;
}
