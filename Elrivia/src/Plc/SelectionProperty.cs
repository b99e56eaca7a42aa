namespace Elrivia.Plc
{
using System.Collections.Generic ;

/// <summary>
/// A property holding one option out of a list
/// </summary>
public class SelectionProperty : Property
{
    /// <summary>
    /// Creates a property with a given name
    /// </summary>
    /// <param name="name">The property name</param>
    public SelectionProperty (string name) : base (name)
    {
    }

    /// <summary>
    /// Gets the options to choose from
    /// </summary>
    public List<string> Options { get ; } = new List<string> () ;

    /// <summary>
    /// Gets or sets the index of the option of a new instance
    /// </summary>
    public int Default { get ; set ; }
}

}
