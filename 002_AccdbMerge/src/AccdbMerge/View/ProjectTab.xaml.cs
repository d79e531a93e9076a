/*
 * Hosts a project tab and, after the XAML is loaded, exposes detailGrid through MainGrid so other
 * code in the assembly can reach that grid.
 */
namespace AccdbMerge.View
{
    using AccdbMerge.Controls;
    using AccdbMerge.ViewModel;
    using MssqlMerge.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class ProjectTab : UserControl
    {
        private DataGrid focusedGrid;

        internal DataGrid MainGrid { get; set; }

        public ProjectTab()
        {
            InitializeComponent();
            MainGrid = detailGrid;
        }
    }
}
