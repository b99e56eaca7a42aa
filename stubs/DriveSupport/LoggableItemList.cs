// Stand-in for the outside drive library DriveSupport: the items a drive scope can log.
using System.Collections.Generic;

namespace DriveSupport
{
    /// <summary>
    /// The items the scope of a drive type can record.
    /// </summary>
    public class LoggableItemList : List<LoggableItem>
    {
    }
}
