namespace AccdbMerge.View
{
    using AccdbMerge.GarmeZo.View;
    using AccdbMerge.ViewModel;
    using Microsoft.Win32;
    using MssqlMerge;
    using MssqlMerge.Controls;
    using MssqlMerge.Data;
    using MssqlMerge.Ddl;
    using MssqlMerge.Dml;
    using System.Windows;
    using System.Windows.Controls;
    using ICSharpCode.AvalonEdit.Utils;

    public partial class ProjectPanel2 : UserControl
    {
        /// <summary>
        /// Bubble routing lets a containing control such as ProjectTab handle selection changes
        /// from either side panel with one handler.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(ProjectPanel2));

        internal TextBlock headerText;
        internal PathBlock pathDisplay;
        internal TextBlock countLabel;
        internal DataGrid itemGrid;
        /// <summary>
        /// Template column that holds the per-row selection control.
        /// </summary>
        internal DataGridTemplateColumn selectionColumn;

        /// <summary>
        /// Internal, so only code in this assembly reads or sets the item count.
        /// </summary>
        internal int ItemCount { get; set; }

        public event System.Windows.RoutedEventHandler SelectionChanged;
    }
}
