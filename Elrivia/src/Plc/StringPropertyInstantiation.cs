namespace Elrivia.Plc
{

/// <summary>
/// The value of a string property on a placed block
/// </summary>
public class StringPropertyInstantiation : PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation with the property's default value
    /// </summary>
    /// <param name="property">The underlying property</param>
    public StringPropertyInstantiation (StringProperty property) : base (property)
    {
        this.value = property.Default ;
    }

    /// <summary>
    /// Gets or sets the value
    /// </summary>
    public string Value
    {
        get { return this.value ; }
        set
        {
            this.value = value ;
            NotifyValueChanged () ;
        }
    }

    /// <summary>
    /// Backing variable for the value
    /// </summary>
    private string value ;
}

}
