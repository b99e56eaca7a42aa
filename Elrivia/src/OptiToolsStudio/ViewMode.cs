namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The tool the drive views currently serve.
    /// </summary>
    public enum ViewMode
    {
        Parameter,
        Monitor,
        Scope,
        PLC
    }
}
