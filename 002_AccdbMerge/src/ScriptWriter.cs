using System.Text;

internal partial class ScriptWriter : IProjectActions
{
    private MergeModel.MergeOptions2 _options;
    /// <summary>
    /// _started and _finished bracket the output; text written after finishing would follow the end
    /// marker.
    /// </summary>
    private bool _started;
    private StringBuilder _builder;
    private int _position;
    private int _lineCount;
    private bool _finished;
    private string _lastLine;

    internal bool HasOutput { get; }

    internal bool HasChanges { get; }

    internal bool IsComplete { get; }

    public void LoadAll(bool reload = false)
    {
        if (reload)
            Reset();
        if (_builder == null)
            _builder = new StringBuilder();
        _started = true;
        _finished = false;
    }

    public void Load(string name, bool force = false)
    {
        if (_builder == null)
            _builder = new StringBuilder();
        _position = _builder.Length;
        _builder.AppendLine(name);
        _lineCount++;
        _lastLine = name;
    }

    /// <summary>
    /// Takes back the last line written, when it is the named one.
    /// </summary>
    public void Remove(string name)
    {
        if (_builder == null || _lastLine != name)
            return;
        _builder.Length = _position;
        _lineCount--;
        _lastLine = null;
    }

    public void Save()
    {
        GarmeZo.Common.Log.Write.Line(GarmeZo.Common.Log.Level.I, _builder?.ToString());
    }

    public void Close()
    {
        _finished = true;
    }

    public void Reset()
    {
        _builder?.Clear();
        _position = 0;
        _lineCount = 0;
        _lastLine = null;
        _started = false;
        _finished = false;
    }
}
