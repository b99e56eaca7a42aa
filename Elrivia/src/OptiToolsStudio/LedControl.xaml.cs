using System.Windows.Controls;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// A status bar LED.
    /// </summary>
    public partial class LedControl : UserControl
    {
        public LedControl()
        {
            InitializeComponent();
        }
    }
}
