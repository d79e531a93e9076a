using AccdbMerge.Common;
using GarmeZo.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Updates;
using static GarmeZo.Updates.LicenseResponse;

namespace AccdbMerge
{
	public class LicenseWindow : Window , IDialogWindow
	{
		ILicenseSource licenseSource;
		string licenseKey;
		/// <summary>
		/// Holds false until the dialog gives a result; typed as object so it can carry other
		/// results.
		/// </summary>
		object result = false;
		/// <summary>
		/// Guards against handling close more than once.
		/// </summary>
		bool isClosing;

		internal StackPanel OptionsPanel;
		internal RadioButton OptionOneRadio;
		internal RadioButton OptionTwoRadio;
		internal RadioButton OptionThreeRadio;
		internal TextBox KeyTextBox;
		internal CheckBox AgreeCheckBox;
		internal Hyperlink BuyLink;
		internal Hyperlink ActivateLink;
		internal DockPanel ButtonPanel;
		internal Hyperlink CloseLink;
		internal TextBox EmailTextBox;
		internal Hyperlink SubmitLink;
	}
}
