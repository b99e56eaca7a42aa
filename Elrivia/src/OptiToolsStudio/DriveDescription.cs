namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// What identifies a drive to the user: its type and firmware version.
    /// </summary>
    public class DriveDescription
    {
        public DriveDescription(DriveSupport.Drive drive)
        {
            DriveType = drive.DriveType;
            FirmwareVersion = drive.FirmwareVersion;
        }

        /// <summary>
        /// The drive type name.
        /// </summary>
        public string DriveType { get; }

        /// <summary>
        /// The drive firmware version.
        /// </summary>
        public string FirmwareVersion { get; }
    }
}
