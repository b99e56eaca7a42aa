namespace Elrivia.Plc
{
using System ;

/// <summary>
/// The value of a real property on a placed block
/// </summary>
public class RealPropertyInstantiation : PropertyInstantiation
{
    /// <summary>
    /// Creates the instantiation with the property's default value
    /// </summary>
    /// <param name="property">The underlying property</param>
    public RealPropertyInstantiation (RealProperty property) : base (property)
    {
        this.value = property.Default ;
    }

    /// <summary>
    /// Gets or sets the value, which must lie within the property's range
    /// </summary>
    public double Value
    {
        get { return this.value ; }
        set
        {
            RealProperty property = (RealProperty) this.Property ;
            if (value < property.Minimum || value > property.Maximum)
                throw new ApplicationException ("Value out of range") ;

            this.value = value ;
            NotifyValueChanged () ;
        }
    }

    /// <summary>
    /// Backing variable for the value
    /// </summary>
    private double value ;
}

}
