namespace GarmeZo.Data;


/// <summary>
/// Anything that is known by a name, such as a project item or a record set.
/// </summary>
public interface IName
{
    string Name { get; }
}
