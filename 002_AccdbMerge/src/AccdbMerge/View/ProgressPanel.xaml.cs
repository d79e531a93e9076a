/*
 * Hosts a list of progress items, attaches a GarmeZo AutoScrollHandler to itemList when it is
 * built, and exposes IsDdChild as a plain settable flag.
 */
namespace AccdbMerge.View
{
    using AccdbMerge.ViewModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class ProgressPanel : UserControl
    {
        private bool isDdChild;

        public ProgressPanel()
        {
            InitializeComponent();
            new global::GarmeZo.Utils.AutoScrollHandler(itemList);
        }

        public bool IsDdChild { get; set; }
    }
}
