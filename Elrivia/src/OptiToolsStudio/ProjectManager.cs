namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Project support for the drive system.
    /// </summary>
    public class ProjectManager
    {
        private readonly DriveSystemView driveSystemView;

        public ProjectManager(DriveSystemView driveSystemView)
        {
            this.driveSystemView = driveSystemView;
        }
    }
}
