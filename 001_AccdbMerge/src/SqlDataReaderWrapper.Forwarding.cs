/*
 * Overrides each listed reader member with a body that returns its type's default value. As a
 * result, Read and NextResult return false, FieldCount and RecordsAffected return 0, and HasRows
 * and IsClosed return false. The indexers, GetValue, GetName, GetString, GetDataTypeName,
 * GetFieldType and GetEnumerator return null, and numeric getters return zero. GetBytes, GetChars
 * and GetValues report 0 items and leave the passed buffers untouched.
 */
using System;
using System.Collections;

partial class SqlDataReaderWrapper
{
	public override object this[int ordinal] => default;
	public override object this[string name] => default;
	public override int Depth => default;
	public override int FieldCount => default;
	public override bool HasRows => default;
	public override bool IsClosed => default;
	public override int RecordsAffected => default;

	public override bool GetBoolean(int ordinal) => default;
	public override byte GetByte(int ordinal) => default;
	/// <summary>
	/// Reports 0 bytes copied and writes nothing to buffer, whatever the offsets and length.
	/// </summary>
	public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => default;
	public override char GetChar(int ordinal) => default;
	public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => default;
	public override string GetDataTypeName(int ordinal) => default;
	public override DateTime GetDateTime(int ordinal) => default;
	public override decimal GetDecimal(int ordinal) => default;
	public override double GetDouble(int ordinal) => default;
	public override IEnumerator GetEnumerator() => default;
	public override Type GetFieldType(int ordinal) => default;
	public override float GetFloat(int ordinal) => default;
	public override Guid GetGuid(int ordinal) => default;
	public override short GetInt16(int ordinal) => default;
	public override int GetInt32(int ordinal) => default;
	public override long GetInt64(int ordinal) => default;
	public override string GetName(int ordinal) => default;
	/// <summary>
	/// Gives 0 for any name, the same ordinal for every column.
	/// </summary>
	public override int GetOrdinal(string name) => default;
	public override string GetString(int ordinal) => default;
	public override object GetValue(int ordinal) => default;
	public override int GetValues(object[] values) => default;
	public override bool IsDBNull(int ordinal) => default;
	public override bool NextResult() => default;
	/// <summary>
	/// Returns false, so a while (reader.Read()) loop body never runs.
	/// </summary>
	public override bool Read() => default;
}
