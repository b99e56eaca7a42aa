namespace Elrivia.Plc
{
using Elrivia.Collections ;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources ;
using Elrivia.OptiToolsStudio.Resources.StringResources ;
using System;
using System.IO;
using System.Linq ;
using System.Xml.Schema ;
using System.Collections.Generic ;

/// <summary>
/// Represents an instantiation of a block diagram
/// </summary>
public class BlockDiagramSystem 
{
    #region Constructor

    /// <summary>
    /// Creates a block diagram system with a new block diagram
    /// </summary>
    /// <param name="name">The block diagram system name</param>
    public BlockDiagramSystem (string name, string driveType, decimal firmwareVersion)
    {
        this.Name = name ;
        this.FirmwareVersion = firmwareVersion ;
        this.DriveType = driveType ;

        // Add a first block
        this.BadgeName = BrandingStrings.companyNameInSavedFiles ;
        // Metadata starts as empty strings rather than null.
        this.Author = "" ;
        this.Revision = "" ;
        this.Id = "" ;
        this.DateLastModified = "" ;
 
        // A new system always starts with this main diagram at index 0, which RemoveBlock refuses
        // to remove.
        CompositeBlock mainBlock = new CompositeBlock (Strings.plcBlockDiagramMainBlockName) ;
        AddBlock (mainBlock) ;
    }

    public BlockDiagramSystem (string name, CompositeBlock block, string driveType, decimal firmwareVersion)
    {
        this.Name = name ;
        this.FirmwareVersion = firmwareVersion ;
        this.DriveType = driveType ;

        // Add a first block
        this.BadgeName = BrandingStrings.companyNameInSavedFiles ;
        this.Author = "" ;
        this.Revision = "" ;
        this.Id = "" ;
        this.DateLastModified = "" ;

        // The supplied block becomes the first diagram and cannot be removed later.
        AddBlock (block) ;
    }

    #endregion 

    #region Public properties

    /// <summary>
    /// Gets or sets the block diagram system name
    /// </summary>
    public string Name { get ; set ; }

    /// <summary>
    /// Gets or sets the block diagram author
    /// </summary>
    public string Author { get ; set ;}

    /// <summary>
    /// Gets or sets the block diagram revision
    /// </summary>
    public string Revision { get ; set ;}

    /// <summary>
    /// Gets or sets the block diagram identifier
    /// </summary>
    public string Id { get ; set ;}

    /// <summary>
    /// Gets and sets the last modified date for the block diagram
    /// </summary>
    public string DateLastModified { get ; set ;}

    /// <summary>
    /// Gets and sets the firmware version for the block diagram
    /// </summary>
    public decimal FirmwareVersion { get ; set ;}

    /// <summary>
    /// Gets the drive type for the block diagram
    /// </summary>
    public string DriveType { get ; }

    /// <summary>
    /// Gets the block diagram badge/brand name
    /// </summary>
    public string BadgeName { get ; }

    /// <summary>
    /// Gets the list of blocks in the block diagram
    /// </summary>
    public IReadCollection<CompositeBlock> Blocks 
    {
        get { return this.compositeBlocks ; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Adds another composite block/block diagram to the block diagram system
    /// </summary>
    /// <param name="name">The block diagram name</param>
    public void AddBlock (string name)
    {
        CompositeBlock compositeBlock = new CompositeBlock (name) ;
        this.compositeBlocks.Add (compositeBlock) ;
        // Subscribing routes shuffle requests raised within this diagram to the system-wide
        // renumbering.
        compositeBlock.RequestSequenceShuffle += OnBlockRequestSequenceShuffle ;
    }

    /// <summary>
    /// Adds a composite block/block diagram to the end of the list of blocks in the block diagram system
    /// </summary>
    /// <param name="block">The block to add</param>
    public void AddBlock (CompositeBlock block)
    {
        this.compositeBlocks.Add (block) ;
        block.RequestSequenceShuffle += OnBlockRequestSequenceShuffle ;
    }

    /// <summary>
    /// Removes a composite block/block diagram from the block diagram system
    /// </summary>
    /// <param name="block">The composite block/block diagram to remove</param>
    public void RemoveBlock (CompositeBlock block)
    {
        // Check that it isn't the first block
        if (this.compositeBlocks.IndexOf (block) < 1)
             throw new ApplicationException ("Cannot remove first block") ;

        // Remove the block
        this.compositeBlocks.Remove (block) ;
        block.RequestSequenceShuffle -= OnBlockRequestSequenceShuffle ;
    }

    /// <summary>
    /// Updates the sequence numbers for all blocks in the block diagram to ensure they are sequenced properly
    /// </summary>
    public void UpdateSequenceNumbers ()
    {
        // Find the sequences
        List<BlockInstantiation> sequencedBlocks = new List<BlockInstantiation> () ;
        // Numbering runs across all diagrams in the system, not separately for each diagram.
        foreach (CompositeBlock composite in Blocks)
        {
            FindSequencedBlocks (composite, sequencedBlocks) ;
        }

        // Sort into order
        sequencedBlocks.Sort (CompareBlockSequences) ;

        // Update sequence numbers
        int index = 0 ;
        // Numbers are reassigned from 1 in sorted order, closing gaps and duplicates, so existing
        // numbers 2, 5, 5, 9 become 1, 2, 3, 4. List.Sort is not stable, so blocks with equal
        // numbers may end up in either order.
        for ( ; index < sequencedBlocks.Count ; ++index)
        {
            // Update the sequence number
            sequencedBlocks[index].SequenceNumber = index + 1;
            // This total is the upper bound that ShuffleSequenceNumber checks against.
            sequencedBlocks[index].MaxSequenceNumber = sequencedBlocks.Count ;
        }

        // Notify maximums
        foreach (CompositeBlock composite in Blocks)
        {
            // Composites, including nested ones, receive the same total.
            NotifyMaximumSequenceNumber (composite, sequencedBlocks.Count) ;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Called when a block instantiation in the block diagram raises a sequence
    /// shuffle request for one of its children
    /// </summary>
    /// <param name="block">The block</param>
    /// <param name="sequenceNumber">The new sequence number</param>
    private void OnBlockRequestSequenceShuffle (BlockInstantiation block, int sequenceNumber)
    {
        // Check that the calling block has a sequence anyway
        if (block.HasSequenceNumber)
        {
            // Get the list of the sequenced blocks
            List<BlockInstantiation> sequencedBlocks = new List<BlockInstantiation> () ;
            foreach (CompositeBlock composite in Blocks)
            {
                FindSequencedBlocks (composite, sequencedBlocks) ;
            }

            // Sort them by their sequence numbers
            List<BlockInstantiation> orderedSequencedBlocks = new List<BlockInstantiation> () ;
            // This builds the current order by looking for each number from 1 to N in turn and
            // taking the first block that holds it. A block whose number is outside that range, or
            // repeats another block's number, is left out.
            for (int orderedSequenceNumber = 0 ; orderedSequenceNumber < sequencedBlocks.Count ; ++orderedSequenceNumber)
            {
                foreach (BlockInstantiation foundBlock in sequencedBlocks)
                {
                    if (foundBlock.SequenceNumber == orderedSequenceNumber+1)
                    {
                        orderedSequencedBlocks.Add (foundBlock) ;
                        break ;
                    }
                }
            }

            // Renumber the sequence to mak eit contiguous
            orderedSequencedBlocks.Remove (block) ;
            // Sequence numbers are 1-based, so number n goes to index n - 1. Example: the order A,
            // B, C, D with D moved to 2 becomes A, D, B, C after the removal and insertion, and is
            // then numbered 1 to 4.
            orderedSequencedBlocks.Insert (sequenceNumber-1, block) ;

            // Update the sequence numbers
            for (int newSequenceNumber = 0 ; newSequenceNumber < orderedSequencedBlocks.Count ; ++newSequenceNumber)
            {
                orderedSequencedBlocks[newSequenceNumber].SequenceNumber = newSequenceNumber + 1 ;
                // Only the last block sets the changed flag, so AllSequenceNumberChanged fires
                // once, after every number has been written.
                if (newSequenceNumber == orderedSequencedBlocks.Count-1)
                    orderedSequencedBlocks[newSequenceNumber].IsSequenceNumberChanged = true ;
            }
        }
    }

    /// <summary>
    /// Notifies a block that its new maximum sequence number
    /// </summary>
    /// <param name="compositeBlock"></param>
    private void NotifyMaximumSequenceNumber (CompositeBlock compositeBlock, int maxSequenceNumber)
    {
        // Copy the maximum sequence number
        compositeBlock.MaxSequenceNumber = maxSequenceNumber ;

        // Leaf blocks don't need this, so only do it for composites
        foreach (BlockInstantiation subBlock in compositeBlock.SubBlocks)
        {
            // Only composite sub-blocks have the maximum passed down to them. Sequenced leaf
            // instances get theirs from UpdateSequenceNumbers.
            if (subBlock.Block is CompositeBlock)
                NotifyMaximumSequenceNumber (subBlock.Block as CompositeBlock, maxSequenceNumber) ;
        }
    }

    /// <summary>
    /// Searches a composite/block diagram and its children composites/block diagrams to find all
    /// the blocks that have a sequence number
    /// </summary>
    /// <param name="compositeBlock">The block to search</param>
    /// <param name="blocks">The block list to populate</param>
    private void FindSequencedBlocks (CompositeBlock compositeBlock, List<BlockInstantiation> blocks)
    {
        // Search the block
        foreach (BlockInstantiation subBlock in compositeBlock.SubBlocks)
        {
            // For composite blocks, search again
            if (subBlock.Block is CompositeBlock)
            {
                // Composite instances take no number themselves. Their contents are searched depth
                // first, in sub-block order.
                FindSequencedBlocks (subBlock.Block as CompositeBlock, blocks) ;
            }

            // Otherwise, what happens depends if the block is sequenced
            else if (subBlock.HasSequenceNumber)
                blocks.Add (subBlock) ;
        }
    }

    /// <summary>
    /// Used to compare two block instantiations to determine which one has the lowest sequence number
    /// </summary>
    /// <param name="blockA">Block A to compare</param>
    /// <param name="blockB">Block B to compare</param>
    /// <returns>0 is the sequence numbers are the same, -1 if blobk A is less than block B, +1 if block B is less than block A</returns>
    private static int CompareBlockSequences (BlockInstantiation blockA, BlockInstantiation blockB)
    {
        // Check if same
        if (blockA.SequenceNumber == blockB.SequenceNumber)
            return 0 ;

        // Check if blobk A is greater than block B
        else if (blockA.SequenceNumber > blockB.SequenceNumber)
            return +1 ;

        // Assume block B si greater than block A
        else
            return -1 ;
    }

    #endregion

    #region Private members

    /// <summary>
    /// Backing variable for the collection of composite blocks in the block diagram system
    /// </summary>
    private readonly BasicCollection<CompositeBlock> compositeBlocks = new BasicCollection<CompositeBlock> () ; 

    #endregion

}
}
