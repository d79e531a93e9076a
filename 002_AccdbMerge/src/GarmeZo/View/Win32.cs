/*
 * Declares the static class Win32 in GarmeZo.View, which holds no members.
 */
namespace GarmeZo.View
{
    public static class Win32
    {
    }
}
