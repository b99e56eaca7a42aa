using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Tells the user that the application contains no third party components.
    /// </summary>
    public partial class ThirdPartyLicenseWindow : Window
    {
        public ThirdPartyLicenseWindow()
        {
            InitializeComponent();
        }
    }
}
