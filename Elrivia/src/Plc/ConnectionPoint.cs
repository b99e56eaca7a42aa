namespace Elrivia.Plc
{

/// <summary>
/// One connection point of a connector on a placed block, where a net can attach
/// </summary>
public class ConnectionPoint
{
    #region Constructor

    /// <summary>
    /// Creates a connection point
    /// </summary>
    /// <param name="connector">The connector the point belongs to</param>
    /// <param name="index">The index of the point among the points of the connector</param>
    public ConnectionPoint (Connector connector, int index)
    {
        this.Connector = connector ;
        this.Index = index ;
    }

    #endregion

    #region Public definitions

    /// <summary>
    /// Position change event handler
    /// </summary>
    public delegate void PositionChangedEventHandler (ConnectionPoint point) ;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the absolute position of the point is set
    /// </summary>
    public event PositionChangedEventHandler PositionChanged ;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the connector the point belongs to
    /// </summary>
    public Connector Connector { get ; }

    /// <summary>
    /// Gets the index of the point among the points of the connector
    /// </summary>
    public int Index { get ; }

    /// <summary>
    /// Gets the signal direction of the connector
    /// </summary>
    public SignalDirection Direction
    {
        get { return this.Connector.Direction ; }
    }

    /// <summary>
    /// Gets or sets the position of the point relative to its block
    /// </summary>
    public Position RelativePosition { get ; set ; } = new Position () ;

    /// <summary>
    /// Gets or sets the absolute position of the point in the diagram
    /// </summary>
    public Position Position
    {
        get { return this.position ; }
        set
        {
            this.position = value ;

            if (null != this.PositionChanged)
                this.PositionChanged (this) ;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the block of the point is flipped
    /// </summary>
    public bool IsFlipped { get ; set ; }

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the absolute position
    /// </summary>
    private Position position = new Position () ;

    #endregion
}

}
