namespace DiffPlex.Model
{
    /// <summary>
    /// Per-piece data for one input; Modifications flags which pieces changed.
    /// </summary>
    public class ModificationData
    {
        public int[] HashedPieces { get; set; }
        public string RawData { get; private set; }
        public bool[] Modifications { get; set; }
        public string[] Pieces { get; set; }
    }
}
