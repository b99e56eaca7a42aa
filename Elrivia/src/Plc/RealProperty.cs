namespace Elrivia.Plc
{

/// <summary>
/// A property holding a number within a range
/// </summary>
public class RealProperty : Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public RealProperty (string name) : base (name)
    {
    }

    /// <summary>
    /// Gets or sets the smallest value allowed
    /// </summary>
    public double Minimum { get ; set ; }

    /// <summary>
    /// Gets or sets the largest value allowed
    /// </summary>
    public double Maximum { get ; set ; }

    /// <summary>
    /// Gets or sets the value of a new instance
    /// </summary>
    public double Default { get ; set ; }
}

}
