/// <summary>
/// Exposes a group of IProjectActions sources together with a separate primary source.
/// </summary>
internal class ProgressSourceGroup
{
	private IProjectActions[] sources;

	private IProjectActions primarySource;

	private object syncRoot;

	internal IProjectActions[] Sources { get; private set; }

	internal IProjectActions PrimarySource => primarySource;
}
