/*
 * A qualified SQL name's text, with index pairs for its database, schema and object parts.
 */
using System;



partial class SqlScriptScanner
{
    internal class QualifiedName
    {
        internal string Text { get; set; }
        internal IndexPair Schema { get; set; }
        internal IndexPair Object { get; set; }
        internal IndexPair Database { get; set; }
    }
}
