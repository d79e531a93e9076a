/// <summary>
/// Start index, length and text of one token; the setters are private, so only code inside this
/// class can set them.
/// </summary>
internal class TokenInfo
{
    private int _startIndex;
    private int _length;
    private string _value;

    internal int StartIndex
    {
        get { return _startIndex; }
        private set { _startIndex = value; }
    }

    internal int Length
    {
        get { return _length; }
        private set { _length = value; }
    }

    internal string Value
    {
        get { return _value; }
        private set { _value = value; }
    }
}
