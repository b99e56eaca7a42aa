namespace Elrivia.Plc
{
using Elrivia.Collections ;

/// <summary>
/// A signal line joining connection points in a block diagram
/// </summary>
public class Net
{
    #region Public definitions

    /// <summary>
    /// Net change event handler
    /// </summary>
    public delegate void ChangedEventHandler (Net net) ;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the route of the net has changed
    /// </summary>
    public event ChangedEventHandler Changed ;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the connection points the net joins
    /// </summary>
    public IReadWriteCollection<ConnectionPoint> ConnectionPoints
    {
        get { return this.connectionPoints ; }
    }

    /// <summary>
    /// Gets or sets the x coordinate, in diagram units, of the vertical segment that joins the points
    /// </summary>
    public int RouteX
    {
        get { return this.routeX ; }
        set
        {
            this.routeX = value ;

            if (null != this.Changed)
                this.Changed (this) ;
        }
    }

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the connection point collection
    /// </summary>
    private readonly BasicCollection<ConnectionPoint> connectionPoints = new BasicCollection<ConnectionPoint> () ;

    /// <summary>
    /// Backing variable for the route
    /// </summary>
    private int routeX ;

    #endregion
}

}
