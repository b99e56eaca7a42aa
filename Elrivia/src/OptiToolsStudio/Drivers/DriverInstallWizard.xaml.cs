/*
 * Runs the BLE driver install when the user presses Install and puts a message for the returned
 * install status in the result text block.
 */
using System.Windows;
using Elrivia.OptiToolsStudio.Resources.StringResources;

namespace Elrivia.OptiToolsStudio.Drivers
{
    /// <summary>
    /// Lets the user install the BLE dongle driver and shows the result.
    /// </summary>
    public partial class DriverInstallWizard : Window
    {
        public DriverInstallWizard()
        {
            InitializeComponent();
        }

        private void InstallButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Install_BLE is called directly from the click and its status is used at once, so the
            // window waits until the install returns; a new installer object is made for every
            // press.
            switch (new DriverInstallWizardCs().Install_BLE())
            {
                case DriverInstallStatus.Installed:
                    // The success and fallback texts are fixed English strings, while the three
                    // error texts come from the string resources.
                    ResultTextBlock.Text = "The driver is installed.";
                    break;
                case DriverInstallStatus.MissingFile:
                    ResultTextBlock.Text = Strings.DriverInstallWizardText_Error_missingFiles;
                    break;
                case DriverInstallStatus.NoPermission:
                    ResultTextBlock.Text = Strings.DriverInstallWizardText_Error_NoPermission;
                    break;
                case DriverInstallStatus.UnknownError:
                    ResultTextBlock.Text = Strings.DriverInstallWizardText_Error_UnknownError;
                    break;
                default:
                    // Any status not named above, including values added to the enumeration later,
                    // gets this fallback text.
                    ResultTextBlock.Text = "The driver was not installed.";
                    break;
            }
        }
    }
}
