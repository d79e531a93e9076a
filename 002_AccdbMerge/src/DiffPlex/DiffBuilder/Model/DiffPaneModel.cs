using System.Collections.Generic;

namespace DiffPlex.DiffBuilder.Model
{
    /// <summary>
    /// One side of a side-by-side view, as an ordered list of lines.
    /// </summary>
    public class DiffPaneModel
    {
        public List<DiffPiece> Lines { get; private set; }
    }
}
