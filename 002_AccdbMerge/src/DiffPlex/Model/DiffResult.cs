using System.Collections.Generic;

namespace DiffPlex.Model
{
    /// <summary>
    /// The pieces of both texts, plus the blocks where they differ.
    /// </summary>
    public class DiffResult
    {
        public string[] PiecesOld { get; private set; }
        public string[] PiecesNew { get; private set; }
        public IList<DiffBlock> DiffBlocks { get; private set; }
    }
}
