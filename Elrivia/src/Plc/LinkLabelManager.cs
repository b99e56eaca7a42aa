namespace Elrivia.Plc
{
    /// <summary>
    /// Shared by the block views of a diagram for the labels that pair link blocks.
    /// </summary>
    public class LinkLabelManager
    {
    }
}
