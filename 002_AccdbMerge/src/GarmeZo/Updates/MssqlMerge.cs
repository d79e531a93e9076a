/*
 * Declares the static class MssqlMerge in GarmeZo.Updates, which holds no members.
 */
namespace GarmeZo.Updates;


public static class MssqlMerge
{
}
