/*
 * Declares the static class DalBase in GarmeZo.Dal, which holds no members.
 */
namespace GarmeZo.Dal
{
    public static class DalBase
    {
    }
}
