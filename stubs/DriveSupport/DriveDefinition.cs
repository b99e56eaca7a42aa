// Stand-in for the outside drive library DriveSupport: the identity of a drive definition file.
namespace DriveSupport
{
    /// <summary>
    /// What a drive definition file says about its drive type.
    /// </summary>
    public class DriveDefinition
    {
        /// <summary>
        /// The drive type code in hexadecimal, as written in the file.
        /// </summary>
        public string driveTypeCode;
    }
}
