/*
 * Common base of MergeInfoCache and MergeResultCache. It holds the string encoding, file path and
 * fixed table name, plus record and byte counters readable within the assembly.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace GarmeZo.LocalCache;


public class LocalCacheBase
{
    protected Encoding _stringEncoding;
    protected string _filePath;
    protected const string TableName = "Data";
    private long _recordCount;
    private long _byteCount;

    private static Regex _regex;

    internal long RecordCount { get; private set; }
    internal long ByteCount { get; private set; }
}
