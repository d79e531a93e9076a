/// <summary>
/// Reports a line, a column and a text position to its implementer.
/// </summary>
internal interface IRangeReporter
{
    void ReportPosition(int line, int column, string text);
}
