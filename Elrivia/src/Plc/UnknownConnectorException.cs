namespace Elrivia.Plc
{
using System ;

/// <summary>
/// Exception thrown if a connector that is not one of the block's connectors is used
/// </summary>
public class UnknownConnectorException : ApplicationException
{
    /// <summary>
    /// Constructor
    /// </summary>
    public UnknownConnectorException () : base ("Unknown connector")
    {
    }
}

}
