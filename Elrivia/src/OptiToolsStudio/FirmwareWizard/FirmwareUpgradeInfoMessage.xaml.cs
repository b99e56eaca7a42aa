using System.Windows;

namespace Elrivia.OptiToolsStudio.FirmwareWizard
{
    /// <summary>
    /// Offers a firmware upgrade with its release notes. ShowDialog returns true when the user
    /// accepts.
    /// </summary>
    public partial class FirmwareUpgradeInfoMessage : Window
    {
        public FirmwareUpgradeInfoMessage(string text1, string text2, string releaseNotes)
        {
            InitializeComponent();

            Text1TextBlock.Text = text1;
            Text2TextBlock.Text = text2;
            ReleaseNotesTextBox.Text = releaseNotes;
        }

        private void YesButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
