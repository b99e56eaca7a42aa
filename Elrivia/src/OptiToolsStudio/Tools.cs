namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The tools the main window can show.
    /// </summary>
    public enum Tools
    {
        None,
        Parameter,
        Monitor,
        Scope,
        Plc,

        /// <summary>
        /// The splash screen was closed without a choice.
        /// </summary>
        Closed
    }
}
