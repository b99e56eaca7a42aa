namespace Elrivia.Plc
{

/// <summary>
/// A property holding a text
/// </summary>
public class StringProperty : Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public StringProperty (string name) : base (name)
    {
    }

    /// <summary>
    /// Gets or sets the value of a new instance
    /// </summary>
    public string Default { get ; set ; } = "" ;
}

}
