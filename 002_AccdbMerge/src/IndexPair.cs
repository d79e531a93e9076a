/// <summary>
/// A range of character positions in a script text: where a part starts and where it ends.
/// </summary>
public class IndexPair
{
}
