/// <summary>
/// The shell that hosts the view models.
/// </summary>
class MainShell
{
}
