using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Text filter bar handed to an IQuickFilterConsumer, with commands to filter and to show or
    /// hide the bar.
    /// </summary>
    public class QuickFilter : ViewModelBase
    {
        IQuickFilterConsumer consumer;
        RelayCommand cmdFilter;
        RelayCommand cmdShowHide;
        string filterText;
        bool isFilterTextFocused;
        bool isVisible;

        public string FilterText { get; set; }
        public bool IsFilterTextFocused { get; set; }
        public bool IsVisible { get; set; }

        public ICommand CmdFilter => cmdFilter;
        public ICommand CmdShowHide => cmdShowHide;
    }
}
