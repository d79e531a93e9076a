using System.ComponentModel;
using System.Windows;
using ICSharpCode.AvalonEdit;

namespace AccdbMerge.View
{
    public class BindableAvalonEditor : TextEditor, INotifyPropertyChanged
    {
        /// <summary>
        /// Bindable Text property that binds two-way by default, so a binding needs no Mode
        /// setting.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BindableAvalonEditor),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Hides TextEditor.Text; only this property raises change notifications.
        /// </summary>
        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
        }
    }
}
