/*
 * Declares the internal class DataDiffCache in GarmeZo.Dal, which holds no members.
 */
namespace GarmeZo.Dal
{
    internal class DataDiffCache
    {
    }
}
