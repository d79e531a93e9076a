/*
 * Shows one side's ProjectPanel: a Left or Right header, the file path, a count of object
 * categories and a grid of those counts. The view follows its DataContext, moving the
 * PropertyChanged subscription from the old panel to the new one and redrawing on every change. A
 * selection change in the inner grid is raised again as this control's own bubbling
 * SelectionChanged routed event and as a plain CLR event of the same name.
 */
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

    public partial class ProjectPanelView : UserControl
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(ProjectPanelView));

        public ProjectPanelView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // Detaching from the replaced panel stops it from redrawing this view with another
                // panel's data.
                if (e.OldValue is ProjectPanel oldPanel)
                    oldPanel.PropertyChanged -= OnPanelChanged;
                if (e.NewValue is ProjectPanel newPanel)
                    newPanel.PropertyChanged += OnPanelChanged;
                ShowPanel();
            };
            itemGrid.SelectionChanged += (s, e) =>
            {
                // Marks the DataGrid's own event handled so ancestors see only the event raised
                // below, whose source is this control.
                e.Handled = true;
                var args = new RoutedEventArgs(SelectionChangedEvent, this);
                RaiseEvent(args);
                SelectionChanged?.Invoke(this, args);
            };
        }

        internal int ItemCount { get; set; }

        public event System.Windows.RoutedEventHandler SelectionChanged;

        void OnPanelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change redraws everything, whichever property it names.
            ShowPanel();
        }

        /// <summary>PathBlock shows only what is assigned to Path.</summary>
        void ShowPanel()
        {
            var panel = DataContext as ProjectPanel;
            // With no ProjectPanel in the DataContext every field is cleared; otherwise IsRight
            // picks the header text.
            headerText.Text = panel == null ? null : panel.IsRight ? "Right" : "Left";
            pathDisplay.Path = panel?.FileName;
            ItemCount = panel?.Counts?.Count ?? 0;
            // A count of zero leaves the label empty; three categories give "3 object categories".
            countLabel.Text = ItemCount == 0 ? null : ItemCount + " object categories";
            itemGrid.ItemsSource = panel?.Counts;
        }
    }
}
