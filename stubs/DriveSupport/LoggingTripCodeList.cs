// Stand-in for the outside drive library DriveSupport: the trip codes a drive scope can trigger on.
using System.Collections.Generic;

namespace DriveSupport
{
    /// <summary>
    /// The trips the scope of a drive type can trigger on.
    /// </summary>
    public class LoggingTripCodeList : List<LoggingTripCode>
    {
    }
}
