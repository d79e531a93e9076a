/// <summary>
/// A view of project data that its holder releases when done.
/// </summary>
internal interface IDisposableView
{
}
