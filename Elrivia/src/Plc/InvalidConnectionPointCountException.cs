namespace Elrivia.Plc
{
using System ;

/// <summary>
/// Exception thrown if a connector is given a number of connection points outside its limits
/// </summary>
public class InvalidConnectionPointCountException : ApplicationException
{
    /// <summary>
    /// Constructor
    /// </summary>
    public InvalidConnectionPointCountException () : base ("Invalid connection point count")
    {
    }
}

}
