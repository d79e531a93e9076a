/*
 * Declares the enum PageType in GarmeZo.Dal, which lists no named values.
 */
namespace GarmeZo.Dal
{
    public enum PageType
    {
    }
}
