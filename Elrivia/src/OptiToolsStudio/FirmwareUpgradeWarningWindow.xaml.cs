using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Warns before a firmware upgrade. With the check box shown, OK is only enabled once the
    /// user ticks it. ShowDialog returns true when the user goes on.
    /// </summary>
    public partial class FirmwareUpgradeWarningWindow : Window
    {
        public FirmwareUpgradeWarningWindow(string title, string message, string checkBoxInfo, bool showCheckBox)
        {
            InitializeComponent();

            Title = title;
            MessageTextBlock.Text = message;
            CheckBoxTextBlock.Text = checkBoxInfo;
            ConfirmCheckBox.Visibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed;
            OkButton.IsEnabled = !showCheckBox;
        }

        private void ConfirmCheckBox_OnChanged(object sender, RoutedEventArgs e)
        {
            OkButton.IsEnabled = ConfirmCheckBox.IsChecked == true;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
