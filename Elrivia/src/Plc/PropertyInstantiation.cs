namespace Elrivia.Plc
{

/// <summary>
/// Base class of the value of a block property on a placed block
/// </summary>
public abstract class PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation of a property
    /// </summary>
    /// <param name="property">The underlying property</param>
    public PropertyInstantiation (Property property)
    {
        this.Property = property ;
    }

    /// <summary>
    /// Value change event handler
    /// </summary>
    public delegate void ValueChangedEventHandler (PropertyInstantiation property) ;

    /// <summary>
    /// Raised when the value has changed
    /// </summary>
    public event ValueChangedEventHandler ValueChanged ;

    /// <summary>
    /// Gets the underlying property
    /// </summary>
    public Property Property { get ; }

    /// <summary>
    /// Tells the observers that the value has changed
    /// </summary>
    protected void NotifyValueChanged ()
    {
        if (null != this.ValueChanged)
            this.ValueChanged (this) ;
    }
}

}
