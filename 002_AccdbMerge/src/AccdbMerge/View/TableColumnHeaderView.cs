/*
 * Carries the header data for one table column: field name, caption, update and deleted flags, and
 * a Visibility value for binding; only this class can change IsUpdateFlag and IsDeletedColumn.
 */
namespace AccdbMerge.View
{
    using System.Windows;

    public class TableColumnHeaderView
    {
        private string fieldName;
        private string caption;
        private bool isUpdateFlag;
        private bool isDeletedColumn;
        private bool isLeftSide;
        private bool isRightSide;

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public bool IsUpdateFlag { get; private set; }

        public bool IsDeletedColumn { get; private set; }

        public Visibility Visibility { get; }
    }
}
