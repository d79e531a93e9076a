/*
 * Holds two values to compare, a title for the comparison, and a flag that marks the values as
 * XML.
 */
namespace AccdbMerge.ViewModel
{
    public class CompareSelectedValues
    {
        private object value1;
        private object value2;
        private string title;
        private bool isXml;

        public object Value1 { get; set; }

        public object Value2 { get; set; }

        public string Title { get; set; }

        public bool IsXml { get; set; }
    }
}
