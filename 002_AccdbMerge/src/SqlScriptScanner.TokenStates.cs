/*
 * Enumerations for the scanner's token states and character classes, plus a static dictionary that
 * maps a scan cursor, holding a mode and a character class, to a token state.
 */
using System.Collections.Generic;




partial class SqlScriptScanner
{
    private enum TokenState
    {
        None,
        BlockCommentStartAttempt,
        BlockComment,
        BlockCommentEndAttempt,
        InlineCommentStartAttempt,
        InlineComment,
        Term,
        DqTerm,
        DqTermEndAttempt,
        SbTerm,
        SbTermEndAttempt,
        Dot,
        /// <summary>
        /// The final state, shared by a normal stop and an error.
        /// </summary>
        StopOrError
    }
    private static Dictionary<ScanCursor, TokenState> dqStateTransitions;

    private class ScanCursor
    {
        public TokenState Mode;
        private CharClass charClass;
    }

    private enum CharClass
    {
        Ws,
        Slash,
        Star,
        Minus,
        NewLine,
        DoubleQuote,
        SquareBracketOpen,
        SquareBracketClose,
        Dot,
        OpenParenthesis,
        Other
    }
}
