namespace Elrivia.Plc
{
using Elrivia.Collections ;

/// <summary>
/// The paper sizes a block diagram can be drawn on
/// </summary>
public enum PaperSizes
{
    A4Portrait,
    A4Landscape,
    A3Portrait,
    A3Landscape
}

/// <summary>
/// A block built from a diagram of other blocks; each sheet of a block diagram system is one
/// </summary>
public class CompositeBlock : Block
{
    #region Constructor

    /// <summary>
    /// Creates an empty composite block
    /// </summary>
    /// <param name="name">The block name</param>
    public CompositeBlock (string name) : base (name, 0, BlockType.Composite)
    {
        // Each external connector is met inside the diagram by an internal connector
        this.Connectors.Added += OnConnectorAdded ;
        this.Connectors.Removed += OnConnectorRemoved ;

        // Shuffle requests of the sub-blocks are passed up to the block diagram system
        this.subBlocks.Added += OnSubBlockAdded ;
        this.subBlocks.Removed += OnSubBlockRemoved ;
    }

    #endregion

    #region Public definitions

    /// <summary>
    /// Paper change event handler
    /// </summary>
    public delegate void PaperChangedEventHandler (CompositeBlock block) ;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the paper size has changed
    /// </summary>
    public event PaperChangedEventHandler PaperChanged ;

    /// <summary>
    /// Raised when a block in the diagram, or in a composite inside it, asks for a new sequence number
    /// </summary>
    public event BlockInstantiation.RequestSequenceShuffleEventHandler RequestSequenceShuffle ;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the blocks placed in the diagram
    /// </summary>
    public IReadWriteCollection<BlockInstantiation> SubBlocks
    {
        get { return this.subBlocks ; }
    }

    /// <summary>
    /// Gets the nets joining the connection points in the diagram
    /// </summary>
    public IReadWriteCollection<Net> Nets
    {
        get { return this.nets ; }
    }

    /// <summary>
    /// Gets the internal connectors, one for each of the block's connectors
    /// </summary>
    public IReadWriteCollection<InternalConnector> InternalConnectors
    {
        get { return this.internalConnectors ; }
    }

    /// <summary>
    /// Gets the comment boxes in the diagram
    /// </summary>
    public IReadWriteCollection<CommentBox> CommentBoxes
    {
        get { return this.commentBoxes ; }
    }

    /// <summary>
    /// Gets or sets the highest sequence number in the block diagram system
    /// </summary>
    public int MaxSequenceNumber { get ; set ; }

    /// <summary>
    /// Gets or sets the paper size of the diagram
    /// </summary>
    public PaperSizes PaperSize
    {
        get { return this.paperSize ; }
        set
        {
            if (value != this.paperSize)
            {
                this.paperSize = value ;

                if (null != this.PaperChanged)
                    this.PaperChanged (this) ;
            }
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Adds the internal connector for a new connector
    /// </summary>
    /// <param name="connector">The connector added</param>
    private void OnConnectorAdded (Connector connector)
    {
        this.internalConnectors.Add (new InternalConnector (connector)) ;
    }

    /// <summary>
    /// Removes the internal connector of a removed connector
    /// </summary>
    /// <param name="connector">The connector removed</param>
    private void OnConnectorRemoved (Connector connector)
    {
        foreach (InternalConnector internalConnector in this.internalConnectors)
        {
            if (internalConnector.ExternalConnector == connector)
            {
                this.internalConnectors.Remove (internalConnector) ;
                break ;
            }
        }
    }

    /// <summary>
    /// Listens to the shuffle requests and removed points of a new sub-block and, for a composite, to the shuffle requests of the blocks inside it
    /// </summary>
    /// <param name="block">The sub-block added</param>
    private void OnSubBlockAdded (BlockInstantiation block)
    {
        block.RequestSequenceShuffle += OnSubBlockRequestSequenceShuffle ;
        block.ConnectionPoints.Removed += OnSubBlockConnectionPointRemoved ;
        if (block.Block is CompositeBlock)
            (block.Block as CompositeBlock).RequestSequenceShuffle += OnSubBlockRequestSequenceShuffle ;
    }

    /// <summary>
    /// Stops listening to a removed sub-block
    /// </summary>
    /// <param name="block">The sub-block removed</param>
    private void OnSubBlockRemoved (BlockInstantiation block)
    {
        block.RequestSequenceShuffle -= OnSubBlockRequestSequenceShuffle ;
        block.ConnectionPoints.Removed -= OnSubBlockConnectionPointRemoved ;
        if (block.Block is CompositeBlock)
            (block.Block as CompositeBlock).RequestSequenceShuffle -= OnSubBlockRequestSequenceShuffle ;
    }

    /// <summary>
    /// Takes a point that a sub-block no longer has (fewer points, or a connector gone) out of its net; a net left
    /// joining fewer than two points goes too
    /// </summary>
    /// <param name="point">The point removed</param>
    private void OnSubBlockConnectionPointRemoved (ConnectionPoint point)
    {
        foreach (Net net in this.nets)
        {
            if (net.ConnectionPoints.Includes (point))
            {
                net.ConnectionPoints.Remove (point) ;
                if (net.ConnectionPoints.Count < 2)
                {
                    net.ConnectionPoints.Clear () ;
                    this.nets.Remove (net) ;
                }
                break ;
            }
        }
    }

    /// <summary>
    /// Passes a sub-block's shuffle request on as this block's own
    /// </summary>
    /// <param name="block">The block asking</param>
    /// <param name="sequenceNumber">The sequence number asked for</param>
    private void OnSubBlockRequestSequenceShuffle (BlockInstantiation block, int sequenceNumber)
    {
        if (null != this.RequestSequenceShuffle)
            this.RequestSequenceShuffle (block, sequenceNumber) ;
    }

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the paper size
    /// </summary>
    private PaperSizes paperSize ;

    /// <summary>
    /// Backing variable for the sub-block collection
    /// </summary>
    private readonly BasicCollection<BlockInstantiation> subBlocks = new BasicCollection<BlockInstantiation> () ;

    /// <summary>
    /// Backing variable for the net collection
    /// </summary>
    private readonly BasicCollection<Net> nets = new BasicCollection<Net> () ;

    /// <summary>
    /// Backing variable for the internal connector collection
    /// </summary>
    private readonly BasicCollection<InternalConnector> internalConnectors = new BasicCollection<InternalConnector> () ;

    /// <summary>
    /// Backing variable for the comment box collection
    /// </summary>
    private readonly BasicCollection<CommentBox> commentBoxes = new BasicCollection<CommentBox> () ;

    #endregion
}

}
