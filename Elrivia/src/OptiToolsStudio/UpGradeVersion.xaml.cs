using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Offers the application update of a manifest and installs it when the user asks.
    /// </summary>
    public partial class UpGradeVersion : Window
    {
        private readonly UpdateMenuManager updateHelper;
        private readonly UpdateMenuManager.UpdateManifest manifest;

        public UpGradeVersion(UpdateMenuManager updateHelper, UpdateMenuManager.UpdateManifest manifest)
        {
            this.updateHelper = updateHelper;
            this.manifest = manifest;
            InitializeComponent();

            VersionTextBlock.Text = string.Format("Version {0} is available ({1:N0} KB).", manifest.Version, manifest.Size / 1024);
            NotesTextBox.Text = manifest.Notes;
        }

        /// <summary>
        /// True when the update was installed.
        /// </summary>
        public bool IsUpdateFinished { get; private set; }

        private void InstallButton_OnClick(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            IsUpdateFinished = updateHelper.InstallUpdate(manifest);
            Close();
        }

        private void SkipButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Not offered again until the server has another version (see MainWindow).
            Properties.Settings.Default.NoOTSUpgrade = true;
            Properties.Settings.Default.Save();
            Close();
        }
    }
}
