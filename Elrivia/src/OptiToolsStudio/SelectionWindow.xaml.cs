using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Lets the user pick one item of a list. ShowDialog returns true when an item was chosen.
    /// </summary>
    public partial class SelectionWindow : Window
    {
        public SelectionWindow(IEnumerable listOfItems)
        {
            InitializeComponent();

            ItemsListBox.ItemsSource = listOfItems;
        }

        /// <summary>
        /// The chosen item as text.
        /// </summary>
        public string SelectedItem => ItemsListBox.SelectedItem?.ToString();

        private void ItemsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OkButton.IsEnabled = ItemsListBox.SelectedItem != null;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
