namespace GarmeZo.Dal
{
    /// <summary>
    /// Data access helpers the main window model imports.
    /// </summary>
    public static class DalBase
    {
    }
}
