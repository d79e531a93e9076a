/*
 * Defines a project item whose constructor sets its type to XmlSchemaCollection.
 */
namespace MssqlMerge.Data
{
    public class XmlSchemaCollection : ProjectItemBase
    {
        public XmlSchemaCollection()
        {
            ProjectItemType = ProjectItemType.XmlSchemaCollection;
        }
    }
}
