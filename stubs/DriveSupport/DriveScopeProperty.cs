// Stand-in for the outside drive library DriveSupport: the scope limits of a drive type.
namespace DriveSupport
{
    /// <summary>
    /// What the scope of a drive type can record and show.
    /// </summary>
    public class DriveScopeProperty
    {
        /// <summary>
        /// The number of scope channels.
        /// </summary>
        public int NumbersScopeChannel { get; internal set; }

        /// <summary>
        /// The number of samples kept before the trigger.
        /// </summary>
        public int NumbersTriggerDatas { get; internal set; }

        /// <summary>
        /// The number of grid intervals on the time axis.
        /// </summary>
        public int NumbersGridIntervals { get; internal set; }

        /// <summary>
        /// The number of samples shown across the display.
        /// </summary>
        public int MaxDisplayWidth { get; internal set; }
    }
}
