using System.Windows;
using System.Windows.Controls;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Shows the drives of the drive system as buttons, the selected one in bold, and the comms
    /// setting; a click on a drive selects it. The monitor tool bar is shown in monitor mode.
    /// </summary>
    public partial class DriveSelectionControl : UserControl
    {
        private readonly ToolBar monitorToolBar;
        private DriveSystemView driveSystem;

        public DriveSelectionControl(ToolBar monitorToolBar)
        {
            InitializeComponent();
            this.monitorToolBar = monitorToolBar;
            monitorToolBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The drive system whose drives are shown.
        /// </summary>
        public DriveSystemView DriveSystem
        {
            set
            {
                driveSystem = value;
                driveSystem.SelectedDriveChanged += drive => ShowDrives();
                driveSystem.CommsTypeChanged += ShowConnection;
                driveSystem.SerialPortChanged += ShowConnection;
                driveSystem.ModeChanged += mode =>
                    monitorToolBar.Visibility = mode == ViewMode.Monitor ? Visibility.Visible : Visibility.Collapsed;
                ShowDrives();
                ShowConnection();
            }
        }

        private void ShowDrives()
        {
            driveStackPanel.Children.Clear();
            foreach (DriveView drive in driveSystem.Drives)
            {
                var button = new Button
                {
                    Content = drive.Description.DriveType + " " + drive.Description.FirmwareVersion,
                    FontWeight = drive == driveSystem.SelectedDrive ? FontWeights.Bold : FontWeights.Normal,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                button.Click += (sender, e) => driveSystem.SelectedDrive = drive;
                driveStackPanel.Children.Add(button);
            }
        }

        private void ShowConnection()
        {
            connectionTextBlock.Text = driveSystem.CommsSettingDescription(false);
        }
    }
}
