namespace Elrivia.Plc
{

/// <summary>
/// The poll slot of a placed Modbus write block
/// </summary>
public class WriteModbusPropertyInstantiation : PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation with the poll slot the property holds when the block is placed
    /// </summary>
    /// <param name="property">The underlying property</param>
    public WriteModbusPropertyInstantiation (WriteModbusProperty property) : base (property)
    {
        this.CurrentPollCount = property.CurrentPollIndex ;
    }

    /// <summary>
    /// Gets the poll slot of the block
    /// </summary>
    public int CurrentPollCount { get ; }
}

}
