namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The user IDs a licence can carry.
    /// </summary>
    public enum Users
    {
        Debug = 1,
        Release = 2,
        Developer = 3
    }
}
