/*
 * Holds a library of blocks sorted into named groups, each with an icon and a list of entries.
 * Each entry wraps a simple block, a composite template, or an internal connector's direction and
 * signal type. FindSimpleBlock walks the groups to look up simple blocks by ID.
 */
namespace Elrivia.Plc
{
using System.Collections.Generic ;
using System.Windows.Media.Imaging ;

public class BlockLibrary
{
    public List<BlockLibraryGroup> Groups { get ; } = new List<BlockLibraryGroup>() ;

    /// <summary>
    /// Searches groups and entries in list order and skips entries that are not simple blocks. If
    /// IDs repeat, the first match wins, and null means no match.
    /// </summary>
    public SimpleBlock FindSimpleBlock (int id)
    {
        // Search the groups
        foreach (BlockLibraryGroup group in Groups)
        {
            foreach (BlockLibraryEntry entry in group.Entries)
            {
                if (entry is SimpleBlockLibraryEntry)
                {
                    SimpleBlock block = (entry as SimpleBlockLibraryEntry).Block ;
                    if (block.ID == id)
                        return block ;
                }

            }
        }

        // Not found
        return null ;
    }
}

/// <summary>
/// Has no members; callers tell entry kinds apart with type tests, as FindSimpleBlock does.
/// </summary>
public class BlockLibraryEntry
{
}

public class SimpleBlockLibraryEntry : BlockLibraryEntry
{
    public SimpleBlockLibraryEntry (SimpleBlock block)
    {
        Block = block ;
    }

    public SimpleBlock Block { get ;}
}

public class CompositeBlockLibraryEntry : BlockLibraryEntry
{
    public CompositeBlockLibraryEntry (CompositeBlock templateBlock)
    {
        TemplateBlock = templateBlock ;
    }

    public CompositeBlock TemplateBlock { get ; }


    /// <summary>
    /// Each call returns a new CompositeBlock built from the template's name alone.
    /// </summary>
    public CompositeBlock CreateBlock ()
    {
        return new CompositeBlock (TemplateBlock.Name) ;
    }

}

public class InternalConnectorLibraryEntry : BlockLibraryEntry
{
    public InternalConnectorLibraryEntry (SignalDirection direction, SignalType type)
    {
        Type = type ;
        Direction = direction ;
    }

    public SignalDirection Direction { get ; }
    public SignalType Type { get; }
}

public class BlockLibraryGroup
{
    public List<BlockLibraryEntry> Entries { get ; } = new List<BlockLibraryEntry>() ;

    public BlockLibraryGroup (string name, BitmapImage icon)
    {
        Name = name ;
        Icon = icon ;
    }

    public string Name 
    { 
        get ;
        set ;
    }
    
    public BitmapImage Icon
    {
        get;
        set;
    }
}
}
