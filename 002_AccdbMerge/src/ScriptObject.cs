/*
 * A named script object with its text, a prefix and a list of sections, each a keyword, a body and
 * a terminator.
 */
using System.Collections.Generic;

internal class ScriptObject
{
    private string text;
    private string prefix;
    internal List<ScriptSection> sections;

    internal string Name { get; private set; }

    internal class ScriptSection
    {
        internal string Keyword { get; set; }
        internal string Body { get; set; }
        internal string Terminator { get; set; }
    }
}
