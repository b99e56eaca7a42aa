namespace Elrivia.Plc
{
using System ;

/// <summary>
/// Exception thrown if a connection point index is outside the connector's points
/// </summary>
public class UnknownConnectionPointException : ApplicationException
{
    /// <summary>
    /// Constructor
    /// </summary>
    public UnknownConnectionPointException () : base ("Unknown connection point")
    {
    }
}

}
