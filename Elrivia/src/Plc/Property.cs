namespace Elrivia.Plc
{

/// <summary>
/// Base class of a block property, whose value is set on each placed instance of the block
/// </summary>
public abstract class Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public Property (string name)
    {
        this.Name = name ;
    }

    /// <summary>
    /// Gets the property name
    /// </summary>
    public string Name { get ; }
}

}
