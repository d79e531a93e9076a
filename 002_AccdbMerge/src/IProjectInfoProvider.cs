/// <summary>
/// Supplies information about a project.
/// </summary>
internal interface IProjectInfoProvider
{
}
