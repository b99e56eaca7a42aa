// Stand-in for the outside drive library DriveSupport: the state of the (never established) link.
namespace DriveSupport
{
    /// <summary>
    /// The link between the library and a drive or stick.
    /// </summary>
    public class Comms
    {
        private readonly DriveSupport driveSupport;

        internal Comms(DriveSupport driveSupport)
        {
            this.driveSupport = driveSupport;
        }

        /// <summary>
        /// Whether an operation may run now: a device is connected and the link is not released.
        /// </summary>
        public bool IsOperationAllowed()
        {
            return driveSupport.IsConnect && !driveSupport.CommsRelease;
        }
    }
}
