// Stand-in for the outside drive library DriveSupport: a trip code the drive scope can trigger on.
namespace DriveSupport
{
    /// <summary>
    /// A drive trip the scope can trigger on.
    /// </summary>
    public class LoggingTripCode
    {
    }
}
