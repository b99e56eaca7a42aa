// Stand-in for the outside drive library DriveSupport: how the library reports progress.
namespace DriveSupport
{
    /// <summary>
    /// Shows the progress of a long library operation.
    /// </summary>
    public interface IProgressFeedback
    {
        /// <summary>
        /// Whether progress is being shown.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// The visibility state of the progress bar.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// The value at the start.
        /// </summary>
        int Minimum { get; set; }

        /// <summary>
        /// The value at the end.
        /// </summary>
        int Maximum { get; set; }

        /// <summary>
        /// The value reached.
        /// </summary>
        int Current { get; set; }

        /// <summary>
        /// The text describing the current step.
        /// </summary>
        string Message { set; }

        /// <summary>
        /// The title of the operation.
        /// </summary>
        string Title { set; }

        /// <summary>
        /// Whether the user asked to stop the operation.
        /// </summary>
        bool Cancel { get; }
    }
}
