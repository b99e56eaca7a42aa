using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// The application start.
    /// </summary>
    public partial class App : Application
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            // MainWindow opens the file given on the command line (e.g. by a file association).
            if (e.Args.Length > 0)
            {
                Properties["LaunchFilePath"] = e.Args[0];
            }

            new MainWindow().Show();
        }
    }
}
