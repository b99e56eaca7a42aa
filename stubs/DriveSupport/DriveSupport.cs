// Stand-in for the outside drive library DriveSupport: no drive, stick or NFC reader is ever
// found; the drive definition files (DDFs) in DdfFolder are read for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml;

namespace DriveSupport
{
    /// <summary>
    /// Communication with the drives and access to the installed drive definition files.
    /// </summary>
    public class DriveSupport
    {
        /// <summary>
        /// The serial port of the chosen comms setting; null until one is chosen.
        /// </summary>
        public SerialPort serialPort;

        /// <summary>
        /// The state of the link to the drive.
        /// </summary>
        public readonly Comms comms;

        /// <summary>
        /// Creates the library with no drive connected.
        /// </summary>
        public DriveSupport()
        {
            comms = new Comms(this);
        }

        /// <summary>
        /// The application name shown in the library's messages.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Whether a connected drive's type must match the branding of the installed DDFs.
        /// </summary>
        public bool CheckDDFSBranding { get; set; }

        /// <summary>
        /// Set while the application is inactive, so the link may be used by others.
        /// </summary>
        public bool CommsRelease { get; set; }

        /// <summary>
        /// The drive type offered when no drive is connected.
        /// </summary>
        public string DefaultDriveType { get; set; }

        /// <summary>
        /// The firmware badge accepted for upgrades.
        /// </summary>
        public int FirmwareBadge { get; set; }

        /// <summary>
        /// The firmware badge accepted for C2 upgrades.
        /// </summary>
        public int FirmwareBadgeC2 { get; set; }

        /// <summary>
        /// The highest firmware badge accepted for E2 upgrades.
        /// </summary>
        public int FirmwareBadgeE2Max { get; set; }

        /// <summary>
        /// The lowest firmware badge accepted for E2 upgrades.
        /// </summary>
        public int FirmwareBadgeE2Min { get; set; }

        /// <summary>
        /// The firmware manufacturer accepted for upgrades.
        /// </summary>
        public string FirmwareManf { get; set; }

        /// <summary>
        /// Whether the drive control mode is handled by the application.
        /// </summary>
        public bool IsDriveCtrlModeHandled { get; set; }

        /// <summary>
        /// Set while the monitor tool is shown.
        /// </summary>
        public bool IsMonitorMode { get; set; }

        /// <summary>
        /// Whether P-drive parameter sets are supported.
        /// </summary>
        public bool IsPDriveSupported { get; set; }

        /// <summary>
        /// Set while the scope tool is shown.
        /// </summary>
        public bool IsScopeMode { get; set; }

        /// <summary>
        /// The version of the signing key.
        /// </summary>
        public int KeyVersion { get; set; }

        /// <summary>
        /// Set by the application; kept as given.
        /// </summary>
        public string S6SCKY { get; set; }

        /// <summary>
        /// Whether the default commands of P2 drives are swapped.
        /// </summary>
        public bool SwapDefaultCommands_P2 { get; set; }

        /// <summary>
        /// True while a drive is connected.
        /// </summary>
        public bool IsConnect { get; private set; }

        /// <summary>
        /// True while a drive answers on the link.
        /// </summary>
        public bool IsOnline { get; private set; }

        /// <summary>
        /// The folder of the installed drive definition files.
        /// </summary>
        public string DdfFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DDF");

        /// <summary>
        /// The folder of the downloaded firmware files.
        /// </summary>
        public string FirmwareFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Firmware");

        /// <summary>
        /// Parses a hexadecimal number, with or without a leading "0x".
        /// </summary>
        public static int ParseHexValue(string value)
        {
            string digits = value.Trim();
            if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                digits = digits.Substring(2);
            }

            return int.Parse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The drive type names of the drive definition files in DdfFolder.
        /// </summary>
        public IEnumerable<string> LD3GTDVISLT()
        {
            return ReadDdfs().Select(ddf => ddf.GetAttribute("DriveType")).ToList();
        }

