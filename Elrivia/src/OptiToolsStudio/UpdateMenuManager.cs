using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using Elrivia.Xml;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Checks for application updates against the update manifest at the location given by the
    /// UpdateManifestLocation setting, and installs an update with the installer it names. With
    /// no readable manifest there is no update.
    /// </summary>
    public class UpdateMenuManager
    {
        public delegate void UpdateStateEventHandler(bool value);

        /// <summary>
        /// Application updates need nothing of the drive system.
        /// </summary>
        public UpdateMenuManager(DriveSystemView driveSystemView)
        {
        }

        /// <summary>
        /// Raised when an update has run; true when it installed and the application is due for a
        /// restart.
        /// </summary>
        public event UpdateStateEventHandler RestartWindow;

        /// <summary>
        /// Raised with true when an update starts to install.
        /// </summary>
        public event UpdateStateEventHandler UpdateWindow;

        /// <summary>
        /// Installs the update of a manifest (see InstallUpdate).
        /// </summary>
        public UpdateMenuManager Update_helper => this;

        /// <summary>
        /// The manifest read by the last check; null when it could not be read.
        /// </summary>
        public UpdateManifest Manifest { get; private set; }

        /// <summary>
        /// Reads the version offered by the manifest; false (and 0.0.0.0) when it cannot be read.
        /// </summary>
        public bool CheckApplicationVersion(out Version networkVersion)
        {
            Manifest = ReadManifest();
            networkVersion = Manifest?.Version ?? new Version(0, 0, 0, 0);
            return Manifest != null;
        }

        /// <summary>
        /// True when the manifest offers a newer version than this application; size is the size
        /// of the update in bytes. The check is always silent: the user is told only of an update.
        /// </summary>
        public bool CheckForApplicationUpdates(bool silent, out int size)
        {
            Manifest = ReadManifest();
            size = Manifest?.Size ?? 0;
            return Manifest != null && Manifest.Version > Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Runs the installer of the manifest and waits for it; true when it succeeded.
        /// </summary>
        public bool InstallUpdate(UpdateManifest manifest)
        {
            UpdateWindow?.Invoke(true);
            bool installed = false;
            try
            {
                using (Process process = Process.Start(manifest.Installer))
                {
                    process.WaitForExit();
                    installed = process.ExitCode == 0;
                }
            }
            catch (Win32Exception exception)
            {
                MainWindow.ShowErrorMessage(exception.Message);
            }

            RestartWindow?.Invoke(installed);
            return installed;
        }

        private static UpdateManifest ReadManifest()
        {
            try
            {
                return new UpdateManifest(Properties.Settings.Default.UpdateManifestLocation);
            }
            catch
            {
                // No location, no file or a bad manifest: no update.
                return null;
            }
        }

        /// <summary>
        /// An update manifest file: &lt;UpdateManifest&gt; with Version, Size (bytes), Notes and
        /// Installer (a path, relative to the manifest's folder or absolute).
        /// </summary>
        public class UpdateManifest
        {
            public UpdateManifest(string fileName)
            {
                XmlNode node = NodeReader.GetMandatorySingleChildNode(Elrivia.Xml.File.LoadDocument(fileName), "UpdateManifest");
                Version = new Version(NodeReader.GetStringFromSingleChildNode(node, "Version"));
                Size = NodeReader.GetIntFromSingleChildNode(node, "Size");
                Notes = NodeReader.GetStringFromSingleChildNode(node, "Notes");
                Installer = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)),
                    NodeReader.GetStringFromSingleChildNode(node, "Installer"));
            }

            public Version Version { get; }
            public int Size { get; }
            public string Notes { get; }
            public string Installer { get; }
        }
    }
}
