/*
 * Declares the static class XRecords in GarmeZo.Data, which holds no members.
 */
namespace GarmeZo.Data;


public static class XRecords
{
}
