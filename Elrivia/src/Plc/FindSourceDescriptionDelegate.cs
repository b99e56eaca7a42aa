namespace Elrivia.Plc
{
    /// <summary>
    /// Describes where the signal of a placed block comes from, as shown on its view.
    /// </summary>
    public delegate string FindSourceDescriptionDelegate( BlockInstantiation block );
}
