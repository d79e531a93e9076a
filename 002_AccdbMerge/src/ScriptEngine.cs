/// <summary>
/// Holds a set of named script option flags and a private enum of exit codes: 0 is Success, 1
/// through 10 each name a distinct failure, and 255 is StopByUnknownError.
/// </summary>
internal class ScriptEngine
{
    internal class ScriptOptions
    {
        internal string OptionName { get; set; }
        internal bool IsEnabledOne { get; set; }
        internal bool IsEnabledTwo { get; set; }
        internal bool IsEnabledThree { get; set; }
        internal bool IsEnabledFour { get; set; }
    }

    private enum ScriptExitCode
    {
        Success = 0,
        InvalidLicense = 1,
        DeniedForFree = 2,
        InvalidArgs = 3,
        ParseErrors = 4,
        LogInitFailure = 5,
        StopByScript = 6,
        StatementNotSupported = 7,
        InvalidObject = 8,
        EulaNotAccepted = 9,
        DenyScriptRun = 10,
        StopByUnknownError = 255,
    }
}
