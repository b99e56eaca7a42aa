namespace Elrivia.Plc
{

/// <summary>
/// The poll slots of a placed Modbus read block
/// </summary>
public class ReadModbusPropertyInstantiation : PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation with the poll slot the property holds when the block is placed
    /// </summary>
    /// <param name="property">The underlying property</param>
    public ReadModbusPropertyInstantiation (ReadModbusProperty property) : base (property)
    {
        this.CurrentPollCount = property.CurrentPollIndex ;
        this.RegisterLengths = property.RegisterLengths ;
    }

    /// <summary>
    /// Gets the first poll slot of the block
    /// </summary>
    public int CurrentPollCount { get ; }

    /// <summary>
    /// Gets the number of registers, and so of poll slots, the block reads
    /// </summary>
    public int RegisterLengths { get ; }
}

}
