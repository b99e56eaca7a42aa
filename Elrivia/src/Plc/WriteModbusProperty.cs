namespace Elrivia.Plc
{

/// <summary>
/// The property of the Modbus write block: the poll slot it takes
/// </summary>
public class WriteModbusProperty : Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public WriteModbusProperty (string name) : base (name)
    {
    }

    /// <summary>
    /// Gets or sets the poll slot of the next instance placed
    /// </summary>
    public int CurrentPollIndex { get ; set ; }
}

}
