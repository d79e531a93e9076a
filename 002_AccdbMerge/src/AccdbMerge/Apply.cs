/*
 * A bindable status holder. Setting StatusMessage raises PropertyChanged for that name, while
 * IsReady and StatusMessageColor change without notice, so bindings are not told when those two
 * change.
 */
using System.ComponentModel;

namespace AccdbMerge
{
    public class Apply : INotifyPropertyChanged
    {
        private string statusMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsReady { get; set; }

        public string StatusMessage
        {
            get { return statusMessage; }
            set { statusMessage = value; OnPropertyChanged(nameof(StatusMessage)); }
        }

        public Enumerations.MessageColor StatusMessageColor { get; set; }

        void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
