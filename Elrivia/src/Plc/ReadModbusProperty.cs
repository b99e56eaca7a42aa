namespace Elrivia.Plc
{

/// <summary>
/// The property of the Modbus read block: the poll slots its registers take
/// </summary>
public class ReadModbusProperty : Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public ReadModbusProperty (string name) : base (name)
    {
    }

    /// <summary>
    /// Gets or sets the poll slot of the next instance placed
    /// </summary>
    public int CurrentPollIndex { get ; set ; }

    /// <summary>
    /// Gets or sets the number of registers, and so of poll slots, an instance reads
    /// </summary>
    public int RegisterLengths { get ; set ; } = 1 ;
}

}
