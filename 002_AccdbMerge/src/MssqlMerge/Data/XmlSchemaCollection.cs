namespace MssqlMerge.Data
{
    /// <summary>
    /// An XML schema collection of the database; typed xml columns refer to one.
    /// </summary>
    public class XmlSchemaCollection : ProjectItemBase
    {
        public XmlSchemaCollection()
        {
            ProjectItemType = ProjectItemType.XmlSchemaCollection;
        }
    }
}
