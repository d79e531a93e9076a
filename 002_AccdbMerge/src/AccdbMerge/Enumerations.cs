namespace AccdbMerge
{
    /// <summary>
    /// Enumerations shared by the view models.
    /// </summary>
    public static class Enumerations
    {
        /// <summary>
        /// How a status message is coloured: as a success or as a failure.
        /// </summary>
        public enum MessageColor
        {
            Success,
            Fail,
        }
    }
}
