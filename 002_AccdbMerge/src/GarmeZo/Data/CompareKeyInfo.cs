/*
 * Holds a list of key column names and a case-sensitivity flag, both settable only within this
 * class.
 */
using System.Collections.Generic;

namespace GarmeZo.Data;


public class CompareKeyInfo
{
    private List<string> _keyColumns;
    private bool _isCaseSensitive;

    internal List<string> KeyColumns
    {
        get;
        private set;
    }

    internal bool IsCaseSensitive
    {
        get;
        private set;
    }
}
