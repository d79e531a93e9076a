using AccdbMerge.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Updates;

namespace AccdbMerge
{
	public class LicenseInfo : Window, IDialogWindow
	{
		readonly ILicenseSource licenseSource;

		internal Grid RootGrid;
		internal TextBlock TitleText;
		internal CheckBox AcceptCheckBox;
		internal TextBlock ProductText;
		internal TextBlock KeyLabel;
		internal TextBlock KeyValueText;
		internal TextBox KeyTextBox;
		internal Hyperlink BuyLink;
		internal TextBlock ExpiryText;
		internal Hyperlink RenewLink;
		internal TextBlock UsageText;
		internal Hyperlink ActivateLink;
		internal Hyperlink CloseLink;
	}
}
