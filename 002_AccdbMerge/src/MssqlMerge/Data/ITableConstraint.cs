/*
 * Declares the ITableConstraint interface, which has no members.
 */
namespace MssqlMerge.Data
{
    public interface ITableConstraint
    {
    }
}
