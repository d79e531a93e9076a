/// <summary>
/// Declares the internal interface IDisposableView, which has no members.
/// </summary>
internal interface IDisposableView
{
}
