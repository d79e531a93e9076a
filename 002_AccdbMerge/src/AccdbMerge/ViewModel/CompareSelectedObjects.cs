/*
 * Holds the two project items chosen for a comparison, as Item1 and Item2.
 */
namespace AccdbMerge.ViewModel
{
    using MssqlMerge.Data;

    public class CompareSelectedObjects
    {
        private ProjectItemBase item1;
        private ProjectItemBase item2;

        public ProjectItemBase Item1 { get; set; }

        public ProjectItemBase Item2 { get; set; }
    }
}
