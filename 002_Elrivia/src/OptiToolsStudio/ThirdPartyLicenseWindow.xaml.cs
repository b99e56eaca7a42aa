using System.Windows;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Lists the third party components of the application and their licences.
    /// </summary>
    public partial class ThirdPartyLicenseWindow : Window
    {
        public ThirdPartyLicenseWindow()
        {
            InitializeComponent();
        }
    }
}
