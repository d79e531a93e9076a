// Stand-in for the update server, which cannot be reached from here: it knows of no newer version.
namespace GarmeZo.Updates
{
	public static class UpdateServer
	{
		/// <summary>
		/// The newest version of the product when it is newer than currentVersion, with its
		/// release date, what's new and the links; false when there is none.
		/// </summary>
		public static bool TryGetNewerVersion(string product, string currentVersion, out string version,
			out string releaseDate, out string whatsNew, out string downloadLink, out string whatsNewLink)
		{
			version = releaseDate = whatsNew = downloadLink = whatsNewLink = null;
			return false;
		}
	}
}
