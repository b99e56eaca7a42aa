using Elrivia.Scope;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// One drive of the drive system as the tools see it.
    /// </summary>
    public class DriveView
    {
        private ScopeViews scopeViews;

        public DriveView(DriveSupport.Drive drive)
        {
            Drive = drive;
            Description = new DriveDescription(drive);
        }

        /// <summary>
        /// Reports the preparation of the drive's scope views.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// The drive of the drive library.
        /// </summary>
        public DriveSupport.Drive Drive { get; }

        /// <summary>
        /// The drive's type and firmware version.
        /// </summary>
        public DriveDescription Description { get; }

        /// <summary>
        /// The tool the drive is shown in; follows DriveSystemView.Mode.
        /// </summary>
        public ViewMode Mode { get; internal set; }

        /// <summary>
        /// False when the application has no scope tool; the drive then has no scope views.
        /// </summary>
        internal bool ScopeSupported { get; set; } = true;

        /// <summary>
        /// The scope views of the drive, built on first use; null without scope support.
        /// </summary>
        public ScopeViews ScopeViews
        {
            get
            {
                if (ScopeSupported && scopeViews == null)
                {
                    ProgressIndicator.Message = "Preparing the scope of " + Description.DriveType;
                    scopeViews = new ScopeViews(Drive);
                    ProgressIndicator.Message = "";
                }

                return scopeViews;
            }
        }
    }
}
