using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Start-up screen: shows the loading progress and lets the user pick the first tool.
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen(string version)
        {
            InitializeComponent();

            Width = Branding.splashScreenWidth;
            Height = Branding.splashScreenHeight;
            ApplicationNameTextBlock.Text = BrandingStrings.applicationName;

            VersionTextBlock.Text = version;
            VersionTextBlock.Visibility = Branding.splashScreenDisplayVersionNO ? Visibility.Visible : Visibility.Collapsed;
            VersionTextBlock.VerticalAlignment = Branding.IsSplashScreenVersionNumberBottom ? VerticalAlignment.Bottom : VerticalAlignment.Top;

            Canvas.SetLeft(CloseButton, Branding.splashScreenCloseButtonX);
            Canvas.SetTop(CloseButton, Branding.splashScreenCloseButtonY);
            Canvas.SetLeft(SelectionPanel, Branding.splashScreenSelectionButtonsX);
            Canvas.SetTop(SelectionPanel, Branding.splashScreenSelectionButtonsY);
            foreach (Button button in SelectionPanel.Children)
            {
                button.Width = Branding.splashScreenSelectionButtonWidth;
                button.Height = Branding.splashScreenSelectionButtonHeight;
                button.FontSize = Branding.splashScreenLabelFontSize;
                // The caption starts where the branding places the button labels.
                button.Padding = new Thickness(Branding.splashScreenBackgroundLabelsX - Branding.splashScreenSelectionButtonsX, 0, 0, 0);
            }
        }

        /// <summary>
        /// The tool the user picked; None until a choice is made, Closed when the user closed the
        /// screen instead.
        /// </summary>
        public Tools SelectedTool { get; private set; } = Tools.None;

        /// <summary>
        /// Shows a loading status text.
        /// </summary>
        public string StatusMessage
        {
            set
            {
                StatusTextBlock.Text = value;
                // The caller keeps the UI thread busy while it loads, so the text is drawn here.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Shows a button for each tool that branding enables, and the close button. Without
        /// selections allowed by branding the parameter tool is chosen at once.
        /// </summary>
        public void EnableSelection()
        {
            if (!Branding.splashScreenAllowSelections)
            {
                SelectedTool = Tools.Parameter;
                return;
            }

            ParameterButton.Visibility = Branding.enableParameterTool ? Visibility.Visible : Visibility.Collapsed;
            MonitorButton.Visibility = Branding.enableMonitorTool ? Visibility.Visible : Visibility.Collapsed;
            ScopeButton.Visibility = Branding.enableScopeTool ? Visibility.Visible : Visibility.Collapsed;
            PlcButton.Visibility = Branding.enablePlcTool ? Visibility.Visible : Visibility.Collapsed;
            SelectionPanel.Visibility = Visibility.Visible;
            CloseButton.Visibility = Visibility.Visible;
        }

        private void ToolButton_OnClick(object sender, RoutedEventArgs e)
        {
            SelectedTool = (Tools)((Button)sender).Tag;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            SelectedTool = Tools.Closed;
        }
    }
}
