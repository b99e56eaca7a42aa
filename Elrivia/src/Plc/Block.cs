namespace Elrivia.Plc
{
using Elrivia.Collections ;
using Elrivia.Geometry ;
using System ;

/// <summary>
/// Base class representing a block in the block diagram
/// </summary>
public abstract class Block
{
    #region Constructor

    /// <summary>
    /// Creates a new instance of Block
    /// </summary>
    /// <param name="name">The block name</param>
    public Block (string name, int id, BlockType type)
    {
        // The backing field is set directly, so no NameChanged event is raised during
        // construction.
        this.name = name ;
        this.ID = id ;
        this.Type = type ;
    }

    #endregion

    #region Public definitions

    /// <summary>
    /// Name change event handler
    /// </summary>
    public delegate void NameChangedEventHandler (Block block, string name) ;

    /// <summary>
    /// Description change event handler
    /// </summary>
    public delegate void DescriptionChangedEventHandler (Block block, string description) ;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the name of the block has changed
    /// </summary>
    public event NameChangedEventHandler NameChanged ;

    /// <summary>
    /// Raised when the block description has changed
    /// </summary>
    public event DescriptionChangedEventHandler DescriptionChanged ;

    #endregion

   
    #region Public properties

    /// <summary>
    /// The block name
    /// </summary>
    public string Name 
    {
        get { return this.name ; }
        set 
        {
            // The event is raised on every assignment, even when the value is unchanged, and it
            // carries the newly stored name.
            this.name = value ;

            // Notify anyone observing the property that its value has changed
            if (null != this.NameChanged)
                this.NameChanged (this, this.name) ;
        }
    }

    /// <summary>
    /// The identifier for the block
    /// </summary>
    public int ID { get ; }

    /// <summary>
    /// Gets the block type
    /// </summary>
    public BlockType Type { get ; }

    /// <summary>
    /// Gets the block description
    /// </summary>
    public string Description 
    {
        get {return this.description ;}
        set 
        {
            // As with Name, observers are told on every assignment, including a repeat of the
            // current value.
            this.description = value ;

            // Notify anyone observing the property that its value has changed
            if (null != this.DescriptionChanged)
                this.DescriptionChanged (this, description) ;
        }
    }

    /// <summary>
    /// Gets a string pointing to a help resource describing this block
    /// </summary>
    public string HelpInfo { get ; set ; } = "" ;

    /// <summary>
    /// Gets the symbol for the block
    /// </summary>
    public SymbolGeometry Symbol { get ; set ; }

    /// <summary>
    /// Gets the flipped symbol for the block
    /// </summary>
    public SymbolGeometry FlippedSymbol { get ; set ; }

    /// <summary>
    /// Gets a value indicating whether the block has a sequence number
    /// </summary>
    public bool HasSequenceNumber 
    {
        // Only function blocks take part in execution ordering. Composite instances are not
        // numbered themselves; the function blocks inside them are searched for instead.
        get { return this.Type == BlockType.Function ; }
    }
    /// <summary>
    /// Gets a value indicating whether the block has an enable input
    /// </summary>
    public bool HasEnableInput { get ; set ; }
    
    /// <summary>
    /// Gets a collection of the connectors exposed by the block
    /// </summary>
    public IReadWriteCollection<Connector> Connectors
    {
        // This is the live collection. Adding or removing connectors raises its Added and Removed
        // events, and every placed instance of the block listens to those.
        get { return this.connectors ; }
    }

    /// <summary>
    /// Gets a collection of the properties exposed by the block
    /// </summary>
    public IReadWriteCollection<Property> Properties
    {
        // Changes here add or remove the matching property instantiation on each placed instance
        // of the block.
        get { return this.properties ; }
    }

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the description property
    /// </summary>
    private string description ;

    /// <summary>
    /// Backing variable for the name property
    /// </summary>
    private string name ;

    /// <summary>
    /// Backing variable for connectors collection
    /// </summary>
    private readonly BasicCollection<Connector> connectors = new BasicCollection<Connector>() ;

    /// <summary>
    /// Backing variable for the properties collection
    /// </summary>
    private readonly BasicCollection<Property> properties = new BasicCollection<Property>() ;

    #endregion
}

}
