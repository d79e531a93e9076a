using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class OpenProtectedWindow : Window
    {
        /// <summary>
        /// Saved pair of recent connections whose left and right settings fill this window.
        /// </summary>
        private Common.Settings.RecentPair recentPair;

        internal StackPanel root;
        internal CheckBox optionCheckBox;
        internal Grid settingsGrid;
        internal CheckBox firstOptionCheckBox;
        internal CheckBox secondOptionCheckBox;
        internal CheckBox thirdOptionCheckBox;
        internal ComboBox leftTypeComboBox;
        internal ComboBox rightTypeComboBox;
        /// <summary>
        /// Each side has its own pair of radio buttons, so the left and right choices are
        /// independent.
        /// </summary>
        internal RadioButton leftFirstRadio;
        internal RadioButton leftSecondRadio;
        internal RadioButton rightFirstRadio;
        internal RadioButton rightSecondRadio;
        internal TextBox leftUserBox;
        internal TextBox rightUserBox;
        /// <summary>
        /// Password boxes whose text can be shown; left and right are kept separate.
        /// </summary>
        internal View.PasswordVisibleBox leftPasswordBox;
        internal View.PasswordVisibleBox rightPasswordBox;
        internal ComboBox leftListComboBox;
        internal ComboBox rightListComboBox;
        internal Hyperlink leftLink;
        internal TextBlock leftText;
        internal Hyperlink rightLink;
        internal TextBlock rightText;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;
        internal Grid extraGrid;
        internal CheckBox extraCheckBox;
        internal Hyperlink thirdLink;
        internal Hyperlink fourthLink;
        internal Hyperlink fifthLink;
        internal Hyperlink sixthLink;
        internal Hyperlink seventhLink;
        internal Hyperlink eighthLink;
    }
}
