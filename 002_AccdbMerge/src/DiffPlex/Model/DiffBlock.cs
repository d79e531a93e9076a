namespace DiffPlex.Model
{
    /// <summary>
    /// One changed region: a run deleted from A and a run inserted into B.
    /// </summary>
    public class DiffBlock
    {
        public int DeleteStartA { get; private set; }
        public int DeleteCountA { get; private set; }
        public int InsertStartB { get; private set; }
        public int InsertCountB { get; private set; }
    }
}
