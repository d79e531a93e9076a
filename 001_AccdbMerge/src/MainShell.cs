/// <summary>
/// An internal class with no members, so it holds no state or behaviour.
/// </summary>
class MainShell
{
}
