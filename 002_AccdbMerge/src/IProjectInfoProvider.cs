/// <summary>
/// Declares the internal interface IProjectInfoProvider, which has no members.
/// </summary>
internal interface IProjectInfoProvider
{
}
