namespace Elrivia.Plc
{

/// <summary>
/// The kinds of block in a block diagram
/// </summary>
public enum BlockType
{
    Function,
    Composite,
    Input,
    Output,
    Constant,
    LinkTo,
    LinkFrom
}

}
