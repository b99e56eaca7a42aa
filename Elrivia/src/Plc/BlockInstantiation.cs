namespace Elrivia.Plc
{
using Elrivia.Collections ;
using Elrivia.Geometry ;
using System ;
using System.Collections.Generic;
using System.Linq ;

/// <summary>
/// Instantiation of a block in a block diagram
/// </summary>
public class BlockInstantiation
{
    #region Constructor

    /// <summary>
    /// Creates a new instance of BlockInstance
    /// </summary>
    /// <param name="block"></param>
    /// <param name="position"></param>
    public BlockInstantiation (Block block, Position position)
    {
        // Save a reference to the block
        this.Block = block ;

        // Save the position
        this.position = new Position (position) ;

        // Add a connection point for each instance of each connector
        foreach (Connector connector in block.Connectors)
        {
            // Add one connection point for each stub that we can have for each instance of a connector
            for (int index = 0 ; index < connector.DefaultConnectionPoints ; ++index)
                AddConnectionPoint (connector, index) ;
            // The count map is filled alongside the points, and every lookup by connector rejects
            // connectors missing from it. Dictionary.Add throws if the block lists the same
            // connector twice.
            this.connectionCountMap.Add (connector, connector.DefaultConnectionPoints) ;
        }

        // Add a property instance for each property from the block
        foreach (Property property in block.Properties)
            AddPropertyInstantiation (property) ;

        // Register to notification of additions/removal from collections
        block.Connectors.Added += OnConnectorAdded ;
        // Every placed instance watches its block's collections, so editing the block definition
        // updates all instances of it.
        block.Connectors.Removed += OnConnectorRemoved ;
        block.Properties.Added += OnPropertyAdded ;
        block.Properties.Removed += OnPropertyRemoved ;

        // Update the geometry for the block
        UpdateGeometry () ;
    }

    #endregion
    
    #region Public definitions

    /// <summary>
    /// Event handler for request sequence shuffle notification
    /// </summary>
    /// <param name="block"></param>
    /// <param name="sequenceNumber"></param>
    public delegate void RequestSequenceShuffleEventHandler (BlockInstantiation block, int sequenceNumber);

    /// <summary>
    /// Event handler for configuration change notification
    /// </summary>
    /// <param name="block"></param>
    public delegate void ConfigurationChangedEventHandler (BlockInstantiation block) ;

    /// <summary>
    /// Event handler for notification that the sequence number has changed
    /// </summary>
    /// <param name="block"></param>
    /// <param name="sequenceNumber"></param>
    public delegate void SequenceNumberChangedEventHandler (BlockInstantiation block, int sequenceNumber) ;

    /// <summary>
    /// Event handler for notification that the sequence number has changed
    /// </summary>
    public delegate void AllSequenceNumberChangedEventHandler () ;
    
    /// <summary>
    /// Event handler for moved notification
    /// </summary>
    /// <param name="block"></param>
    /// <param name="position"></param>
    public delegate void MovedEventHandler (BlockInstantiation block, Position position) ;
      
    /// <summary>
    /// Event handler for notification that the value of a block property has changed
    /// </summary>
    /// <param name="block"></param>
    /// <param name="property"></param>
    public delegate void PropertValueChangedEventHandler (BlockInstantiation block, PropertyInstantiation property) ;

    #endregion

    #region Public methods

    /// <summary>
    /// Request a change to the sequence number
    /// </summary>
    /// <param name="newSequenceNumber">The new sequence number</param>
    public void ShuffleSequenceNumber (int newSequenceNumber)
    {
        // Validate the new sequence number
        if (newSequenceNumber < 0 || newSequenceNumber > this.MaxSequenceNumber)
            throw new ApplicationException ("Invalid sequence number") ;

        // Pass the notification on to the CompositeBlock who hosts the block diagram system
        if (null != this.RequestSequenceShuffle)
            this.RequestSequenceShuffle (this, newSequenceNumber) ;
    }
    
    /// <summary>
    /// Gets the number of connection points associated with a specified connector instance 
    /// </summary>
    /// <param name="connector">The connector instance</param>
    /// <returns>The number of connection points</returns>
    public int GetConnectionPointCount (Connector connector)
    {
        // Check the connector is recognised, return the number of instances that this block has 
        if (false == this.connectionCountMap.ContainsKey (connector))
            throw new UnknownConnectorException () ;

        // Return the number of connection points
        return this.connectionCountMap[connector] ;
    }

    /// <summary>
    /// Gets a specified connection point
    /// </summary>
    /// <param name="connector">The connector instance</param>
    /// <param name="index">The index of the instance</param>
    /// <returns>The connection point</returns>
    public ConnectionPoint GetConnectionPoint (Connector connector, int index)
    {
        // Check the connector is recognised, return the number of instances that this block has 
        if (false == this.connectionCountMap.ContainsKey (connector))
            throw new UnknownConnectorException () ;

        // Check th index is within range
        if (index < 0 || index >= this.connectionCountMap[connector])
            throw new UnknownConnectionPointException () ;

        // Search for a connection point with the specified connector and instance
        foreach (ConnectionPoint connectionPoint in this.connectionPoints)
        {
            // The index has already been range checked, so a null result occurs only if the points
            // list and the count map disagree.
            if (connectionPoint.Connector == connector && connectionPoint.Index == index)
                return connectionPoint ;
        }

        // Not found, so return null
        return null ;
    }

    /// <summary>
    /// Sets the number of connection points associated with a specified connector instance 
    /// </summary>
    /// <param name="connector">The connector instance</param>
    /// <param name="count">The number of connection points</param>
    public void SetConnectionPointCount (Connector connector, int count)
    {
        // Check the connector is recognised, return the number of instances that this block has 
        if (false == this.connectionCountMap.ContainsKey (connector))
            throw new UnknownConnectorException () ;

        // Check the number of instances is valid
        if (count < connector.MinConnectionPoints || count > connector.MaxConnectionPoints)
            throw new InvalidConnectionPointCountException () ;

        // Add more instances or remove some?
        int currentCount = this.connectionCountMap[connector] ;
        // Growing appends new points with the next indices, so going from 2 to 4 adds indices 2
        // and 3. Only one of these two loops ever runs.
        for ( ; currentCount < count ; ++currentCount)
            AddConnectionPoint (connector, currentCount) ;
        // Shrinking removes the highest index first, so the remaining indices stay contiguous from
        // 0. Going from 4 to 2 removes 3 and then 2.
        for ( ; currentCount > count ; --currentCount)
            RemoveConnectionPoint (connector, currentCount - 1) ;

        // The count is stored only after the points list matches it, so the range check in
        // GetConnectionPoint agrees with the points actually present.
        this.connectionCountMap[connector] = count ;
        
        // A function block's height depends on its point count, so layout and absolute positions
        // are recomputed and ConfigurationChanged is raised.
        UpdateGeometry () ;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the underlying block instance
    /// </summary>
    public Block Block { get; }

    /// <summary>
    /// Gets or sets the position of the block instance in the block diagram
    /// </summary>
    public Position Position 
    {
        get { return this.position ;}
        set 
        {
            // Only proceed if the new position differs from the old position
            if (this.position.X != value.X || this.position.Y != value.Y)
            {
                // Save the new position in place of the old 
                this.position.Changed -= OnPositionChanged ;
                this.position = value ;
                // The passed object itself is kept, not a copy, and its Changed event is watched.
                // Later edits to its X or Y therefore move the connection points through
                // OnPositionChanged. A value with the same X and Y is ignored entirely and is not
                // adopted.
                this.position.Changed += OnPositionChanged ;

                // Update the connection point positions since the block has moved
                UpdateConnectionPointPositions () ;

                // Notify moved
                if (null != this.Moved)
                    this.Moved (this, this.position) ;
            }
        }
    }
        
    /// <summary>
    /// Gets the width of the block
    /// </summary>
    public int Width { get; private set; }

    /// <summary>
    /// Gets the height of the block
    /// </summary>
    public int Height { get; private set; }

    /// <summary>
    /// Gets the maximum sequence number
    /// </summary>
    public int MaxSequenceNumber { get ; set ;} = 1;

    /// <summary>
    /// Gets a value indicating whether the block has a sequence number
    /// </summary>
    public bool HasSequenceNumber 
    {
        // Only instances of function blocks are sequenced.
        get { return this.Block.HasSequenceNumber ;}
    }

    /// <summary>
    /// Gets the sequence number for the block
    /// </summary>
    public int SequenceNumber 
    {
        get { return this.sequenceNumber ; }
        // There is no range check here. ShuffleSequenceNumber is the validated route, and
        // renumbering writes through this setter.
        set 
        { 
            // Save the sequence number
            this.sequenceNumber = value ;
            
            // Notify the sequence number has changed
            if (null != this.SequenceNumberChanged)
                this.SequenceNumberChanged (this, this.sequenceNumber) ;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the block sequence number has changed
    /// </summary>
    public bool IsSequenceNumberChanged 
    {
        get { return this.isSequenceNumberChanged ; }
        // The event is raised on every assignment, whatever the value. The system sets this on the
        // last renumbered block, so observers hear once that a whole renumbering has finished.
        set 
        {
            // Save the changed flag
            this.isSequenceNumberChanged = value ;

            // Notify the all sequence number changed
            if (null != this.AllSequenceNumberChanged)
                this.AllSequenceNumberChanged () ;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the block instance has been flipped
    /// </summary>
    public bool IsFlipped 
    { 
        get { return this.flipped ; }
        // Setting the flag re-lays out the points, pushes the flipped state to each point, and
        // raises ConfigurationChanged even when the value is unchanged.
        set 
        {
            // Set the flipped indicator
            this.flipped = value ;

            // Update the block geometry
            UpdateGeometry () ;
        }
    }

    /// <summary>
    /// Gets a list of the connection points defined for the block instance
    /// </summary>
    public IReadCollection<ConnectionPoint> ConnectionPoints
    {
        get { return this.connectionPoints ; }
    }

    /// <summary>
    /// Gets a list of the properties defined for the block instance
    /// </summary>
    public IReadCollection<PropertyInstantiation> Properties
    {
        get { return this.properties ; }
    }

    #endregion

    #region Public events

    /// <summary>
    /// Event fired to notify that the block instance needs to gain an alternative sequence number
    /// </summary>
    public event RequestSequenceShuffleEventHandler RequestSequenceShuffle ;

    /// <summary>
    /// Event fired to notify that the configuration for the block or its connection points has changed
    /// </summary>
    public event ConfigurationChangedEventHandler ConfigurationChanged ;

    /// <summary>
    /// Event fired to notify that the block sequence number has been changed
    /// </summary>
    public event SequenceNumberChangedEventHandler SequenceNumberChanged ;

    /// <summary>
    /// Event fired to notify that the block sequence number has changed
    /// </summary>
    public event AllSequenceNumberChangedEventHandler AllSequenceNumberChanged ;

    /// <summary>
    /// Event fired to notify that the block instance has moved
    /// </summary>
    public event MovedEventHandler Moved ;

    /// <summary>
    /// Event fired to notify that the value of a block property has changed
    /// </summary>
    public event PropertValueChangedEventHandler PropertyValueChanged ;
    
    #endregion

    #region Private methods

    /// <summary>
    /// Updates the geometry for a block to reflect a change in one or more of its connector configurations
    /// </summary>
    private void UpdateGeometry ()
    {
        // Action as appropriate for the block type by calling a function to perform the necessary update
        switch (Block.Type)
        {
        // Composite blocks are laid out the same way as function blocks.
        case BlockType.Composite :
        case BlockType.Function : 
            UpdateFunctionBlockGeometry () ;
            break ;
        case BlockType.Input :
        case BlockType.Output :
        case BlockType.Constant :
            UpdateInputOutputBlockGeometry () ;
            break ;
        case BlockType.LinkTo :
        case BlockType.LinkFrom :
            UpdateLinkBlockGeometry () ;
            break ;

        // Any new block type must be added to this switch, otherwise creating an instance of it
        // throws from the constructor.
        default:
            throw new ApplicationException ("Unknown block type") ;
        }

        // This must follow the layout step, because absolute positions are computed from the
        // relative positions it has just set.
        UpdateConnectionPointPositions () ;

        // Notify that the geometry has changed
        if (null != this.ConfigurationChanged)
            this.ConfigurationChanged (this) ;
    }

    /// <summary>
    /// Updates the geometry of a link block
    /// </summary>
    private void UpdateLinkBlockGeometry ()
    {
        // Update the geometry of the connection points first
        if (Block.Connectors.Count > 0)
        {
            // Position link connection points at the appropriate end depending on the direction of signal transfer
            ConnectionPoint connectionPoint = GetConnectionPoint (Block.Connectors[0], 0) ;
            // Only the first point of the first connector is placed. An input sits on the left
            // edge and an output on the right, and flipping swaps the sides, so x is 0 or 4.
            int x = 0 ;
            if (SignalDirection.Input == connectionPoint.Direction)
            {
                if (IsFlipped)
                    x = BlockInstantiation.LinkBlockWidth ;
            }
            else
            {
                if (false == IsFlipped)
                    x = BlockInstantiation.LinkBlockWidth ;
            }
            // A y of 2 is half the fixed link block height of 4.
            connectionPoint.RelativePosition = new Position (x, 2) ;
        }
        
        // Update the size of the link block
        Width = BlockInstantiation.LinkBlockWidth ;
        Height = BlockInstantiation.LinkBlockHeight ;
    }

    /// <summary>
    /// Updates the geometry of an input/output block
    /// </summary>
    private void UpdateInputOutputBlockGeometry ()
    {
        // Update the geometry of the connection points first
        if (Block.Connectors.Count > 0)
        {
            // Position output connection points at the right and input connections points at the left
            ConnectionPoint connectionPoint = GetConnectionPoint (Block.Connectors[0], 0) ;
            // Same rule as for link blocks, with the edges at 0 and 8 for the input/output block
            // width.
            int x = 0 ;
            if (SignalDirection.Input == connectionPoint.Direction)
            {
                if (IsFlipped)
                    x = BlockInstantiation.InputOutputBlockWidth ;
            }
            else 
            {
                if (false == IsFlipped)
                    x = BlockInstantiation.InputOutputBlockWidth ;
            }
            // A y of 2 is half the fixed block height of 4.
            connectionPoint.RelativePosition = new Position (x, 2) ;
        }

        // Update the size of the block
        Width = BlockInstantiation.InputOutputBlockWidth ;
        Height = BlockInstantiation.InputOutputBlockHeight ;
    }

    /// <summary>
    /// Updates the geometry of a function block
    /// </summary>
    private void UpdateFunctionBlockGeometry ()
    {
        // Group the connectors by type
        List<ConnectionPoint> inputConnectionPoints = new List<ConnectionPoint> () ;
        List<ConnectionPoint> outputConnectionPoints = new List<ConnectionPoint> () ;
        // Only index 0 of an enable connector is placed. If several connectors are enable inputs,
        // only the last one found is kept here.
        ConnectionPoint enableConnectionPoint = null ;
        foreach (Connector connector in this.Block.Connectors)
        {
            // Enable need to be positioned differently from other connection points 
            if (connector.IsEnableInput)
                enableConnectionPoint = GetConnectionPoint (connector, 0) ;

            // Otherwise input/output type ed is determined by the direction of signal travel
            else
            {
                // Each point of a non-enable connector goes to the left or right edge list
                // according to the connector's signal direction, in connector order and then index
                // order.
                for (int index = 0 ; index < GetConnectionPointCount (connector) ; ++index)
                {
                    if (SignalDirection.Input == connector.Direction)
                        inputConnectionPoints.Add (GetConnectionPoint (connector, index)) ;
                    else
                        outputConnectionPoints.Add (GetConnectionPoint (connector, index)) ;
                }
            }
        }

        // Determine the layout based on the maximum number of connectors on an edge
        int connectionPointCount = Math.Max (inputConnectionPoints.Count, outputConnectionPoints.Count) ;

        // Calculate the height that the block will need to support the number of transfer connectors
        int blockHeight = BlockInstantiation.FunctionBlockTitleHeight + connectionPointCount * BlockInstantiation.FunctionBlockConnectionSpacing + BlockInstantiation.Padding * 2 ;
        // Height never drops below 12. For example, one point on each side gives 3 + 4 + 2 = 9,
        // which is raised to 12, and no points gives 5, also raised to 12.
        blockHeight = Math.Max (blockHeight, FunctionBlockMinHeight) ;

        // Determine the vertical centre of the block so that input and output connectors are lined up across from each other
        int verticalCentre = ((blockHeight + BlockInstantiation.FunctionBlockTitleHeight) / 2) ;

        // Position the enable connection point if there is one
        if (null != enableConnectionPoint)
            enableConnectionPoint.RelativePosition = new Position (this.IsFlipped ? BlockInstantiation.FunctionBlockWidth : 0, FunctionEnableInputHeight) ;

        // Position the input transfer connection points
        if (inputConnectionPoints.Count > 0)
        {
            // Inputs are centred on verticalCentre, half way between the bottom of the title and
            // the bottom of the block. Example: 3 inputs and 1 output give height 3 + 3*4 + 2 = 17
            // and verticalCentre (17 + 3) / 2 = 10, so the inputs sit at y 6, 10 and 14 and the
            // single output at 10.
            int y = verticalCentre - ((inputConnectionPoints.Count - 1) * FunctionBlockConnectionSpacing) / 2 ;
            foreach (ConnectionPoint inputConnectionPoint in inputConnectionPoints)
            {
                // Inputs go on the left edge at x 0, or on the right edge at x 18 when flipped.
                // Outputs mirror this.
                inputConnectionPoint.RelativePosition = new Position (this.IsFlipped ? BlockInstantiation.FunctionBlockWidth : 0, y) ;
                y += BlockInstantiation.FunctionBlockConnectionSpacing ;
            }
        }

        // Position the output transfer connection points
        if (outputConnectionPoints.Count > 0)
        {
            // Outputs use the same centre as inputs, so points on opposite edges line up. With
            // integer division, 2 outputs on a 12-high block give verticalCentre 7 and y values 5
            // and 9.
            int y = verticalCentre - ((outputConnectionPoints.Count - 1) * BlockInstantiation.FunctionBlockConnectionSpacing) / 2 ;
            foreach (ConnectionPoint outputConnectionPoint in outputConnectionPoints)
            {
                outputConnectionPoint.RelativePosition = new Position (IsFlipped ? 0 : BlockInstantiation.FunctionBlockWidth, y) ;
                y += BlockInstantiation.FunctionBlockConnectionSpacing ;
            }
        }

        // Update the block geometry
        Width = BlockInstantiation.FunctionBlockWidth ;
        Height = blockHeight ;
    }

    /// <summary>
    /// Updates the position of all the connection points on a block in relation to the block position
    /// </summary>
    private void UpdateConnectionPointPositions ()
    {
        // The absolute position is the block position plus the relative offset. A block at (10,
        // 20) with a point at (18, 10) gives (28, 30). Each point also takes the block's flipped
        // state.
        foreach (ConnectionPoint connectionPoint in this.connectionPoints)
        {    
            // Set the absolute position of the connection point
            connectionPoint.Position = new Position (position.X + connectionPoint.RelativePosition.X, position.Y + connectionPoint.RelativePosition.Y) ;

            // Set flipped
            connectionPoint.IsFlipped = this.flipped ;
        }
    }

    /// <summary>
    /// Called when ap connector is added to the block so that connection points can be created
    /// </summary>
    /// <param name="connector">The connector added to the underlying block</param>
    private void OnConnectorAdded (Connector connector)
    {
        // Add one connection point for each stub that we can have for each instance of a connector
        for (int index = 0 ; index < connector.DefaultConnectionPoints ; ++index)
            AddConnectionPoint (connector, index) ;
        // Dictionary.Add throws if this connector is already in the map.
        this.connectionCountMap.Add (connector, connector.DefaultConnectionPoints) ;
     
        UpdateGeometry () ;
    }

    /// <summary>
    /// Called when a connector is removed from the block so that connection points can be removed
    /// </summary>
    /// <param name="connector">The connector removed from the underlying block</param>
    private void OnConnectorRemoved (Connector connector)
    {
        // Remove all connection points associated with the connector
        RemoveAllConnectionPoints (connector) ;
        // Once the map entry is removed, later lookups for this connector throw
        // UnknownConnectorException.
        this.connectionCountMap.Remove (connector) ;
        
        UpdateGeometry () ;
    }

    /// <summary>
    /// Called when a property is added to the underlying block so that a matching property can be created
    /// </summary>
    /// <param name="property">The property to add</param>
    private void OnPropertyAdded (Property property)
    {
        // Add the property
        AddPropertyInstantiation (property) ;
    }

    /// <summary>
    /// Called when a property in the underlying block isl removed so that the matching property can be removed
    /// </summary>
    /// <param name="property">The property to remove</param>
    private void OnPropertyRemoved (Property property)
    {
        // Remove the property
        RemovePropertyInstantiation (property) ;
    }

    /// <summary>
    /// Called when the item position changes
    /// </summary>
    /// <param name="position">The new position</param>
    private void OnPositionChanged (Position position)
    {
        // Update the position of the connection points to reflect a move to the item
        UpdateConnectionPointPositions () ;

        // Notify in case LineConnections need to change shape
        if (null != this.Moved)
            this.Moved (this, position) ;
    }

    #endregion

    #region Private members relating to connection points

    /// <summary>
    /// Adds a connection point to the list
    /// </summary>
    /// <param name="connector">The connector underlying the connection point</param>
    /// <param name="index">The index of the connection point within the array of similar connections points for the connector</param>
    private void AddConnectionPoint (Connector connector, int index)
    {
        // The index is unique only within one connector, so a point is identified by its connector
        // and index together.
        this.connectionPoints.Add (new ConnectionPoint (connector, index)) ;
    }

    /// <summary>
    /// Removes a connection point from the list
    /// </summary>
    /// <param name="connector">The connector underlying the connection point</param>
    /// <param name="index">The index of the connection point the array of similar connections points for the connector</param>
    private void RemoveConnectionPoint (Connector connector, int index)
    {
        foreach (ConnectionPoint connectionPoint in this.connectionPoints)
        {
            if (connectionPoint.Connector == connector && connectionPoint.Index == index)
            {
                // The loop exits right after the removal, so enumeration does not continue over
                // the modified collection. Only the first match is removed.
                this.connectionPoints.Remove (connectionPoint) ;
                break ;
            }
        }
    }

    /// <summary>
    /// Removes all connection points from a connector
    /// </summary>
    /// <param name="connector">The connector</param>
    private void RemoveAllConnectionPoints (Connector connector)
    {
        // Create a list of all connection points associated with the connector
        List<ConnectionPoint> connectionPoints = new List<ConnectionPoint> () ;
        // Matches are collected first and removed afterwards, so the collection is not modified
        // while it is being enumerated.
        foreach (ConnectionPoint connectionPoint in this.connectionPoints)
        {
           if (connectionPoint.Connector == connector)    
                connectionPoints.Add (connectionPoint) ;
        }

        // Remove all the connection points
        foreach (ConnectionPoint connectionPoint in connectionPoints)
           this.connectionPoints.Remove (connectionPoint) ;
    }

    #endregion

    #region Property instantiation

    /// <summary>
    /// Creates a property instantiation and adds it to the block
    /// </summary>
    /// <param name="property">The underlying property</param>
    private void AddPropertyInstantiation (Property property)
    {
        // Is the property an instantiation of a RealProperty?
        PropertyInstantiation newPropertyInstantiation ;
        // The first matching type wins, so if one property type derives from another, the derived
        // type must be tested first. An unknown property type throws, which aborts either
        // construction or the Added notification.
        if (property is RealProperty)
            newPropertyInstantiation = new RealPropertyInstantiation (property as RealProperty) ;
        else if (property is StringProperty)
            newPropertyInstantiation = new StringPropertyInstantiation (property as StringProperty) ;
        else if (property is SelectionProperty)
            newPropertyInstantiation = new SelectionPropertyInstantiation (property as SelectionProperty) ;
        else if (property is TableProperty)
            newPropertyInstantiation = new TablePropertyInstantiation (property as TableProperty) ;
        else if (property is InterpolationProperty)
            newPropertyInstantiation = new InterpolationPropertyInstantiation (property as InterpolationProperty) ;
        else if (property is ReadModbusProperty)
            newPropertyInstantiation = new ReadModbusPropertyInstantiation (property as ReadModbusProperty) ;
        else if (property is WriteModbusProperty)
            newPropertyInstantiation = new WriteModbusPropertyInstantiation (property as WriteModbusProperty) ;
        else
            throw new System.ApplicationException ("Unknown property type") ;

        // Add the propert instantiation to the block
        this.properties.Add (newPropertyInstantiation) ;
        // Each property's value changes are forwarded as this instance's PropertyValueChanged.
        newPropertyInstantiation.ValueChanged += OnPropertyValueChanged ;
    }

    /// <summary>
    /// Removed the string property associated with the referenced underlying property
    /// </summary>
    /// <param name="property">The underlying property</param>
    private void RemovePropertyInstantiation (Property property)
    {
        // Search the list for any property instantiation that has a matching property
        foreach (PropertyInstantiation propertyInstantiation in this.properties)
        {
            if (propertyInstantiation.Property == property)
            {
                // Found the matching property, so remove it
                this.properties.Remove (propertyInstantiation) ;
                // Unsubscribing stops the removed property from forwarding further changes. The
                // break also stops the loop from continuing over the modified collection.
                propertyInstantiation.ValueChanged -= OnPropertyValueChanged ;
                break ;
            }
        }
    }

    /// <summary>
    /// Called when a string property value changes
    /// </summary>
    /// <param name="property">The string property that has changed</param>
    private void OnPropertyValueChanged (PropertyInstantiation property)
    {
        if (null != this.PropertyValueChanged)
            this.PropertyValueChanged (this, property) ;
    }

    #endregion

    #region Private constants

    /// <summary>
    /// The width of an input/output block
    /// </summary>
    private const int InputOutputBlockWidth = 8 ;

    /// <summary>
    /// The height of an input/output block
    /// </summary>
    private const int InputOutputBlockHeight = 4 ;

    /// <summary>
    /// The width of a link block
    /// </summary>
    private const int LinkBlockWidth = 4 ;

    /// <summary>
    /// The height of a link block
    /// </summary>
    private const int LinkBlockHeight = 4 ;

    /// <summary>
    /// The minimum height to be associated with a function block
    /// </summary>
    private const int FunctionBlockMinHeight = 12 ;

    /// <summary>
    /// The width of a function block
    /// </summary>
    private const int FunctionBlockWidth = 18 ;

    /// <summary>
    /// The height of the function block title area
    /// </summary>
    private const int FunctionBlockTitleHeight = 3 ;

    /// <summary>
    /// The margin to use when positioning connection points inside a function block
    /// </summary>
    private const int FunctionBlockConnectionSpacing = 4 ;

    /// <summary>
    /// The height alloow for an enable input
    /// </summary>
    private const int FunctionEnableInputHeight = 2 ;

    /// <summary>
    /// The padding to include at the top and bottom of the block when calculating block height
    /// </summary>
    private const int Padding = 1 ;

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for flipped state
    /// </summary>
    private bool flipped ;

    /// <summary>
    /// Backing variable for the hasChanged flag
    /// </summary>
    private bool isSequenceNumberChanged ;
    
    /// <summary>
    /// Mapping of connectors to counts
    /// </summary>
    private readonly Dictionary<Connector, int> connectionCountMap = new Dictionary<Connector, int> () ;

    /// <summary>
    /// Backing variable for connection point collection
    /// </summary>
    private readonly BasicCollection<ConnectionPoint> connectionPoints = new BasicCollection<ConnectionPoint> () ;

    /// <summary>
    /// Backing variable for the position of the block
    /// </summary>
    private Position position = new Position () ;

    /// <summary>
    /// Backing variable for the list of properties
    /// </summary>
    private readonly BasicCollection<PropertyInstantiation> properties = new BasicCollection<PropertyInstantiation> () ;

    /// <summary>
    /// Backing variable for the sequence number
    /// </summary>
    private int sequenceNumber = 1 ;
    
    #endregion
}

}
