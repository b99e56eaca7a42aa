using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;

namespace Elrivia.OptiToolsStudio.Drivers
{
    /// <summary>
    /// Installs the driver of the BLE dongle from the driver package that ships beside the
    /// program.
    /// </summary>
    public class DriverInstallWizardCs
    {
        private const int ErrorAccessDenied = 5;
        private const int ErrorCancelled = 1223;
        private const int SuccessRebootRequired = 3010;

        private static readonly string BleDriverFile =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drivers", "BleDongle.inf");

        // Written once the driver is installed, so the installation runs once per machine.
        private static readonly string BleInstalledMarker =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                BrandingStrings.companyName, "BleDriverInstalled");

        /// <summary>
        /// True while the BLE dongle driver has not been installed on this machine.
        /// </summary>
        public static bool NeedToInstallBleDrivers()
        {
            return !File.Exists(BleInstalledMarker);
        }

        /// <summary>
        /// Adds the BLE driver package to the driver store and installs it, asking for
        /// administrator rights.
        /// </summary>
        public DriverInstallStatus Install_BLE()
        {
            if (!File.Exists(BleDriverFile))
            {
                return DriverInstallStatus.MissingFile;
            }

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("pnputil.exe", "/add-driver \"" + BleDriverFile + "\" /install")
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    switch (process.ExitCode)
                    {
                        case 0:
                        case SuccessRebootRequired:
                            Directory.CreateDirectory(Path.GetDirectoryName(BleInstalledMarker));
                            File.WriteAllText(BleInstalledMarker, BleDriverFile);
                            return DriverInstallStatus.Installed;
                        case ErrorAccessDenied:
                            return DriverInstallStatus.NoPermission;
                        default:
                            return DriverInstallStatus.UnknownError;
                    }
                }
            }
            catch (Win32Exception exception) when (exception.NativeErrorCode == ErrorCancelled)
            {
                // The user declined the administrator prompt.
                return DriverInstallStatus.NotInstalled;
            }
            catch (UnauthorizedAccessException)
            {
                return DriverInstallStatus.NoPermission;
            }
            catch
            {
                return DriverInstallStatus.UnknownError;
            }
        }
    }
}
