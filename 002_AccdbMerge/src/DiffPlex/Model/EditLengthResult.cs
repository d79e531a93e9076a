namespace DiffPlex.Model
{
    /// <summary>
    /// Edit length plus the start and end coordinates in both sequences.
    /// </summary>
    public class EditLengthResult
    {
        public int EditLength { get; set; }
        public int StartX { get; set; }
        public int EndX { get; set; }
        public int StartY { get; set; }
        public int EndY { get; set; }
        public Edit LastEdit { get; set; }
    }
}
