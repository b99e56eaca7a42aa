/*
 * Shows a dialog with the comms type and serial port of a drive system view, starting from the
 * view's current values and from the ports the system lists now; OK writes any chosen values back
 * to the view and closes with a true result.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Elrivia.OptiToolsStudio.Comms_Setting
{
    /// <summary>
    /// Lets the user choose the comms type and serial port of the drive system; OK applies them.
    /// </summary>
    public partial class CommsSettingsDialog : Window
    {
        private readonly DriveSystemView driveSystemView;

        public CommsSettingsDialog(DriveSystemView driveSystemView)
        {
            this.driveSystemView = driveSystemView;
            InitializeComponent();

            // Only the comms types the branding supports are offered.
            CommsTypeComboBox.ItemsSource = Enum.GetValues(typeof(CommsType)).Cast<CommsType>()
                .Where(type => (type != CommsType.Ble || Branding.BLEDriveSupported) &&
                               (type != CommsType.Ethernet || Branding.EthernetSupported))
                .ToList();
            CommsTypeComboBox.SelectedItem = driveSystemView.CommsType;
            // GetPortNames lists only the ports present now, so a stored port that is no longer
            // there is not an item, and setting it as the selection leaves the port box
            // unselected.
            SerialPortComboBox.ItemsSource = SerialPort.GetPortNames();
            SerialPortComboBox.SelectedItem = driveSystemView.SerialPortName;
        }

        private void CommsTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no type selected the cast gives null, which is not Serial, so the port box is
            // disabled then too.
            SerialPortComboBox.IsEnabled = (CommsType?)CommsTypeComboBox.SelectedItem == CommsType.Serial;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A null selection leaves the view's setting as it was; the port below is written the
            // same way, even when the chosen type is not Serial.
            if (CommsTypeComboBox.SelectedItem is CommsType commsType)
            {
                driveSystemView.CommsType = commsType;
            }

            if (SerialPortComboBox.SelectedItem is string portName)
            {
                driveSystemView.SerialPortName = portName;
            }

            // Setting DialogResult closes the window and makes ShowDialog return true to the
            // caller.
            DialogResult = true;
        }
    }
}
