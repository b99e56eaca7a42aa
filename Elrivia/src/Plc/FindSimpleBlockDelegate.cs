namespace Elrivia.Plc
{
    /// <summary>
    /// Finds the library block with the given identifier, or null when the library has none.
    /// </summary>
    public delegate SimpleBlock FindSimpleBlockDelegate( int id );
}
