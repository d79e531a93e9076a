/*
 * Script output state behind IProjectActions: merge options, a text buffer, position and line
 * counters, start and finish flags, and the last line.
 */
using System.Text;

internal partial class ScriptWriter : IProjectActions
{
    private MergeModel.MergeSettings _options;
    private bool _started;
    private StringBuilder _builder;
    private int _position;
    private int _lineCount;
    private bool _finished;
    private string _lastLine;

    /// <summary>
    /// Get-only auto properties: each reads false unless assigned in a constructor of this class.
    /// </summary>
    internal bool HasOutput { get; }

    internal bool HasChanges { get; }

    internal bool IsComplete { get; }

    public void LoadAll(bool reload = false) { }

    public void Load(string name, bool force = false) { }

    public void Remove(string name) { }

    public void Save() { }

    public void Close() { }

    public void Reset() { }
}