        /// <summary>
        /// Whether a P2 Eco drive definition file is installed: one whose drive type name ends in "Eco".
        /// </summary>
        public bool CheckP2EcoDDFs()
        {
            return LD3GTDVISLT().Any(driveType => driveType.EndsWith("Eco", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Builds a drive from the definition file of the given type; null when none is installed.
        /// </summary>
        public Drive CreateDrive(string driveType)
        {
            XmlElement ddf = ReadDdfs().FirstOrDefault(d => d.GetAttribute("DriveType") == driveType);
            return ddf == null ? null : new Drive(this, ddf);
        }

        /// <summary>
        /// Looks for a drive on the chosen link. The message says why none was found.
        /// </summary>
        public bool SetupCommunication(object connection, out string message)
        {
            IsConnect = false;
            IsOnline = false;
            message = "No drive was found.";
            return false;
        }

        /// <summary>
        /// Closes the link to the drive.
        /// </summary>
        public void CloseCommunication()
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }

        /// <summary>
        /// Starts keeping the parameter table in step with the drive; the stand-in has no drive to
        /// keep it in step with.
        /// </summary>
        public void StartParameterTimer()
        {
        }

        /// <summary>
        /// Stops keeping the parameter table in step with the drive.
        /// </summary>
        public void StopParameterTimer()
        {
        }

        /// <summary>
        /// Whether the connected stick refuses operations until its pairing code is given.
        /// </summary>
        public bool BLEStickLocked()
        {
            return IsConnect && !comms.IsOperationAllowed();
        }

        /// <summary>
        /// Reads the logged samples of the given channels from the drive; false while no drive is connected.
        /// </summary>
        public bool ReadLoggedData(Drive drive, IList<LoggableItem> channels, out List<double[]> samples)
        {
            // No drive is ever connected to the stand-in.
            samples = new List<double[]>();
            return false;
        }

        /// <summary>
        /// Erases parameter sets or formats the stick connected over BLE; tells the user when no stick is found.
        /// </summary>
        public bool EraseOptistick(ushort commandValue)
        {
            return NoDeviceFound("No stick was found over Bluetooth LE.");
        }

        /// <summary>
        /// Erases the chosen parameter sets of a stick on the NFC reader; tells the user when no reader is found.
        /// </summary>
        public bool EraseOptistickViaNfc(bool eDrive, bool pDrive, bool vDrive, bool plc)
        {
            return NoDeviceFound("No NFC reader was found.");
        }

        /// <summary>
        /// Drops the BLE device and closes the link.
        /// </summary>
        public void BLEDisconnectDevice()
        {
            IsConnect = false;
            IsOnline = false;
            CloseCommunication();
        }

        /// <summary>
        /// Looks for newer drive definition files on the update server; the stand-in reaches none.
        /// </summary>
        public bool CheckForDefinitionFileUpdates(bool silent, out bool updated)
        {
            return UpdateServerUnreachable(out updated);
        }

        /// <summary>
        /// Looks for newer drive firmware on the update server; the stand-in reaches none.
        /// </summary>
        public bool CheckForFirmwareFileUpdates(bool silent, out bool updated)
        {
            return UpdateServerUnreachable(out updated);
        }

        /// <summary>
        /// Looks for newer option-module firmware on the update server; the stand-in reaches none.
        /// </summary>
        public bool CheckForSpecificOptionFirmwareFileUpdates(bool silent, out bool updated)
        {
            return UpdateServerUnreachable(out updated);
        }

        /// <summary>
        /// Deletes the downloaded firmware files.
        /// </summary>
        public void DeleteFirmwareFiles()
        {
            if (Directory.Exists(FirmwareFolder))
            {
                foreach (string file in Directory.GetFiles(FirmwareFolder))
                {
                    File.Delete(file);
                }
            }
        }

        private bool NoDeviceFound(string message)
        {
            Notification.ShowNotification?.Invoke(message, AppName,
                Notification.NotificationButtons.OK, Notification.NotificationIcons.Error);
            return false;
        }

        private static bool UpdateServerUnreachable(out bool updated)
        {
            updated = false;
            return false;
        }

        private IEnumerable<XmlElement> ReadDdfs()
        {
            if (!Directory.Exists(DdfFolder))
            {
                yield break;
            }

            foreach (string file in Directory.GetFiles(DdfFolder, "*.xml"))
            {
                var document = new XmlDocument();
                document.Load(file);
                if (document.DocumentElement.Name == "DriveDefinition")
                {
                    yield return document.DocumentElement;
                }
            }
        }
    }
}
