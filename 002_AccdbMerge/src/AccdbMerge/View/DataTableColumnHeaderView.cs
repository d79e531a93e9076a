/*
 * Carries the header data for one data grid column: field name, caption, an update flag, an
 * inactive flag, a NeColumn string, two Has flags and a Visibility value for binding.
 */
namespace AccdbMerge.View
{
    using System.Windows;

    public class DataTableColumnHeaderView
    {
        private string fieldName;
        private string caption;
        private bool isUpdateFlag;
        private bool isInactiveColumn;
        private string neColumn;
        private bool hasCaption;
        private bool hasNeColumn;
        private readonly bool isLeftSide;
        private readonly bool isRightSide;

        public string FieldName { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// IsUpdateFlag, IsInactiveColumn and NeColumn have private setters, so only code inside
        /// this class can change them.
        /// </summary>
        public bool IsUpdateFlag { get; private set; }

        public bool IsInactiveColumn { get; private set; }

        public string NeColumn { get; private set; }

        public bool HasCaption { get; set; }

        public bool HasNeColumn { get; set; }

        public Visibility Visibility { get; }
    }
}
