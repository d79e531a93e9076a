/*
 * Core scanner state: a stage from Start through Create, ObjType, ObjName, Dot and On, four index
 * pairs, an error flag, the position and a look-ahead limit of nine.
 */
using MssqlMerge.Data;

partial class SqlScriptScanner
{
    private enum ScanState
    {
        Start,
        Create,
        ObjType,
        ObjName,
        Dot,
        On,
    }

    private IndexPair scanner1;
    private IndexPair scanner2;
    private IndexPair scanner3;
    private IndexPair scanner4;

    private ScanState termLexerState;
    private bool isError;
    private int position;
    private const int LookAheadLimit = 9;
}
