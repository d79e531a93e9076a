/*
 * A contract for any type that exposes a read-only Name string.
 */
namespace GarmeZo.Data;


public interface IName
{
    string Name { get; }
}
