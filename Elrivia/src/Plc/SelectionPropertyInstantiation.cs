namespace Elrivia.Plc
{

/// <summary>
/// The chosen option of a selection property on a placed block
/// </summary>
public class SelectionPropertyInstantiation : PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation with the property's default option
    /// </summary>
    /// <param name="property">The underlying property</param>
    public SelectionPropertyInstantiation (SelectionProperty property) : base (property)
    {
        this.value = property.Default ;
    }

    /// <summary>
    /// Gets or sets the index of the chosen option
    /// </summary>
    public int Value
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
    private int value ;
}

}
