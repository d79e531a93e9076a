using System.ComponentModel;

namespace AccdbMerge
{
    public class Apply : INotifyPropertyChanged
    {
        private bool isReady = true;
        private string statusMessage;
        private Enumerations.MessageColor statusMessageColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsReady
        {
            get { return isReady; }
            set { isReady = value; OnPropertyChanged(nameof(IsReady)); }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set { statusMessage = value; OnPropertyChanged(nameof(StatusMessage)); }
        }

        public Enumerations.MessageColor StatusMessageColor
        {
            get { return statusMessageColor; }
            set { statusMessageColor = value; OnPropertyChanged(nameof(StatusMessageColor)); }
        }

        void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
