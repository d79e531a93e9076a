/*
 * Sorting choices None, Ascending and Descending, numbered 0 to 2 in declaration order.
 */
namespace GarmeZo.Dal
{
    public enum CustomDataDiffSorting
    {
        None,
        Ascending,
        Descending,
    }
}
