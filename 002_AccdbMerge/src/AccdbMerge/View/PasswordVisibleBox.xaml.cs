namespace AccdbMerge.View
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PasswordVisibleBox : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind Password; the CLR wrapper below is
        /// only the code-side accessor.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            System.Windows.DependencyProperty.Register("Password", typeof(string), typeof(PasswordVisibleBox));

        public static readonly DependencyProperty IsPasswordVisibleProperty =
            System.Windows.DependencyProperty.Register("IsPasswordVisible", typeof(bool), typeof(PasswordVisibleBox));

        /// <summary>
        /// The PasswordBox and the plain TextBox both show the same password; IsPasswordVisible
        /// selects which one is in use.
        /// </summary>
        internal PasswordBox passwordInput;
        internal TextBox plainTextInput;

        public string Password { get; set; }

        public bool IsPasswordVisible { get; set; }
    }
}
