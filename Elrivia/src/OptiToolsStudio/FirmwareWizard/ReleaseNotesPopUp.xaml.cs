using System.Windows;

namespace Elrivia.OptiToolsStudio.FirmwareWizard
{
    /// <summary>
    /// Shows firmware release notes beside the main window.
    /// </summary>
    public partial class ReleaseNotesPopUp : Window
    {
        public ReleaseNotesPopUp(string releaseNotes)
        {
            InitializeComponent();

            ReleaseNotesTextBox.Text = releaseNotes;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
