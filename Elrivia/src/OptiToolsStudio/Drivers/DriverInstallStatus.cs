namespace Elrivia.OptiToolsStudio.Drivers
{
    /// <summary>
    /// The result of a driver installation.
    /// </summary>
    public enum DriverInstallStatus
    {
        Installed,
        NotInstalled,
        MissingFile,
        NoPermission,
        UnknownError
    }
}
