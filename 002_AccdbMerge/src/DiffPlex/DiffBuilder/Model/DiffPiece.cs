using System;
using System.Collections.Generic;

namespace DiffPlex.DiffBuilder.Model
{
    public class DiffPiece
    {
        public ChangeType Type { get; set; }
        /// <summary>
        /// Nullable, because padding lines with no counterpart on this side carry no position.
        /// </summary>
        public int? Position { get; set; }
        public string Text { get; set; }
        public List<DiffPiece> SubPieces { get; set; }
    }
}
