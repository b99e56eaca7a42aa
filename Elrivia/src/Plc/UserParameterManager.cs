namespace Elrivia.Plc
{
    /// <summary>
    /// Shared by the block views of a diagram for the user parameters of its blocks.
    /// </summary>
    public class UserParameterManager
    {
    }
}
