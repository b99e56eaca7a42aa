using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Elrivia.Plc;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The ways the application can reach a drive.
    /// </summary>
    public enum CommsType
    {
        Serial,
        Ble,
        Ethernet
    }

    /// <summary>
    /// The drives offered by the drive library, the selected drive and the comms settings. With
    /// no drive found it offers one offline drive of the library's default drive type.
    /// </summary>
    public class DriveSystemView
    {
        public delegate void SelectedDriveChangedEventHandler(DriveView drive);
        public delegate void CommsSettingChangedEventHandler();

        private readonly List<DriveView> drives = new List<DriveView>();
        private readonly bool plcToolSupported;
        private readonly bool monitorToolSupported;
        private readonly bool scopeToolSupported;
        private CommsType commsType = CommsType.Serial;
        private ViewMode mode = ViewMode.Parameter;
        private DriveView selectedDrive;
        private string serialPortName;

        public DriveSystemView(DriveSupport.DriveSupport driveSupport, bool plcToolSupported, bool monitorToolSupported,
            bool scopeToolSupported)
        {
            DriveSupport = driveSupport;
            this.plcToolSupported = plcToolSupported;
            this.monitorToolSupported = monitorToolSupported;
            this.scopeToolSupported = scopeToolSupported;
            serialPortName = SerialPort.GetPortNames().FirstOrDefault();
            SetSerialPort();
            UpdateDriveSupport();
        }

        /// <summary>
        /// Raised when another drive or scope drive is selected, and when the drive views are to be
        /// shown again.
        /// </summary>
        public event SelectedDriveChangedEventHandler SelectedDriveChanged;

        /// <summary>
        /// Raised when the comms type changes.
        /// </summary>
        public event CommsSettingChangedEventHandler CommsTypeChanged;

        /// <summary>
        /// Raised when the serial port changes.
        /// </summary>
        public event CommsSettingChangedEventHandler SerialPortChanged;

        /// <summary>
        /// Raised when Mode changes.
        /// </summary>
        internal event Action<ViewMode> ModeChanged;

        /// <summary>
        /// The company the application is branded for.
        /// </summary>
        public static string CompanyName { get; set; }

        /// <summary>
        /// Reports the stick operations.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// The drive library.
        /// </summary>
        public DriveSupport.DriveSupport DriveSupport { get; }

        /// <summary>
        /// The drives offered.
        /// </summary>
        public IList<DriveView> Drives => drives;

        /// <summary>
        /// True while a drive answers on the link.
        /// </summary>
        public bool IsOnline => DriveSupport.IsOnline;

        /// <summary>
        /// The tool the drives are shown in.
        /// </summary>
        public ViewMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                foreach (DriveView drive in drives)
                {
                    drive.Mode = value;
                }

                if (SelectedScopeDrive != null)
                {
                    SelectedScopeDrive.Mode = value;
                }

                ModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The PLC data of the selected drive; null without PLC support or when the drive has no PLC.
        /// </summary>
        public PlcDataView PlcData { get; private set; }

        /// <summary>
        /// The drive the tools work on.
        /// </summary>
        public DriveView SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                if (value == selectedDrive)
                {
                    return;
                }

                selectedDrive = value;
                PlcData = plcToolSupported && value?.Drive.PlcFirmwareVersion != null ? new PlcDataView(value.Drive) : null;
                SelectedDriveChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The drive the scope shows while offline.
        /// </summary>
        public DriveView SelectedScopeDrive { get; private set; }

        /// <summary>
        /// How the drives are reached.
        /// </summary>
        public CommsType CommsType
        {
            get { return commsType; }
            set
            {
                if (value == commsType)
                {
                    return;
                }

                commsType = value;
                SetSerialPort();
                CommsTypeChanged?.Invoke();
            }
        }

        /// <summary>
        /// The serial port used with the serial comms type; null when the computer has none.
        /// </summary>
        public string SerialPortName
        {
            get { return serialPortName; }
            set
            {
                if (value == serialPortName)
                {
                    return;
                }

                serialPortName = value;
                SetSerialPort();
                SerialPortChanged?.Invoke();
            }
        }

        /// <summary>
        /// The comms setting as text; with connectionState the text starts with whether a drive is
        /// online.
        /// </summary>
        public string CommsSettingDescription(bool connectionState)
        {
            string setting;
            switch (commsType)
            {
                case CommsType.Serial:
                    setting = "Serial " + (serialPortName ?? "(no port)");
                    break;
                case CommsType.Ble:
                    setting = "Bluetooth LE";
                    break;
                default:
                    setting = "Ethernet";
                    break;
            }

            return connectionState ? (IsOnline ? "Online" : "Offline") + " - " + setting : setting;
        }

        /// <summary>
        /// Builds the drives again from the installed drive definition files and selects the first.
        /// </summary>
        public void UpdateDriveSupport()
        {
            drives.Clear();
            DriveSupport.Drive drive = DriveSupport.CreateDrive(DriveSupport.DefaultDriveType);
            if (drive != null)
            {
                drives.Add(CreateDriveView(drive));
            }

            SelectedScopeDrive = drives.FirstOrDefault();
            SelectedDrive = drives.FirstOrDefault();
        }

        /// <summary>
        /// Makes the drive of the given type the scope drive, building it from its definition file
        /// when the scope drive is of another type; null when no such file is installed.
        /// </summary>
        public DriveView SelectScopeDrive(string driveType)
        {
            if (SelectedScopeDrive == null || SelectedScopeDrive.Description.DriveType != driveType)
            {
                DriveSupport.Drive drive = DriveSupport.CreateDrive(driveType);
                if (drive == null)
                {
                    return null;
                }

                SelectedScopeDrive = CreateDriveView(drive);
                // The main window shows the scope drive's firmware when it hears of a drive change.
                SelectedDriveChanged?.Invoke(selectedDrive);
            }

            return SelectedScopeDrive;
        }

        /// <summary>
        /// Announces the selected drive again, so the drive views are shown in the current language.
        /// </summary>
        public void ForceToUpdateWindow()
        {
            SelectedDriveChanged?.Invoke(selectedDrive);
        }

        /// <summary>
        /// Announces that the selected drive's parameter values were read from the drive.
        /// </summary>
        public void UpdateParameterSet()
        {
            SelectedDriveChanged?.Invoke(selectedDrive);
        }

        /// <summary>
        /// Ends the monitoring of the drive.
        /// </summary>
        public void DisconnectMonitor()
        {
            if (monitorToolSupported && mode == ViewMode.Monitor)
            {
                DriveSupport.IsMonitorMode = false;
                DriveSupport.CloseCommunication();
            }
        }

        /// <summary>
        /// Drops the BLE device.
        /// </summary>
        public void BLEDisconnectDevice()
        {
            DriveSupport.BLEDisconnectDevice();
        }

        /// <summary>
        /// Erases parameter sets of the BLE stick, or formats it with command value 0x8000.
        /// </summary>
        public bool EraseParametersOrFormatOptistick(ushort commandValue)
        {
            return RunStickOperation(() => DriveSupport.EraseOptistick(commandValue));
        }

        /// <summary>
        /// Erases the chosen parameter sets of the stick on the NFC reader.
        /// </summary>
        public bool EraseOptistickViaNfc(bool eDrive, bool pDrive, bool vDrive, bool plc)
        {
            return RunStickOperation(() => DriveSupport.EraseOptistickViaNfc(eDrive, pDrive, vDrive, plc));
        }

        /// <summary>
        /// Looks for newer drive definition files.
        /// </summary>
        public bool CheckForDefinitionFileUpdates(bool silent, out bool updated)
        {
            return DriveSupport.CheckForDefinitionFileUpdates(silent, out updated);
        }

        /// <summary>
        /// Looks for newer drive firmware.
        /// </summary>
        public bool CheckForFirmwareFileUpdates(bool silent, out bool updated)
        {
            return DriveSupport.CheckForFirmwareFileUpdates(silent, out updated);
        }

        /// <summary>
        /// Looks for newer option-module firmware.
        /// </summary>
        public bool CheckForSpecificOptionFirmwareFileUpdates(bool silent, out bool updated)
        {
            return DriveSupport.CheckForSpecificOptionFirmwareFileUpdates(silent, out updated);
        }

        /// <summary>
        /// Deletes the downloaded firmware files.
        /// </summary>
        public void DeleteFirmwareFiles()
        {
            DriveSupport.DeleteFirmwareFiles();
        }

        private DriveView CreateDriveView(DriveSupport.Drive drive)
        {
            return new DriveView(drive) { Mode = mode, ScopeSupported = scopeToolSupported };
        }

        private void SetSerialPort()
        {
            if (DriveSupport.serialPort != null && DriveSupport.serialPort.IsOpen)
            {
                DriveSupport.serialPort.Close();
            }

            DriveSupport.serialPort = commsType == CommsType.Serial && serialPortName != null ? new SerialPort(serialPortName) : null;
        }

        private static bool RunStickOperation(Func<bool> operation)
        {
            ProgressIndicator.IsEnabled = true;
            ProgressIndicator.Message = "Erasing the stick...";
            try
            {
                return operation();
            }
            finally
            {
                ProgressIndicator.IsEnabled = false;
            }
        }
    }
}
