/*
 * Holds the state of a quick filter bar: its text, whether it is shown, and two commands. The
 * filtering itself is the filterApply delegate the consumer passes in, which reads FilterText.
 * CmdFilter runs that delegate. CmdShowHide toggles the bar and, when hiding it, clears the text
 * and runs the filter again so every row returns. The optional canShowOrHide delegate gates the
 * toggle, and without one the toggle is always enabled.
 */
using System;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    public class QuickFilter : ViewModelBase
    {
        IQuickFilterConsumer consumer;
        RelayCommand cmdFilter;
        RelayCommand cmdShowHide;
        string filterText;
        bool isFilterTextFocused;
        bool isVisible;

        public QuickFilter(IQuickFilterConsumer consumer, Action filterApply, Func<CanExecuteWithReason> canShowOrHide)
        {
            this.consumer = consumer;
            cmdFilter = new RelayCommand(p => filterApply());
            cmdShowHide = new RelayCommand(
                p =>
                {
                    IsVisible = !IsVisible;
                    if (!IsVisible)
                    {
                        // A hidden bar filters nothing, so the rows come back.
                        FilterText = null;
                        filterApply();
                    }
                },
                p => canShowOrHide == null || canShowOrHide().CanExecute);
        }

        public string FilterText { get => filterText; set => Set(ref filterText, value); }
        public bool IsFilterTextFocused { get; set; }
        public bool IsVisible { get => isVisible; set => Set(ref isVisible, value); }

        public ICommand CmdFilter => cmdFilter;
        public ICommand CmdShowHide => cmdShowHide;
    }
}
