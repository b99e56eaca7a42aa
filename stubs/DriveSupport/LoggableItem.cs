// Stand-in for the outside drive library DriveSupport: an item the drive scope can log.
namespace DriveSupport
{
    /// <summary>
    /// A value the drive scope can record.
    /// </summary>
    public class LoggableItem
    {
        internal LoggableItem(string name, string units)
        {
            Name = name;
            Units = units;
        }

        /// <summary>
        /// The item name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The units of the item.
        /// </summary>
        public string Units { get; }
    }
}
