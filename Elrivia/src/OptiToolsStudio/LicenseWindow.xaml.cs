using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Shows the user agreement and asks the user to accept it.
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow(string licenseAgreement)
        {
            InitializeComponent();

            AgreementTextBox.Text = licenseAgreement;
        }

        /// <summary>
        /// 0 when the user agreed, 1 when the user declined (close the application), 2 when the
        /// window was closed without an answer (close the application only at start-up).
        /// </summary>
        public int LicenseDialogResult { get; private set; } = 2;

        private void AgreeButton_OnClick(object sender, RoutedEventArgs e)
        {
            LicenseDialogResult = 0;
            Close();
        }

        private void DisagreeButton_OnClick(object sender, RoutedEventArgs e)
        {
            LicenseDialogResult = 1;
            Close();
        }
    }
}
