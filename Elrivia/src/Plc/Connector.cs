namespace Elrivia.Plc
{

/// <summary>
/// The direction in which a signal travels through a connector
/// </summary>
public enum SignalDirection
{
    Input,
    Output
}

/// <summary>
/// The kind of signal a connector carries
/// </summary>
public enum SignalType
{
    Digital,
    Analogue
}

/// <summary>
/// A connector of a block: a named signal input or output with one or more connection points
/// </summary>
public class Connector
{
    #region Constructor

    /// <summary>
    /// Creates a connector with one connection point
    /// </summary>
    /// <param name="name">The connector name</param>
    /// <param name="direction">The signal direction</param>
    /// <param name="type">The signal type</param>
    public Connector (string name, SignalDirection direction, SignalType type)
    {
        this.Name = name ;
        this.Direction = direction ;
        this.Type = type ;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the connector name
    /// </summary>
    public string Name { get ; }

    /// <summary>
    /// Gets the signal direction
    /// </summary>
    public SignalDirection Direction { get ; }

    /// <summary>
    /// Gets the signal type
    /// </summary>
    public SignalType Type { get ; }

    /// <summary>
    /// Gets or sets the number of connection points a new block instance has for this connector
    /// </summary>
    public int DefaultConnectionPoints { get ; set ; } = 1 ;

    /// <summary>
    /// Gets or sets the fewest connection points a block instance may have for this connector
    /// </summary>
    public int MinConnectionPoints { get ; set ; } = 1 ;

    /// <summary>
    /// Gets or sets the most connection points a block instance may have for this connector
    /// </summary>
    public int MaxConnectionPoints { get ; set ; } = 1 ;

    /// <summary>
    /// Gets or sets a value indicating whether the connector is the block's enable input
    /// </summary>
    public bool IsEnableInput { get ; set ; }

    #endregion
}

}
