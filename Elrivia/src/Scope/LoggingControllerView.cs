using System.Windows;
using System.Windows.Controls;
using DriveSupport;

namespace Elrivia.Scope
{
    /// <summary>
    /// Shows the item of each scope channel, chosen from the drive's loggable items, and the
    /// trigger level of a LoggingController.
    /// </summary>
    public class LoggingControllerView : StackPanel
    {
        public delegate void TriggerLevelChangedEventHandler();

        private readonly LoggingController controller;
        private readonly ComboBox[] channelComboBoxes;
        private readonly TextBox triggerLevelTextBox = new TextBox();

        /// <summary>
        /// Create one item selector per channel (in the channel's colour) and the trigger level box.
        /// </summary>
        public LoggingControllerView(LoggingController controller, int scopeChannels, Drive drive)
        {
            this.controller = controller;
            Width = 180;
            Margin = new Thickness(5);
            channelComboBoxes = new ComboBox[scopeChannels];
            for(int channel = 0; channel < scopeChannels; channel++)
            {
                int index = channel;
                ComboBox comboBox = new ComboBox
                {
                    ItemsSource = drive.ScopeItemList,
                    DisplayMemberPath = "Name",
                    SelectedItem = controller.Channels[channel],
                    Foreground = ScopeView.ChannelBrush(channel),
                    Margin = new Thickness(0, 0, 0, 5)
                };
                comboBox.SelectionChanged += (sender, eventArguments) => controller.Channels[index] = (LoggableItem)comboBox.SelectedItem;
                channelComboBoxes[channel] = comboBox;
                Children.Add(comboBox);
            }

            Children.Add(new TextBlock { Text = "Trigger level" });
            triggerLevelTextBox.Text = controller.TriggerLevel.ToString();
            triggerLevelTextBox.LostFocus += OnTriggerLevelLostFocus;
            Children.Add(triggerLevelTextBox);
        }

        /// <summary>
        /// The trigger level of the controller.
        /// </summary>
        public double TriggerLevel
        {
            get { return controller.TriggerLevel; }
            set
            {
                controller.TriggerLevel = value;
                triggerLevelTextBox.Text = value.ToString();
            }
        }

        /// <summary>
        /// Raised when the user has entered a new trigger level.
        /// </summary>
        public event TriggerLevelChangedEventHandler TriggerLevelChanged;

        /// <summary>
        /// Select the item logged on the given channel.
        /// </summary>
        public void SelectChannel(int channel, LoggableItem item)
        {
            channelComboBoxes[channel].SelectedItem = item;
        }

        private void OnTriggerLevelLostFocus(object sender, RoutedEventArgs eventArguments)
        {
            if(double.TryParse(triggerLevelTextBox.Text, out double level) && level != controller.TriggerLevel)
            {
                controller.TriggerLevel = level;
                TriggerLevelChanged?.Invoke();
            }
            triggerLevelTextBox.Text = controller.TriggerLevel.ToString();
        }
    }
}
