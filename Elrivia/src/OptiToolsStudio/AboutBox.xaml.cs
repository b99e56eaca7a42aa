/*
 * Fills the about window from the branding values and from the licence text and version the caller
 * passes in; the application name is used as both the window title and the heading.
 */
using System.Windows;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Shows the application name, version, company and licence.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox(string licenseDescription, string version)
        {
            // InitializeComponent must run first, since it creates the text blocks that the lines
            // below fill.
            InitializeComponent();

            Width = Branding.aboutBoxWidth;
            Height = Branding.aboutBoxHeight;
            Title = BrandingStrings.applicationName;
            ApplicationNameTextBlock.Text = BrandingStrings.applicationName;
            VersionTextBlock.Text = version;
            CompanyTextBlock.Text = BrandingStrings.companyName;
            LicenseTextBlock.Text = licenseDescription;
        }
    }
}
