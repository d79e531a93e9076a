/// <summary>
/// An IProjectInfoProvider holding one private settings text.
/// </summary>
internal class SqlObjectSettings : IProjectInfoProvider
{
    private string settingsText;
}
