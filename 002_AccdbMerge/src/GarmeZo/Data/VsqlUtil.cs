/*
 * Declares the static class VsqlUtil in GarmeZo.Data, which holds no members.
 */
namespace GarmeZo.Data;


public static class VsqlUtil
{
}
