using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Adds an inbound firewall rule for the program, so Ethernet drives can reach it.
    /// </summary>
    public partial class SetupFireWall : Window
    {
        public SetupFireWall()
        {
            InitializeComponent();
        }

        private void AddRuleButton_OnClick(object sender, RoutedEventArgs e)
        {
            string rule = "name=\"" + BrandingStrings.applicationName + "\"";
            // The old rule is removed first so that repeating the set-up does not add duplicates.
            string commands = "/c netsh advfirewall firewall delete rule " + rule + " >nul & " +
                "netsh advfirewall firewall add rule " + rule + " dir=in action=allow enable=yes program=\"" +
                Assembly.GetEntryAssembly().Location + "\"";
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", commands)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    ResultTextBlock.Text = process.ExitCode == 0
                        ? "The firewall rule is set up."
                        : "The firewall rule could not be set up (error " + process.ExitCode + ").";
                }
            }
            catch (Win32Exception exception)
            {
                // Also reached when the user declines the administrator prompt.
                ResultTextBlock.Text = exception.Message;
            }
        }
    }
}
