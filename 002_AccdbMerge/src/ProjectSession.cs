/*
 * Holds one session's state: a readiness flag, a disposable tree view, and the open info for the
 * left and right sides, all settable only within the class. It also keeps a 31-second regex
 * timeout constant. Dispose has an empty body.
 */
using System;
using System.Text.RegularExpressions;
using MssqlMerge.Data;

internal partial class ProjectSession : IDisposable
{
    private bool _disposed;
    private IDisposableView _tree;
    private ProjectOpenInfo _leftOpenInfo;
    private ProjectOpenInfo _rightOpenInfo;
    private bool _isReady;

    private static Regex _regexParentheses;

    private const int RegexTimeOutSeconds = 31;

    internal bool IsReady { get; private set; }
    internal IDisposableView Tree { get; private set; }
    internal ProjectOpenInfo LeftOpenInfo { get; private set; }
    internal ProjectOpenInfo RightOpenInfo { get; private set; }

    public void Dispose() { }
}
