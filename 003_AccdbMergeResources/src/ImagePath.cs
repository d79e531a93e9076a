namespace AccdbMerge
{
	/// <summary>
	/// Static access to the icon paths of IconPaths.Instance.
	/// </summary>
	public static class ImagePath
	{
		public static string DiffProfile => Resources.IconPaths.Instance.DiffProfile;
	}
}
