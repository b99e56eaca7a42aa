namespace Elrivia.Plc
{

/// <summary>
/// The inside end of a composite block's connector, placed in the composite's diagram
/// </summary>
public class InternalConnector
{
    #region Constructor

    /// <summary>
    /// Creates the internal connector of an external connector
    /// </summary>
    /// <param name="externalConnector">The connector of the composite block</param>
    public InternalConnector (Connector externalConnector)
    {
        this.ExternalConnector = externalConnector ;
        this.ConnectionPoint = new ConnectionPoint (externalConnector, 0) ;

        // Laid out as an input/output block: a signal coming in leaves on the right edge, one going out arrives on the left
        this.ConnectionPoint.RelativePosition = new Position (externalConnector.Direction == SignalDirection.Input ? Width : 0, Height / 2) ;
        this.Position = new Position () ;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the connector of the composite block
    /// </summary>
    public Connector ExternalConnector { get ; }

    /// <summary>
    /// Gets the connector name
    /// </summary>
    public string Name
    {
        get { return this.ExternalConnector.Name ; }
    }

    /// <summary>
    /// Gets the connection point that nets inside the diagram attach to
    /// </summary>
    public ConnectionPoint ConnectionPoint { get ; }

    /// <summary>
    /// Gets or sets the position of the connector in the diagram; the connection point follows it
    /// </summary>
    public Position Position
    {
        get { return this.position ; }
        set
        {
            if (null != this.position)
                this.position.Changed -= OnPositionChanged ;

            this.position = value ;
            this.position.Changed += OnPositionChanged ;
            OnPositionChanged (this.position) ;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Moves the connection point with the connector
    /// </summary>
    /// <param name="position">The new position</param>
    private void OnPositionChanged (Position position)
    {
        this.ConnectionPoint.Position = new Position (position.X + this.ConnectionPoint.RelativePosition.X, position.Y + this.ConnectionPoint.RelativePosition.Y) ;
    }

    #endregion

    #region Internal constants

    /// <summary>
    /// The width of an internal connector
    /// </summary>
    internal const int Width = 8 ;

    /// <summary>
    /// The height of an internal connector
    /// </summary>
    internal const int Height = 4 ;

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the position
    /// </summary>
    private Position position ;

    #endregion
}

}
