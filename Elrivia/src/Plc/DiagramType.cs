namespace Elrivia.Plc
{

/// <summary>
/// What a block diagram view shows: a sheet of the program or the inside of a composite block
/// </summary>
public enum DiagramType
{
    Sheet,
    CompositeBlock
}

}
