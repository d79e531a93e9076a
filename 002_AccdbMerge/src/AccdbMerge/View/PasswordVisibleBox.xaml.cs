/*
 * Edits one password in two inputs, a masked PasswordBox and a plain TextBox, and shows only one
 * of them depending on IsPasswordVisible. Each input's change event writes its text into the
 * Password dependency property. OnPropertyChanged then copies a new Password into whichever input
 * still differs, so both inputs hold the same text whichever one is visible.
 */
namespace AccdbMerge.View
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PasswordVisibleBox : UserControl
    {
        public static readonly DependencyProperty PasswordProperty =
            System.Windows.DependencyProperty.Register("Password", typeof(string), typeof(PasswordVisibleBox));

        public static readonly DependencyProperty IsPasswordVisibleProperty =
            System.Windows.DependencyProperty.Register("IsPasswordVisible", typeof(bool), typeof(PasswordVisibleBox));

        public string Password { get => (string)GetValue(PasswordProperty); set => SetValue(PasswordProperty, value); }

        public bool IsPasswordVisible { get => (bool)GetValue(IsPasswordVisibleProperty);
            set => SetValue(IsPasswordVisibleProperty, value); }

        public PasswordVisibleBox()
        {
            InitializeComponent();
            passwordInput.PasswordChanged += (s, e) => Password = passwordInput.Password;
            plainTextInput.TextChanged += (s, e) => Password = plainTextInput.Text;
            // Applies the starting visibility here, because OnPropertyChanged is not raised for a
            // property that keeps its default value of false.
            ShowInput();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // OnPropertyChanged may run before InitializeComponent has assigned the named inputs,
            // so it does nothing until passwordInput exists.
            if (passwordInput == null)
                return;
            if (e.Property == PasswordProperty)
            {
                // A null Password is treated as empty, so neither input is ever given null.
                var password = (string)e.NewValue ?? string.Empty;
                // The inequality checks end the round trip: typing raises PasswordChanged, which
                // sets Password and comes back here, but the value now matches and nothing is
                // assigned again.
                if (passwordInput.Password != password)
                    passwordInput.Password = password;
                if (plainTextInput.Text != password)
                    plainTextInput.Text = password;
            }
            else if (e.Property == IsPasswordVisibleProperty)
                ShowInput();
        }

        void ShowInput()
        {
            passwordInput.Visibility = IsPasswordVisible ? Visibility.Collapsed : Visibility.Visible;
            plainTextInput.Visibility = IsPasswordVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
