namespace Elrivia.Plc
{

/// <summary>
/// A position in a block diagram, in diagram units
/// </summary>
public class Position
{
    #region Constructors

    /// <summary>
    /// Creates a position at the origin
    /// </summary>
    public Position ()
    {
    }

    /// <summary>
    /// Creates a position at the given coordinates
    /// </summary>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    public Position (int x, int y)
    {
        this.x = x ;
        this.y = y ;
    }

    /// <summary>
    /// Creates a copy of a position
    /// </summary>
    /// <param name="position">The position to copy</param>
    public Position (Position position) : this (position.X, position.Y)
    {
    }

    #endregion

    #region Public definitions

    /// <summary>
    /// Position change event handler
    /// </summary>
    public delegate void ChangedEventHandler (Position position) ;

    #endregion

    #region Events

    /// <summary>
    /// Raised when X or Y is set
    /// </summary>
    public event ChangedEventHandler Changed ;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the x coordinate
    /// </summary>
    public int X
    {
        get { return this.x ; }
        set
        {
            this.x = value ;
            NotifyChanged () ;
        }
    }

    /// <summary>
    /// Gets or sets the y coordinate
    /// </summary>
    public int Y
    {
        get { return this.y ; }
        set
        {
            this.y = value ;
            NotifyChanged () ;
        }
    }

    #endregion

    #region Private members

    /// <summary>
    /// Tells the observers that the position has changed
    /// </summary>
    private void NotifyChanged ()
    {
        if (null != this.Changed)
            this.Changed (this) ;
    }

    /// <summary>
    /// Backing variable for the x coordinate
    /// </summary>
    private int x ;

    /// <summary>
    /// Backing variable for the y coordinate
    /// </summary>
    private int y ;

    #endregion
}

}
