namespace DiffPlex.DiffBuilder.Model
{
    /// <summary>
    /// Old and new panes used to render the two texts next to each other.
    /// </summary>
    public class SideBySideDiffModel
    {
        public DiffPaneModel OldText { get; private set; }
        public DiffPaneModel NewText { get; private set; }
    }
}
