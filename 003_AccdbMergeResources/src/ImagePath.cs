namespace AccdbMerge
{
	public static class ImagePath
	{
		public static string DiffProfile => Resources.IconPaths.Instance.DiffProfile;
	}
}
