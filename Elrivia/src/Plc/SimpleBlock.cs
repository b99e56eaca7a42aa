namespace Elrivia.Plc
{

/// <summary>
/// A block of the block library that is not built from other blocks
/// </summary>
public class SimpleBlock : Block
{
    /// <summary>
    /// Creates a simple block
    /// </summary>
    /// <param name="name">The block name</param>
    /// <param name="id">The block identifier</param>
    /// <param name="type">The block type</param>
    public SimpleBlock (string name, int id, BlockType type) : base (name, id, type)
    {
    }
}

}
