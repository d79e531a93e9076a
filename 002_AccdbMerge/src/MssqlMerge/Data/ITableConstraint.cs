namespace MssqlMerge.Data
{
    /// <summary>
    /// A constraint that belongs to a table: primary key, unique, check, default or foreign key.
    /// </summary>
    public interface ITableConstraint
    {
    }
}
