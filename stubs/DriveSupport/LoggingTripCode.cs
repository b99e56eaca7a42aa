// Stand-in for the outside drive library DriveSupport: a trip code the drive scope can trigger on.
namespace DriveSupport
{
    /// <summary>
    /// A drive trip the scope can trigger on.
    /// </summary>
    public class LoggingTripCode
    {
        internal LoggingTripCode(int code, string description)
        {
            Code = code;
            Description = description;
        }

        /// <summary>
        /// The trip code.
        /// </summary>
        public int Code { get; }

        /// <summary>
        /// What the trip means.
        /// </summary>
        public string Description { get; }
    }
}
